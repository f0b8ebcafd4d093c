/*
 * Adds single-building selection and move reporting on top of BuildingManager. One building at a
 * time is held in selectedBuilding, and selecting another building first deselects the current
 * one. Every selection, deselection or move is reported as a C# event for local listeners. When
 * the building is a PlayerBuildingEntity, it is also reported as a NotificationCenter notification
 * carrying a BuildingInfo snapshot. A registered ground collider deselects on ground clicks, and
 * UpdateGroundPlanes toggles the area overlays of the other buildings while one is picked. The
 * wall-row and selection helpers are created with the manager and disposed with it.
 */
using System;
using UnityEngine;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// Building manager that can edit buildings. 
    /// </summary>
    public class EditableBuildingManager : BuildingManager
    {
        // ----------------------------------------------------------
        #region Attributes
        protected ISelectableBuildingEntity selectedBuilding;
        /// <summary>
        /// Created and initialized in the constructor, then disposed and nulled in Dispose, so it
        /// cannot be used after disposal.
        /// </summary>
        protected WallRowManager wallRowManager;
        /// <summary>
        /// Also cleared in Clear, whereas wallRowManager is only touched in Dispose.
        /// </summary>
        protected BuildingSelectManager buildingSelectManager;
        /// <summary>
        /// Set by UpdateGroundCollider; it stays null until that method is called.
        /// </summary>
        protected GroundCollider groundPlane;
        #endregion
        // ----------------------------------------------------------
        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="EditableBuildingManager"/> class.
        /// </summary>
        /// <param name="pGrid">Associated grid.</param>
        /// <param name="pParent">Parent gameobject for instantiation.</param>
        public EditableBuildingManager (Grid pGrid, GameObject pParent) : base(pGrid, pParent)
        {
            // The base constructor has already run, so the helpers receive a manager whose grid
            // and parent are set.
            wallRowManager = new WallRowManager(this);
            wallRowManager.Init();
            buildingSelectManager = new BuildingSelectManager(this);
            buildingSelectManager.Init();
            
            selectedBuilding = null;
        }
        #endregion
        // ----------------------------------------------------------

        // ----------------------------------------------------------
        #region Public Interface
        public event EventHandler<BuildingManagerEventArgs> BuildingMovedEvent;
        public event EventHandler<BuildingSelectionEventArgs> BuildingSelectedEvent;
        public event EventHandler<BuildingSelectionEventArgs> BuildingDeselectedEvent;
        
        public virtual void SetSelectedBuilding (ISelectableBuildingEntity pBuilding)
        {
            // Deselect previous object if it's not the same object.
            if (pBuilding != selectedBuilding)
            {
                // Deselecting before the new building is stored lets the deselection callbacks and
                // events carry the previous building. Re-selecting the same building skips this
                // step but still repeats the selected callback and the events below.
                DeselectBuilding();
            }

            selectedBuilding = pBuilding;
            // pBuilding must not be null, because a method is called on it directly here.
            selectedBuilding.BuildingSelected (this, true);

            // Raise internal and external events
            OnBuildingSelected(selectedBuilding);
            // Only player buildings produce NotificationCenter messages; other selectables raise
            // just the C# event.
            if (pBuilding is PlayerBuildingEntity)
            {
                NotifyBuildingSelection(pBuilding as  PlayerBuildingEntity);
            }
        }
        
        public virtual void DeselectBuilding ()
        {
            // With nothing selected this is a no-op, so repeated calls, such as from several
            // ground clicks, do nothing extra.
            if (selectedBuilding != null)
            {
                selectedBuilding.BuildingSelected (this, false);

                // Raise internal and external events
                OnBuildingDeselected(selectedBuilding);
                if (selectedBuilding is PlayerBuildingEntity)
                {
                    NotifyBuildingDeselection(selectedBuilding as PlayerBuildingEntity);
                }

                // Cleared only after the events fire, so handlers still get the outgoing building
                // in their arguments.
                selectedBuilding = null;
            }
        }

        /// <summary>
        /// Updates ground planes. If a building is picked, show all unpicked ones,
        /// otherwise, hide all.
        /// </summary>
        /// <param name="pIsPicked">If set to <c>true</c> p is picked.</param>
        /// <param name="pBuilding">Building being picked.</param>
        public void UpdateGroundPlanes (bool pIsPicked, BuildingEntity pBuilding = null)
        {
            // Show remaining if picked, otherwise hide.
            if (pIsPicked)
            {
                // Picked: show the area of every building except the one being dragged, skipping
                // buildings without a ground plane.
                foreach (BuildingEntity building in buildingsTable.Values)
                {
                    if ((pBuilding != building) && (building.Graphics.GroundPlane != null))
                    {
                        building.Graphics.GroundPlane.ShowArea(true);
                    }
                }
            }
            else
            {
                // Not picked: hide every area; pBuilding is ignored on this path, so its area is
                // hidden too.
                foreach (BuildingEntity building in buildingsTable.Values)
                {
                    if (building.Graphics.GroundPlane != null)
                    {
                        building.Graphics.GroundPlane.ShowArea(false);
                    }
                }
            }
            
        }

        public virtual void BuildingMoved (ISelectableBuildingEntity pBuilding)
        {
            // The selectable is cast to BuildingEntity for the event arguments; the
            // NotificationCenter message goes out only for player buildings.
            BuildingEntity building = pBuilding as BuildingEntity;
            OnBuildingMoved(building);

            if (building is PlayerBuildingEntity)
            {
                NotifyBuildingMovement(building as PlayerBuildingEntity);
            }
        }
        #endregion
        // ----------------------------------------------------------
        // -----------------------------------------

        /// <summary>Updates the ground collider.</summary>
        /// <param name="pGroundCollider">GroundCollider being updated.</param>
        public void UpdateGroundCollider (GroundCollider pGroundCollider)
        {
            groundPlane = pGroundCollider;
            // The handler is added on each call; a second registration only causes a repeated
            // deselect, which does nothing when no building is selected.
            pGroundCollider.GroundClickedCallback += OnGroundClickedCB;
        }
        #region Public Interface
        
        #region Event Callbacks
        private void OnGroundClickedCB ()
        {
            DeselectBuilding();
        }
        #endregion

        #region Events
        
        protected void OnBuildingMoved (BuildingEntity pEntity) 
        {   
            BuildingManagerEventArgs args = new BuildingManagerEventArgs (pEntity);
            // Each event raiser checks for subscribers before invoking, so raising with no
            // listeners does nothing.
            if (BuildingMovedEvent != null)
            {
                BuildingMovedEvent (this, args);
            }
        }

        protected void OnBuildingSelected (ISelectableBuildingEntity pEntity) 
        {   
            BuildingSelectionEventArgs args = new BuildingSelectionEventArgs (pEntity);
            if (BuildingSelectedEvent != null)
            {
                BuildingSelectedEvent (this, args);
            }
        }

        protected void OnBuildingDeselected (ISelectableBuildingEntity pEntity) 
        {   
            BuildingSelectionEventArgs args = new BuildingSelectionEventArgs (pEntity);
            if (BuildingDeselectedEvent != null)
            {
                BuildingDeselectedEvent (this, args);
            }
        }
        #endregion

        #region Notifications
        protected void NotifyBuildingSelection (PlayerBuildingEntity pBuilding)
        {
            // The notification names are fixed strings that listeners must match exactly; the
            // payload is a new BuildingInfo built by ExtractBuidilingNotificationInfo.
            NC.NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo> ("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", ExtractBuidilingNotificationInfo(pBuilding));
        }

        protected void NotifyBuildingDeselection (PlayerBuildingEntity pBuilding)
        {
            NC.NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo> ("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", ExtractBuidilingNotificationInfo(pBuilding));
        }

        protected void NotifyBuildingMovement (PlayerBuildingEntity pBuilding)
        {
           NC.NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo> ("JALVEDOR.NC.Manager.Building.BUILDING_MOVED", ExtractBuidilingNotificationInfo(pBuilding));
        }

        protected BuildingManagerNotification.BuildingInfo ExtractBuidilingNotificationInfo (PlayerBuildingEntity pBuilding) 
        {
            // The fields are read from the building when the notification is built; SceneObject
            // must be non-null because its transform is read.
            BuildingManagerNotification.BuildingInfo infoStruct;
            infoStruct.indexId = pBuilding.IndexId;
            infoStruct.level = pBuilding.Level;
            infoStruct.data = pBuilding.EntityData;
            infoStruct.remainingUpgradeTime = pBuilding.RemainingUpgradeTime;
            infoStruct.transform = pBuilding.SceneObject.transform;
            infoStruct.topLeftCoords = pBuilding.TopLeftCoords;

            return infoStruct;
        }
        #endregion
        #endregion
        // ----------------------------------------------------------
        #region Cleanup
        
        public override void Clear ()
        {
            // Clearing resets the selection without calling BuildingSelected(false) or raising
            // deselection events.
            base.Clear ();
            selectedBuilding = null;
            buildingSelectManager.Clear();
        }
        
        public override void Dispose ()
        {
            // Base cleanup runs first, then the helpers are disposed and nulled, and the event
            // subscribers are dropped last.
            base.Dispose ();
            selectedBuilding = null;
            wallRowManager.Dispose();
            wallRowManager = null;
            buildingSelectManager.Dispose();
            buildingSelectManager = null;
            
            // Clear all delagates before dispose
            BuildingMovedEvent = null;
            BuildingSelectedEvent = null;
            BuildingDeselectedEvent = null;
        }
        #endregion
    }
    
}
