using System;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// Provides details about an event for BuildingManager
    /// </summary>
    public class BuildingManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// 
        /// Dependency Injection on the building entity instance
        /// </summary>
        /// <param name="bEntity">Represents the BuildingEntity instance used to generated these event args</param>
        internal BuildingManagerEventArgs(BuildingEntity bEntity)
        {
            // Keeps the entity given by the code that raised the event; it cannot be changed
            // afterwards.
            this.Entity = bEntity;
        }

        /// <summary>
        /// Stores the BuildingEntity instance associated to the event send
        /// 
        /// Readonly property
        /// </summary>
        public BuildingEntity Entity
        {
            get;
            private set;
        }
    }
}
