/*
 * Movable building preview driven by its BuildingEntityInput component. Move events shift the
 * top-left coordinate, snapped down to even cells and kept inside the grid minus NO_BUILD_BORDER.
 * Each coordinate change rechecks placement on CurrentGrid, plays a valid or invalid move sound
 * and redraws. Pick and drop only toggle IsPicked and redraw. Validity changes are broadcast
 * through NotificationCenter, only when the value actually flips.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// The ghost instance of the grid entity. This is the controllable building instance, accepting user input for rotation / movement ...etc.
    /// </summary>
    public class BuildingGhostEntity : BuildingEntity, ISelectableBuildingEntity
    {
        public BuildingEntityInput EntityInput
        {
            get;
            private set;
        }

        public SelectableBuildingGraphics SelectableGraphics
        {
            get;
            private set;
        }

        private bool isValidPosition;
        /// <summary>
        /// The setter ignores assignments that do not change the value. The
        /// GHOST_BUILDING_VALID_POSITION_UPDATE notification therefore fires only on a real
        /// transition.
        /// </summary>
        private bool IsValidPosition
        {
            get
            {
                return this.isValidPosition;
            }

            set
            {
                if (value == this.isValidPosition)
                {
                    return;
                }

                this.isValidPosition = value;

                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_VALID_POSITION_UPDATE",
                    this.isValidPosition);
            }
        }

        public BuildingGhostEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel,
            Point2D pTopLeftCoord, GameObject pInstantiatedObject)
            : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            this.EntityInput = pInstantiatedObject.GetComponent<BuildingEntityInput>();
            if (this.EntityInput != null)
            {
                // The input component gets the same grid before subscribing, so the move deltas it
                // reports refer to this grid.
                this.EntityInput.CurrentGrid = this.CurrentGrid;
                this.EntityInput.OnEntityMoved += this.EntityMovedEventHandler;
                this.EntityInput.OnEntityPicked += this.EntityPickedEventHandler;
                this.EntityInput.OnEntityDropped += this.EntityDroppedEventHandler;
            }

            this.SelectableGraphics = pInstantiatedObject.GetComponent<SelectableBuildingGraphics>();
            if (this.SelectableGraphics != null)
            {
                this.SelectableGraphics.Init(this.Size);
            }

            // Moves reach this handler only after EntityMovedEventHandler assigns TopLeftCoords,
            // which happens only if the snapped rectangle fits inside the grid.
            this.TopLeftCoordsChanged += this.TopLeftCoordsEventChanged;

            this.EntityInput.BehaveAsSelected(true);
            // Set on the backing field, not the property, so construction sends no validity
            // notification. Listeners first hear from this ghost after a move changes the result.
            this.isValidPosition = this.CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER);
            this.IsPicked = false;

            this.UpdateGraphics();
        }

        /// <summary>
        /// Empty override, so the base class's SetToGrid step does nothing for the ghost.
        /// </summary>
        protected override void SetToGrid()
        {
            
        }

        /// <summary>
        /// Sounds are optional. Without a SoundFXPlayer on the graphics, every event is silent.
        /// </summary>
        private void PlaySoundForEvent(BuildingInputTrigger pTrigger)
        {
            if (this.Graphics.SoundFXPlayer != null)
            {
                this.Graphics.SoundFXPlayer.PlaySoundForEvent(pTrigger);
            }
        }
        
        /// <summary>
        /// Ignores calls for other managers. Selecting plays the select sound, and deselecting
        /// plays the place sound.
        /// </summary>
        public void BuildingSelected(BuildingManager pManager, bool pSelected)
        {
            if (pManager == this.Manager)
            {
                if (pSelected == true)
                {
                    this.PlaySoundForEvent(BuildingInputTrigger.OnSelect);
                }
                else
                {
                    this.PlaySoundForEvent(BuildingInputTrigger.OnPlace);
                }
            }
        }

        /// <summary>
        /// Validity is recomputed on every coordinate change with the same border as construction.
        /// The sound choice follows the new result even when it did not change.
        /// </summary>
        private void TopLeftCoordsEventChanged(Point2D pNewCoord)
        {
            //Check correctness
            this.IsValidPosition = this.CurrentGrid.CanPlaceGridEntity(this, BuildingConsts.NO_BUILD_BORDER);
            if (this.IsValidPosition == true)
            {
                this.PlaySoundForEvent(BuildingInputTrigger.OnValidMove);
            }
            else
            {
                this.PlaySoundForEvent(BuildingInputTrigger.OnInvalidMove);
            }

            this.UpdateGraphics();
        }

        private void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter)
        {
            // Calculate movement delta
            Point2D delta = pAfter - pBefore;
            Point2D tempCoord = this.TopLeftCoords + delta;

            // Clears the low bit to round down to an even cell. For example, TopLeftCoords (10,4)
            // with delta (3,-1) gives (13,3), which becomes (12,2). In two's complement a negative
            // odd value also goes down, so -3 becomes -4.
            tempCoord.x -= (tempCoord.x & 1);
            tempCoord.y -= (tempCoord.y & 1);

            // Apply the new position only if it stays inside the grid
            if (this.CurrentGrid.IsRectangleInGrid(new Rectangle(tempCoord, this.Size),
                BuildingConsts.NO_BUILD_BORDER))
            {
                this.TopLeftCoords = tempCoord;
            }
        }

        private void EntityPickedEventHandler()
        {
           this.IsPicked = true;
            this.UpdateGraphics();
        }

        private void EntityDroppedEventHandler()
        {
           this.IsPicked = false;
            this.UpdateGraphics();
        }

        /// <summary>
        /// Position, selection tint and ground plane are refreshed together. Each reads the current
        /// TopLeftCoords, IsPicked and IsValidPosition.
        /// </summary>
        protected void UpdateGraphics()
        {
            this.UpdateGraphicsPosition();
            this.UpdateGraphicsSelection();
            this.UpdateGraphicsGroundPlane();
        }

        private void UpdateGraphicsPosition()
        {
            this.Graphics.UpdatePosition(this.TopLeftCoords);
        }

        private void UpdateGraphicsSelection()
        {
            if (SelectableGraphics != null)
            {
                // Always drawn as selected. Only the validity flag varies.
                SelectableGraphics.UpdateSelection(true, this.IsValidPosition);
            }
        }

        private void UpdateGraphicsGroundPlane()
        {
            this.Graphics.UpdateGroundPlane(this.IsPicked, this.IsValidPosition);
        }

        #region ISelectableBuildingEntity implementation

        /// <summary>
        /// Explicit implementation gives the interface read-only access to the inherited IsPicked.
        /// </summary>
        bool ISelectableBuildingEntity.IsPicked
        {
            get { return this.IsPicked; }
        }

        #endregion
    }
}
