/*
 * Gives a player-owned building a timed upgrade countdown, drag-to-move editing on the grid,
 * selection feedback, and level upgrades that swap in a new scene model. Input events from the
 * scene object's BuildingEntityInput drive the move cycle. Picking takes the building off the grid
 * and sends MOVE_STARTED. Each move shifts TopLeftCoords by the pointer delta, snapped to even
 * cells. A drop on a placeable spot, a cancel request or a deselection puts it back on the grid
 * and sends MOVE_COMPLETED. lastValidCoords is the spot that cancels fall back to, and the
 * selection, pick and finalize steps refresh position, selection tint and ground plane through
 * UpdateGraphics.
 */
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class PlayerBuildingEntity :
        BuildingEntity,
        ISelectableBuildingEntity
    {
        /// <summary>
        /// Server-clock second at which upgradeTime was last assigned; RemainingUpgradeTime
        /// measures elapsed time from here.
        /// </summary>
        private int upgradeTimeStamp;
        /// <summary>
        /// Upgrade duration as assigned, never decremented; the getter derives what is left instead
        /// of counting down in this field.
        /// </summary>
        private int upgradeTime;
        /// <summary>
        /// Last top-left cell known to be placeable. Selecting and picking refresh it only when the
        /// current spot passes CanPlaceGridEntity, and CancelBuildingMove snaps back to it.
        /// </summary>
        private Point2D lastValidCoords;

        public PlayerBuildingEntity(int pIndexId,
                                    BuildingManager pBuildingMan,
                                    BaseBuildingData pEntityData,
                                    int pLevel,
                                    int pRemainingUpgradeTime,
                                    Point2D pTopLeftCoord,
                                    GameObject pInstantiatedObject)
        : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            // Seeds the fallback with the starting position, so a cancel before any pick returns
            // the building to where it was created.
            this.lastValidCoords = this.TopLeftCoords;
            this.RemainingUpgradeTime = pRemainingUpgradeTime;

            // Redraws and plays move sounds whenever the coordinates change; Dispose removes this
            // handler.
            this.TopLeftCoordsChanged += this.TopLeftCoordsEventChanged;
            this.IsPicked = false;
            this.IsSoundEnabled = true;
        }

        #region Properties

        /// <summary>
        /// Taken from the scene object in SetSceneObject; null when the object has no
        /// BuildingEntityInput, in which case ListenToInput does nothing.
        /// </summary>
        public BuildingEntityInput EntityInput { get; private set; }
        public SelectableBuildingGraphics SelectableGraphics { get; private set; }
        public bool IsSelected { get; private set; }
        public bool IsBeingMoved { get; protected set; }
        public bool IsSoundEnabled { get; set; }
        public bool IsListeningInput { get; private set; }
        
        /// <summary>
        /// Not stored as a running value: every read recomputes it from upgradeTime and
        /// upgradeTimeStamp, and every write restarts the clock from now, so reassigning the same
        /// number resets progress.
        /// </summary>
        public int RemainingUpgradeTime
        {
            get
            {
                int currSec = Time.GetCurrentTimeStampSec ();
                int timePassed = currSec - this.upgradeTimeStamp;
                // Positive values count down and stop at 0: set 100 at second 1000, a read at 1030
                // gives 70 and a read at 1200 gives 0. Negative values count up toward 0 instead:
                // set -50, a read twenty seconds later gives -30.
                int ret = this.upgradeTime >= 0 ?
                                Mathf.Clamp (this.upgradeTime - timePassed, 0, this.upgradeTime) :
                                Mathf.Clamp (this.upgradeTime + timePassed, this.upgradeTime, 0);
                return ret;
            }

            set
            {
                this.upgradeTime = value;
                this.upgradeTimeStamp = Time.GetCurrentTimeStampSec ();
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raised from the asset callback in PlaceBuilding after the new model is bound; Dispose
        /// clears all subscribers.
        /// </summary>
        public event System.Action<PlayerBuildingEntity> BuildingUpgraded; 
        #endregion

        #region API

        /// <summary>
        /// Rebinds everything that lives on the scene object. IsListeningInput is reset before
        /// subscribing because the old flag described the previous object's input; without the
        /// reset, ListenToInput(true) would return early and the new input would go unheard.
        /// </summary>
        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            
            this.EntityInput = pSceneObject.GetComponent<BuildingEntityInput>();
            this.IsListeningInput = false;
            
            if (this.EntityInput != null)
            {
                // Gives the input component the same grid the entity is placed on.
                this.EntityInput.CurrentGrid = this.CurrentGrid;
                ListenToInput (true);
                
                // Notifying input about the selection, will update visuals accordingly
                EntityInput.BehaveAsSelected (this.IsSelected);
            }

            SelectableGraphics = pSceneObject.GetComponent<SelectableBuildingGraphics>();

            if (SelectableGraphics != null)
            {
                SelectableGraphics.Init(Size);
                // Applies the current selection with placement shown as valid; no grid check is
                // made at this point.
                SelectableGraphics.UpdateSelection (IsSelected, true);
            }
			
			BuildingBubbleController bubbleController = pSceneObject.GetComponent<BuildingBubbleController> ();
			
			if (bubbleController != null)
			{
				// Lets bubbles appear for this object.
				bubbleController.canShowBubblesInCurrentStage = true;
			}

			BuildingFlagController flagController = pSceneObject.GetComponent<BuildingFlagController> ();
			if (flagController != null)
			{
				flagController.enabled = true;
			}
        }

        /// <summary>
        /// Adds or removes the four input handlers as a set. The early return on an unchanged
        /// IsListeningInput stops double subscription, which would run each handler twice per
        /// event.
        /// </summary>
        public void ListenToInput (bool pListen)
        {
            if (EntityInput == null || this.IsListeningInput == pListen)
            {
                return;
            }

            if (pListen)
            {
                EntityInput.OnEntityMoved += EntityMovedEventHandler;
                EntityInput.OnEntitySelected += EntitySelectedEventHandler;
                EntityInput.OnEntityPicked += EntityPickedEventHandler;
                EntityInput.OnEntityDropped += EntityDroppedEventHandler;
            }
            else
            {
                EntityInput.OnEntityMoved -= EntityMovedEventHandler;
                EntityInput.OnEntitySelected -= EntitySelectedEventHandler;
                EntityInput.OnEntityPicked -= EntityPickedEventHandler;
                EntityInput.OnEntityDropped -= EntityDroppedEventHandler;
            }

            this.IsListeningInput = pListen;
        }

		/// <summary>
		/// Calls to this method, including evaluation of their arguments, are removed at compile
		/// time unless BUILDING_SELECTION_DEBUG_ENABLED is defined.
		/// </summary>
		[System.Diagnostics.Conditional("BUILDING_SELECTION_DEBUG_ENABLED")]
		private void BuildingSelectionDebugLog (string pLogString)
		{
		}

        private void PlaySoundForEvent (BuildingInputTrigger pTrigger)
        {
            // Sound needs both a player on the graphics and IsSoundEnabled, so callers can mute a
            // building without removing its player.
            if (Graphics.SoundFXPlayer != null && this.IsSoundEnabled)
            {
                Graphics.SoundFXPlayer.PlaySoundForEvent (pTrigger);
            }
        }

        /// <summary>
        /// Applies a selection change from the owning manager; calls from any other manager are
        /// ignored. Selecting records the spot as fallback when placeable and plays select effects.
        /// Deselecting drops the pick, refreshes ground planes, reverts an unfinished move and
        /// plays place effects.
        /// </summary>
        public virtual void BuildingSelected (BuildingManager pManager, bool pSelected)
        {
            if (Manager == pManager)
            {
                this.IsSelected = pSelected;
                this.EntityInput.BehaveAsSelected (this.IsSelected);

                if (this.IsSelected)
                {
                    if (this.CurrentGrid.CanPlaceGridEntity (this, 2))
                    {
                        this.lastValidCoords = this.TopLeftCoords;
                    }

                    if (this.Graphics.EffectPlayer != null)
                    {
                        this.Graphics.EffectPlayer.OnBuildingSelected();
                    }
                    PlaySoundForEvent (BuildingInputTrigger.OnSelect);
                }
                else
                {
                    // IsPicked is cleared before SetSelectionPlanes so the manager stops showing
                    // the picked ground plane for this building.
                    this.IsPicked = false;
                    this.SetSelectionPlanes();

                    // A building dropped on an invalid spot and then deselected returns here to
                    // lastValidCoords.
                    CancelBuildingMove();

                    if (this.Graphics.EffectPlayer != null)
                    {
                        this.Graphics.EffectPlayer.OnBuildingPlaced();
                    }
                    PlaySoundForEvent (BuildingInputTrigger.OnPlace);
                }

				// If the building has a Bubble Controller
				BuildingBubbleController bubbleController = SceneObject.GetComponent<BuildingBubbleController> ();
				if (bubbleController != null)
				{
                    bubbleController.NotifySelected (pSelected);
				}

				// No matter selected or not, we have to update the graphics.
                UpdateGraphics();
            }
        }

        private void CancelBuildingMove()
        {
            // Only acts while a move is open or when the building sits away from its last valid
            // spot. An already-placed building therefore sends no MOVE_COMPLETED.
            if (this.IsBeingMoved || TopLeftCoords != this.lastValidCoords)
            {
                // Restoring lastValidCoords first makes the moved check in FinalizeBuildingMoved
                // false, so the manager is not told of a move, yet the building is still re-added
                // to the grid and MOVE_COMPLETED is still sent.
                TopLeftCoords = this.lastValidCoords;
                FinalizeBuildingMoved();
            }
        }

        private void SetSelectionPlanes()
        {
            // Only an editable manager draws ground planes; other managers skip this step.
            EditableBuildingManager editableManager = this.Manager as EditableBuildingManager;
            if (editableManager != null)
            {
                editableManager.UpdateGroundPlanes (this.IsPicked, this);
            }
        }

        #endregion

		#region Events

        /// <summary>
        /// Runs on every coordinate change. The SoundFXPlayer check skips the placement test when
        /// there is nothing to play; otherwise the sound tells a valid spot from an invalid one.
        /// </summary>
        private void TopLeftCoordsEventChanged(Point2D pNewCoord)
        {
            UpdateGraphics();
            if (Graphics.SoundFXPlayer != null)
            {
                if (CurrentGrid.CanPlaceGridEntity (this, 2))
                {
                    PlaySoundForEvent (BuildingInputTrigger.OnValidMove);
                }
                else
                {
                    PlaySoundForEvent (BuildingInputTrigger.OnInvalidMove);
                }
            }
        }

        /// <summary>
        /// Closes a move at the current position. moved must be computed before lastValidCoords is
        /// overwritten, since afterwards the two always match. The building goes back on the grid,
        /// the cancel listener added at pick time is removed, and MOVE_COMPLETED is sent whether or
        /// not the position changed.
        /// </summary>
        private void FinalizeBuildingMoved()
        {
            bool moved = this.lastValidCoords != this.TopLeftCoords;

            this.IsBeingMoved = false;
            this.lastValidCoords = this.TopLeftCoords;

            EditableBuildingManager editableManager = Manager as EditableBuildingManager;
            if (moved && editableManager != null)
            {
                editableManager.BuildingMoved (this);
            }

            SetSelectionPlanes();

            CurrentGrid.AddGridEntity (this, true);
            UpdateGraphics();

            NotificationCenter.Instance.RemoveListener ("REQUEST_CANCEL_BUILDING_MOVE", CancelBuildingMove);
  
            NotificationCenter.Instance.Notify ("MOVE_COMPLETED");
        }


        /// <summary>
        /// Does not set IsSelected itself; that happens in BuildingSelected. With a non-editable
        /// manager a click selects nothing.
        /// </summary>
        private void EntitySelectedEventHandler(Point2D pPoint)
        {
            EditableBuildingManager editableManager = Manager as EditableBuildingManager;
            if (editableManager != null)
            {
                editableManager.SetSelectedBuilding (this);
            }
        }

        /// <summary>
        /// Start of a drag. Grid removal, MOVE_STARTED and the cancel listener happen only on the
        /// first pick of a move. A repeated pick while IsBeingMoved only refreshes the fallback,
        /// planes and graphics, so the building is not removed twice and the listener is not added
        /// twice.
        /// </summary>
        private void EntityPickedEventHandler()
        {
            this.IsPicked = true;

            if (this.CurrentGrid.CanPlaceGridEntity (this, 2))
            {
                this.lastValidCoords = this.TopLeftCoords;
            }

            if (!this.IsBeingMoved)
            {
                this.CurrentGrid.RemoveGridEntity (this, true);
                this.IsBeingMoved = true;
    
                NotificationCenter.Instance.Notify ("MOVE_STARTED", this);

                NotificationCenter.Instance.AddListener ("REQUEST_CANCEL_BUILDING_MOVE", CancelBuildingMove);
            }

            this.SetSelectionPlanes();
            UpdateGraphics();
        }

        /// <summary>
        /// A drop on an unplaceable spot leaves the move open: the building stays off the grid with
        /// IsBeingMoved set until a valid drop, a deselection or a cancel request.
        /// </summary>
        private void EntityDroppedEventHandler()
        {
            this.IsPicked = false;
            if (this.CurrentGrid.CanPlaceGridEntity (this, 2))
            {
                FinalizeBuildingMoved();
            }
        }

        /// <summary>
        /// Moves by the pointer's cell delta rather than to the pointer's cell, so the offset at
        /// which the footprint was grabbed is kept.
        /// </summary>
        private void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter)
        {
            Point2D delta = pAfter - pBefore;
            Point2D newTopLeft = TopLeftCoords + delta;

            // Clearing the lowest bit rounds each coordinate down to an even number: x at 4 moved
            // by 3 gives 7, then 6, and -3 becomes -4. If the footprint would leave the grid, the
            // step is dropped and the building stays put.
            newTopLeft.x -= newTopLeft.x & 1;
            newTopLeft.y -= newTopLeft.y & 1;

            if (CurrentGrid.IsRectangleInGrid (new Rectangle (newTopLeft, Size), 2))
            {
                this.TopLeftCoords = newTopLeft;
            }
        }

        #endregion

        #region Rendering
        
        /// <summary>
        /// Position first, then selection tint and ground plane, both of which test placement at
        /// the new position.
        /// </summary>
        private void UpdateGraphics()
        {
            UpdateGraphicsPosition();
            UpdateGraphicsSelection();
            UpdateGraphicsGroundPlane();
        }

        private void UpdateGraphicsPosition()
        {
            Graphics.UpdatePosition (TopLeftCoords);
        }

        private void UpdateGraphicsSelection()
        {
            if (SelectableGraphics != null)
            {
                // The tint reflects whether the building fits where it currently stands.
                SelectableGraphics.UpdateSelection (IsSelected, this.CurrentGrid.CanPlaceGridEntity (this, 2));
            }
        }

        private void UpdateGraphicsGroundPlane()
        {
            Graphics.UpdateGroundPlane (IsPicked, this.CurrentGrid.CanPlaceGridEntity (this, 2));
        }

        #endregion
        
        #region Upgrade
        
        /// <summary>
        /// Plays the upgrade effect and sound
        /// </summary>
        public void PlayUpgradeEffects()
        {
            if (Graphics.EffectPlayer != null)
            {
                Graphics.EffectPlayer.OnBuildingUpgraded();
            }

            this.PlaySoundForEvent(BuildingInputTrigger.OnUpgrade);
        }

        /// <summary>
        /// Raises the BuildingUpgraded event
        /// </summary>
        private void OnBuildingUpgradedEvent()
        {
            if (this.BuildingUpgraded != null)
            {
                this.BuildingUpgraded (this);
            }
        }

        /// <summary>
        /// Raises the level, clears the upgrade time and loads the model of the new level
        /// </summary>
		public virtual void LevelUpgraded (GameObject pNewSceneObject = null)
        {
            // Level is raised before PlaceBuilding because the asset lookup picks the model by
            // Level; the countdown is zeroed via the setter, which also restamps the clock.
            ++Level;
            this.RemainingUpgradeTime = 0;

            // Load the visual object corresponding to the new level
            PlaceBuilding (pNewSceneObject);
        }

        /// <summary>
        /// Fetches the model for the current ID and Level through a callback and swaps it in. A
        /// null result leaves the old object and raises nothing. On success the old object is
        /// destroyed, the new one is parented under the manager's ParentObject and bound, then the
        /// subclass hook, effects, BUILDING_MODEL_CHANGED and BuildingUpgraded follow in that
        /// order.
        /// </summary>
        public void PlaceBuilding (GameObject pNewSceneObject = null)
        {
            BuildingAssetManager.Instance.GetBuilding (EntityData.ID, Level, GameAssetContext.Base, (GameObject result) => {
                
                GameObject newSceneObject = result;
                if (newSceneObject != null)
                {
                    if (this.SceneObject != null)
                    {
                        MonoBehaviour.Destroy (SceneObject);
                        // Clearing the reference means nothing between here and SetSceneObject can
                        // use the destroyed object.
                        this.SceneObject = null;
                    }
    
                    newSceneObject.transform.parent = this.Manager.ParentObject.transform;
                    SetSceneObject (newSceneObject);
                    OnNewBuildingPlaced();
                    this.PlayUpgradeEffects();
    
                    NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", this.IndexId, this.SceneObject.transform);
                    OnBuildingUpgradedEvent();
                }
                
            });
        }

        /// <summary>
        /// Subclass hook that runs after the new model is bound and before upgrade effects and
        /// notifications.
        /// </summary>
        protected virtual void OnNewBuildingPlaced()
        {
        }
        #endregion

        /// <summary>
        /// Clears event subscribers and detaches the coordinate handler attached in the
        /// constructor.
        /// </summary>
        public override void Dispose ()
        {
            base.Dispose ();
            this.BuildingUpgraded = null;
            this.TopLeftCoordsChanged -= TopLeftCoordsEventChanged;
        }

        #region ISelectableBuildingEntity implementation

        /// <summary>
        /// Exposes IsPicked to the interface as read-only.
        /// </summary>
        bool ISelectableBuildingEntity.IsPicked {
            get {
                return this.IsPicked;
            }
        }

        #endregion
    }
}
