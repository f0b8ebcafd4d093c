/*
 * Models one placed building on the grid. It holds the building's static data, its level, its
 * top-left cell and an optional scene object, and derives a square footprint from the data. The
 * constructor sets things up in a fixed order: owning manager and grid first, then data,
 * coordinates and graphics, and registering the entity with the grid comes last. Moving the
 * building through TopLeftCoords notifies subscribers. Dispose destroys the scene object and drops
 * those subscribers.
 */
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SceneManagement;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// Class representing a building in the grid.
    /// </summary>
    public class BuildingEntity : IGridEntity
    {
        // ----------------------------------------------------------
        #region Attributes
        private BaseBuildingData entityData;

        /// <summary>
        /// Backing field for TopLeftCoords; the property wraps it so that each assignment raises
        /// TopLeftCoordsChanged.
        /// </summary>
        private Point2D topLeftCoords;
        #endregion
        // ----------------------------------------------------------
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BuildingEntity"/> class.
        /// </summary>
        /// <param name="pIndexId">Index of the game entity.</param>
        /// <param name="pBuildingMan">Building manager proprietary of the entity.</param>
        /// <param name="pEntityData">Entity data.</param>
        /// <param name="pLevel">Building level.</param>
        /// <param name="pTopLeftCoord">Top left coordinate.</param>
        /// <param name="pInstantiatedObject">Instantiated scene object.</param>
        public BuildingEntity(int pIndexId, Buildings.BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject)
        {
            IndexId = pIndexId;
            Manager = pBuildingMan;
            // CurrentGrid, EntityData and TopLeftCoords must be set before SetSceneObject, which
            // passes the grid, the data ID and the footprint to the graphics and places them at
            // TopLeftCoords. Setting TopLeftCoords here also raises TopLeftCoordsChanged, but
            // nothing can be subscribed yet.
            CurrentGrid = pBuildingMan.Grid;
            EntityData = pEntityData;
            TopLeftCoords = pTopLeftCoord;
            Level = pLevel;
            // A null object is allowed; the entity then has no SceneObject or Graphics until
            // SetSceneObject is called later.
            if (pInstantiatedObject != null)
            {
                SetSceneObject(pInstantiatedObject);
            }

            // Negative levels are clamped to 0 for the asset lookup, so level -1 reads level 0's
            // asset name, while the stored Level keeps the raw value.
            AssetPrefabName = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, Mathf.Max(0, pLevel)).AssetName + "_base_prefab";

            // Grid registration comes last so the grid receives a fully set up entity, including
            // Size and coordinates.
            SetToGrid();
        }

        #endregion
        // ----------------------------------------------------------
        // ----------------------------------------------------------
        #region Properties
        protected virtual bool BlocksBattleUnitDeployment 
        {
            // Passed to the grid when the entity is added; it is virtual so derived types can
            // change what the grid is told.
            get 
            {
                return true;
            }
        }

        /// <summary>Grid size.</summary>
        public Point2D Size 
        { 
            get; 
            private set;
        }
        
        /// <summary>Building's top left coordinates</summary>
        public Point2D TopLeftCoords 
        { 
            get { return topLeftCoords; }
            // Raises TopLeftCoordsChanged on every assignment, even when the new value equals the
            // old one.
            set 
            {
                topLeftCoords = value;
                OnTopLeftCoordsChanged();
            }
        }
        
        public event Action<Point2D> TopLeftCoordsChanged;
        
        /// <summary>Is the entity being dragged?</summary>
        public bool IsPicked 
        { 
            get; 
            protected set;
        }

        /// <summary>Building's area where no one can walk.</summary>
        public virtual Rectangle NonWalkableArea 
        { 
            // Rebuilt from entityData on each read, so it follows any later change of EntityData.
            get 
            {
                return new Rectangle(new Point2D(entityData.Lattice2, entityData.Lattice2),
                                     new Point2D(entityData.Lattice1, entityData.Lattice1));
            } 
        }

        /// <summary>Range of the building from it's edge.</summary>
        public int DefendRange
        {
            get
            {
                // Read straight from the data's Lattice3 value; Level does not affect it.
                return EntityData.Lattice3;
            }
        }

        /// <summary>Grid where the entity exists.</summary>
        public Grid CurrentGrid
        {
            get;
            set;
        }

        /// <summary>Building manager where the entity exists.</summary>
        public BuildingManager Manager
        {
            get;
            set;
        }

        /// <summary>Building's current level.</summary>
        public int Level 
        {
            get; 
            set;
        }

        public BuildingEntityGraphics Graphics { get; private set; }

        /// <summary>
        /// Path for the prefab in the resources folder.
        /// </summary>
        public string AssetPrefabName { get; private set; }


        /// <summary>
        /// Unique identifier.
        /// </summary>
        /// <value>The index identifier.</value>
        public int IndexId { get; set; }

        /// <summary>Building's data from the game.</summary>
        public BaseBuildingData EntityData
        {
            get
            {
                return entityData;
            }
            set
            {
                entityData = value;
                // The footprint is square: Lattice1 plus a Lattice2 margin on both sides. For
                // example, Lattice1 = 3 and Lattice2 = 1 give a 5 x 5 Size.
                Size = new Point2D(entityData.Lattice2 * 2 + entityData.Lattice1, entityData.Lattice2 * 2 + entityData.Lattice1);
            }
        }

        public GameObject SceneObject
        {
            get;
            protected set;
        }
        #endregion
        // ----------------------------------------------------------
        // ----------------------------------------------------------
        #region Public Interface

        protected virtual void SetToGrid ()
        {
            // BlocksBattleUnitDeployment is read through the virtual property, so an override in a
            // derived type changes what the grid receives.
            CurrentGrid.AddGridEntity(this, BlocksBattleUnitDeployment);
        }

        public virtual void SetSceneObject(GameObject pSceneObject)
        {
            SceneObject = pSceneObject;
            // SceneObject is stored even when the object has no BuildingEntityGraphics; Graphics
            // then stays null and no placement happens.
            Graphics = pSceneObject.GetComponent<BuildingEntityGraphics>();
            if (Graphics == null)
            {
                return;
            }

            // The footprint is recomputed from entityData with the same formula as Size rather
            // than read from Size.
            Graphics.Init(entityData.ID,
                (new Point2D(entityData.Lattice2 * 2 + entityData.Lattice1, entityData.Lattice2 * 2 + entityData.Lattice1)),
                CurrentGrid);
            Graphics.UpdatePosition(TopLeftCoords);
        }
        #endregion
        // ----------------------------------------------------------
        // ----------------------------------------------------------

        private void OnTopLeftCoordsChanged ()
        {
            // Subscribers receive the coordinates already stored in the backing field.
            if (TopLeftCoordsChanged != null) TopLeftCoordsChanged(TopLeftCoords);
        }
        #region Convenience Methods

        public bool IsWall()
        {
            // Each call looks up the type by data ID through BuildingDataBag; nothing is cached on
            // the entity.
            BuildingDataBag.BuildingType buildingType = BuildingDataBag.GetBuildingType(EntityData.ID);
            return buildingType == BuildingDataBag.BuildingType.Wall;
        }

        public bool IsTownHall()
        {
            return BuildingDataBag.GetBuildingType(EntityData.ID) == BuildingDataBag.BuildingType.TownHall;
        }

        public bool IsTrap()
        {
            BuildingDataBag.BuildingType buildingType = BuildingDataBag.GetBuildingType(EntityData.ID);
            // Three building types count as traps: bomb, hero and air.
            return (buildingType == BuildingDataBag.BuildingType.BombTrap) || 
                    (buildingType == BuildingDataBag.BuildingType.HeroTrap)  ||
                    (buildingType == BuildingDataBag.BuildingType.AirTrap);
        }
        #endregion
        // ----------------------------------------------------------

        // ----------------------------------------------------------
        #region Cleanup
        
        /// <summary>Completely removes the entity from the scene and frees it from memory.</summary>
        public virtual void Dispose ()
        {
            // Dispose of Unity Resources
            if (SceneObject != null)
                    UnityEngine.Object.Destroy(SceneObject);

            // Clear all delagates before dispose
            TopLeftCoordsChanged = null;
        }
        #endregion
        
    }

}
