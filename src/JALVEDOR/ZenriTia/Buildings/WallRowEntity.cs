/*
 * Groups a row of wall building entities so the player can select, drag, rotate and place them as
 * one unit on a Grid. Selecting the row through BuildingSelected takes the walls off the grid,
 * subscribes to every wall's BuildingEntityInput events and snapshots their positions. Drags then
 * translate all walls together, snapped to even coordinates, and RotateWallRow pivots the row
 * around its middle wall. Each time the whole row fits, the snapshot is refreshed. Deselecting
 * restores the snapshot, puts the walls back on the grid and reports each moved wall to an
 * EditableBuildingManager in an order derived from the movement.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Buildings.Wall;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.Core;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// Treats its walls as one selectable grid entity; the row's top-left corner is read from
    /// wallEntities[0], so that wall is expected to be the top-left one.
    /// </summary>
    public class WallRowEntity : ISelectableBuildingEntity, IGridEntity
    {
        /// <summary>
        /// Row footprint in grid cells, rebuilt by RecalculateSize after Init and after each
        /// rotation or revert.
        /// </summary>
        private Point2D size;
        private PlayerBuildingEntity[] wallEntities;
        /// <summary>
        /// Reused buffer that GetWallEntitiesInOrderForUpdate fills on every report, so finishing a
        /// move allocates no new list.
        /// </summary>
        private List<PlayerBuildingEntity> auxiliarWallEntityList;
        /// <summary>
        /// Wall coordinates captured at Init only; later ordering decisions compare current
        /// positions against these.
        /// </summary>
        private List<Point2D> initialPositions;
        private RowDirection initialDirection;
        /// <summary>
        /// Per-wall snapshot of the most recent placeable layout, written by SaveValidCoords and
        /// restored on deselection.
        /// </summary>
        private Point2D[] lastValidPositions;
        private RowDirection lastValidDirection;
        private BuildingSoundFXPlayer soundFxPlayer;

        public event Action<Point2D> TopLeftCoordsChanged;
        public event Action WallRowDropped;

        public bool IsListeningInput { get; private set; }
        public RowDirection RowDirection { get; private set; }

        public BuildingManager Manager { get; private set; }
        public Grid Grid { get; private set; }

        public bool IsSelected { get; private set; }
        public bool IsPicked { get; protected set; }
        public PlayerBuildingEntity[] WallEntities{ get { return wallEntities; } }
        public Point2D Size{ get{ return size; } private set{ size = value; } }

        /// <summary>
        /// Moving the row sets this; every wall is shifted by the same delta, so the row keeps its
        /// shape.
        /// </summary>
        public Point2D TopLeftCoords
        {
            get { return wallEntities [0].TopLeftCoords; }
            set {
                // Holds the current top-left, so value minus it is the shift, e.g. current (4,6)
                // and value (8,6) move every wall by (4,0).
                Point2D translation = TopLeftCoords;
                TranslateWallRow (value - translation);
                OnTopLeftCoordsChanged ();
            }
        }

        public Rectangle NonWalkableArea { get; private set; }
        public int DefendRange{ get{ return 1; } }

        /// <summary>
        /// Direction stays Invalid until Init runs; the lists get their capacity up front and are
        /// refilled later rather than reallocated.
        /// </summary>
        public WallRowEntity()
        {
            this.RowDirection = RowDirection.Invalid;
            this.IsSelected = false;
            this.initialPositions = new List<Point2D> (7*12);
            this.auxiliarWallEntityList = new List<PlayerBuildingEntity>(7*12);
        }

        /// <summary>
        /// Expects at least one wall, since index 0 supplies the sound player and the size; the
        /// last-valid snapshot and the initial positions both start at the walls' current
        /// coordinates.
        /// </summary>
        public void Init(IList<PlayerBuildingEntity> pWallEntities, RowDirection pDirection, BuildingManager pManager, Grid pGrid)
        {
            this.RowDirection = pDirection;
            this.lastValidDirection = RowDirection;
            this.initialDirection = lastValidDirection;
            this.Manager = pManager;
            this.Grid = pGrid;

            this.IsSelected = false;
            this.IsPicked = false;
            this.initialPositions.Clear ();

            this.lastValidPositions = new Point2D[pWallEntities.Count];
            this.wallEntities = new PlayerBuildingEntity[pWallEntities.Count];
            for (int i = 0; i < pWallEntities.Count; i++)
            {
                this.wallEntities [i] = pWallEntities [i];
                this.lastValidPositions [i] = wallEntities [i].TopLeftCoords;
                this.initialPositions.Add (wallEntities [i].TopLeftCoords);
            }

            // The whole row plays sounds through the first wall's player; PlaySoundForEvent skips
            // the call when it is null.
            this.soundFxPlayer = this.wallEntities[0].Graphics.SoundFXPlayer;

            RecalculateSize (); 
        }

        /// <summary>
        /// Rebuilds the connecting meshes and plays the place sound after an upgrade.
        /// </summary>
        public void LevelUpgraded()
        {
            UpdateWallRowEntityMeshes ();
            PlaySoundForEvent (BuildingInputTrigger.OnPlace);
        } 

        void PlaySoundForEvent(BuildingInputTrigger pTrigger)
        {
            if (soundFxPlayer != null)
            {
                soundFxPlayer.PlaySoundForEvent(pTrigger);
            }
        }

        private void OnWallRowDropped () {
            if (WallRowDropped != null) {
                WallRowDropped ();
            }
        }

        /// <summary>
        /// Only detaches the four input handlers and clears IsListeningInput; IsSelected, the
        /// highlight and the walls' own input are left as they are.
        /// </summary>
        public void SetUnSelected()
        {
            bool isListeningInput = false;
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var inputManager = wallEntity.SceneObject.GetComponent<BuildingEntityInput>();
                inputManager.OnEntityDropped -= EntityDroppedEventHandler;
                inputManager.OnEntityPicked -= EntityPickedEventHandler;
                inputManager.OnEntityMoved -= EntityMovedEventHandler;
                inputManager.OnEntitySelected -= EntitySelectedEventHandler;
            }

            this.IsListeningInput = isListeningInput;
        }

        /// <summary>
        /// Subscribes without checking IsListeningInput, then marks the row selected and refreshes
        /// the highlight.
        /// </summary>
        public void SetSelected()
        {
            bool isListeningInput = true;
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var inputManager = wallEntity.SceneObject.GetComponent<BuildingEntityInput>();
                inputManager.OnEntityDropped += EntityDroppedEventHandler;
                inputManager.OnEntityPicked += EntityPickedEventHandler;
                inputManager.OnEntityMoved += EntityMovedEventHandler;
                inputManager.OnEntitySelected += EntitySelectedEventHandler;
            }

            this.IsListeningInput = isListeningInput;

            // Turns off each wall's individual input listening, so input events reach this row
            // rather than single walls.
            SetWallEntitiesIgnoreInput (isListeningInput);
            SetEntitiesInputAsSelected (isListeningInput);

            IsSelected = isListeningInput;
            UpdateHighlight ();
        }

        /// <summary>
        /// Switches Horizontal and Vertical around the middle wall, at index floor(Length/2), e.g.
        /// 2 for five walls.
        /// </summary>
        public void RotateWallRow()
        {
            // move the wall row so that the center wall entity coincides with the anchor point
            int wallIndex = (int)(wallEntities.Length * 0.5f);

            // inverse row direction
            RowDirection direction = RowDirection.Horizontal;
            if (RowDirection == RowDirection.Horizontal) {
                direction = RowDirection.Vertical;    
            }

            // calculate the position required for the center wall entity
            // so that we achieve the wall-row rotation
            Point2D anchorPoint = wallEntities[wallIndex].TopLeftCoords;
            Point2D wallEntitySize = wallEntities[wallIndex].Size;
            Rectangle fixedAnchoredPosition;
            if (direction == RowDirection.Horizontal) {
                // For a horizontal target, anchor (10,4) and 2x2 walls with five walls, this gives
                // the rectangle x 6, y 4, width 10, height 2; the middle wall sits at offset 2*2
                // from its left edge.
                fixedAnchoredPosition = new Rectangle ( 
                    anchorPoint.x - wallIndex * wallEntitySize.x,
                    anchorPoint.y,
                    wallEntities.Length * wallEntitySize.x,
                    wallEntitySize.y
                );
            } else {
                fixedAnchoredPosition = new Rectangle (
                    anchorPoint.x,
                    anchorPoint.y - wallIndex * wallEntitySize.y,
                    wallEntitySize.x,
                    wallEntities.Length * wallEntitySize.y
                );
            }

            // check if we can set the wall involved in the center position
            Point2D requiredTranslation = GridUtil.GetConstraintOffset(fixedAnchoredPosition, Grid, true);

            // move the center wall entity involved
            wallEntities [wallIndex].TopLeftCoords = wallEntities [wallIndex].TopLeftCoords + requiredTranslation;

            // move the rest of the wall entities based on the rotated position
            // of the center wall entity
            for (int i = wallIndex - 1; i >= 0; i--) {
                // Walls before the middle are placed one by one backwards, each ending where its
                // successor starts, e.g. with 2-wide walls and the middle at x 10, the previous
                // ones land at x 8 and x 6.
                Point2D newPosition = wallEntities [i + 1].TopLeftCoords;

                if (direction == RowDirection.Horizontal) {
                    newPosition.x -= wallEntities [i].Size.x;
                    wallEntities [i].TopLeftCoords = newPosition;
                } else {
                    newPosition.y -= wallEntities [i].Size.y;
                    wallEntities [i].TopLeftCoords = newPosition;
                }
            }

            // move the rest of the wall entities based on the rotated position
            // of the center wall entity
            for (int i = wallIndex + 1; i < wallEntities.Length; i++) {
                // Walls after the middle chain forwards from their predecessor, each shifted by
                // its own size along the new axis.
                Point2D newPosition = wallEntities [i - 1].TopLeftCoords;

                if (direction == RowDirection.Horizontal) {
                    newPosition.x += wallEntities [i].Size.x;
                    wallEntities [i].TopLeftCoords = newPosition;
                } else {
                    newPosition.y += wallEntities [i].Size.y;
                    wallEntities [i].TopLeftCoords = newPosition;
                }
            }

            // set the new row direction
            RowDirection = direction;

            // recalculate the size of the new row
            RecalculateSize ();

            UpdateHighlight ();

            // A rotation that does not fit is kept on screen but not saved, so deselecting falls
            // back to the last fitting layout.
            if (CanPlaceWallRow()) {
                SaveValidCoords ();  
            }

            UpdateWallRowEntityMeshes ();
        }

        private void TranslateWallRow(Point2D pTranslation)
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                wallEntities [i].TopLeftCoords = wallEntities [i].TopLeftCoords + pTranslation;
            }
        }

        /// <summary>
        /// Starts from the first wall's footprint and scales the long axis by the wall count, e.g.
        /// five 2x2 walls in a horizontal row give 10x2.
        /// </summary>
        private void RecalculateSize()
        {
            Point2D wallEntitySize = wallEntities [0].Size;
            if (RowDirection == RowDirection.Horizontal)
            {
                wallEntitySize.x = (int)(wallEntitySize.x * wallEntities.Length) ;
            }
            else
            {
                wallEntitySize.y = (int)(wallEntities.Length * wallEntitySize.x);
            }

            Size = wallEntitySize;
        }

        private void SaveValidCoords()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                lastValidPositions [i] = wallEntities[i].TopLeftCoords;
            }

            lastValidDirection = RowDirection;
        }

        /// <summary>
        /// Restores the positions and direction from the snapshot; meshes are rebuilt only if the
        /// direction actually changes.
        /// </summary>
        void RevertToLastValidCoords()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                wallEntities[i].TopLeftCoords = lastValidPositions[i];
            }

            RowDirection previousDirection = RowDirection;
            RowDirection = lastValidDirection;

            // Compares against the direction held before the restore, because RowDirection has
            // already been overwritten.
            if (previousDirection != lastValidDirection) {
                UpdateWallRowEntityMeshes ();    
            }

            RecalculateSize();
        }

        /// <summary>
        /// The walls leave the grid while the row is being moved and are only added back by
        /// FinalizeRowMove.
        /// </summary>
        private void RemoveWallsFromGrid()
        {
            for (int i = 0; i < wallEntities.Length; ++i)
            {
                Grid.RemoveGridEntity(wallEntities[i], true);
            }
        }

        private void AddWallsToGrid()
        {
            for (int i = 0; i < wallEntities.Length; i++)
            {
                Grid.AddGridEntity(wallEntities[i], true);
            }
        }

        /// <summary>
        /// Returns early when the state already matches, so handlers are never added or removed
        /// twice through this path.
        /// </summary>
        private void ListenToInput(bool pListen)
        {
            if (IsListeningInput == pListen)
                return;

            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var inputManager = wallEntity.SceneObject.GetComponent<BuildingEntityInput>();
                if (pListen)
                {
                    inputManager.OnEntityDropped += EntityDroppedEventHandler;
                    inputManager.OnEntityPicked += EntityPickedEventHandler;
                    inputManager.OnEntityMoved += EntityMovedEventHandler;
                    inputManager.OnEntitySelected += EntitySelectedEventHandler;
                }
                else
                {
                    inputManager.OnEntityDropped -= EntityDroppedEventHandler;
                    inputManager.OnEntityPicked -= EntityPickedEventHandler;
                    inputManager.OnEntityMoved -= EntityMovedEventHandler;
                    inputManager.OnEntitySelected -= EntitySelectedEventHandler;
                }
            }

            IsListeningInput = pListen;
        }

        void SetEntitiesInputAsSelected(bool pSelected)
        {
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var inputManager = wallEntity.SceneObject.GetComponent<BuildingEntityInput>();
                inputManager.BehaveAsSelected(pSelected);
            }
        }

        /// <summary>
        /// The flag is inverted: ignoring input means telling each wall to stop listening itself.
        /// </summary>
        void SetWallEntitiesIgnoreInput(bool pIgnore)
        {
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                wallEntity.ListenToInput (!pIgnore);
            }
        }

        void StartWallSelectionAnimation()
        {
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var graphics = wallEntity.SceneObject.GetComponent<SelectableBuildingGraphics>();
                graphics.StartSelectionAnimation(); 
            }
        }

        void StartWallDeselectionAnimation()
        {
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                var graphics = wallEntity.SceneObject.GetComponent<SelectableBuildingGraphics>();
                graphics.StartDeselectionAnimation();
            }
        }

        /// <summary>
        /// On selection, input is wired and the move starts. On deselection, the walls first snap
        /// back to the last valid layout and only then go back onto the grid, so the row lands in a
        /// placeable spot.
        /// </summary>
        public void BuildingSelected(BuildingManager pManager, bool pSelected)
        {
            ListenToInput(pSelected);

            SetWallEntitiesIgnoreInput (pSelected);
            SetEntitiesInputAsSelected (pSelected);

            IsSelected = pSelected;
            if (IsSelected) {
                StartRowMove ();
                PlaySoundForEvent (BuildingInputTrigger.OnSelect);
            } else {
                RevertToLastValidCoords ();
                FinalizeRowMove ();
                PlayDeselectionEffect ();
            }

            UpdateHighlight ();
        }

        /// <summary>
        /// Grid removal happens before the snapshot, and the snapshot holds the layout at the
        /// moment of selection.
        /// </summary>
        void StartRowMove()
        {
            RemoveWallsFromGrid();
            SaveValidCoords ();
            StartWallSelectionAnimation();
        }

        /// <summary>
        /// The manager is told about the moves only after the walls are back on the grid.
        /// </summary>
        void FinalizeRowMove()
        {
            StartWallDeselectionAnimation();
            AddWallsToGrid();
            UpdateManagerOfWallMoving ();
        }

        void PlayDeselectionEffect()
        {
            PlaySoundForEvent(BuildingInputTrigger.OnPlace);
            // Starts the placement effect on every second wall from index 0, e.g. indices 0, 2 and
            // 4 for five walls.
            for(int i = 0; i < wallEntities.Length; i+=2) {
                var wallEntity = wallEntities[i];
                if (wallEntity.Graphics.EffectPlayer != null)
                {
                    wallEntity.Graphics.EffectPlayer.OnBuildingPlaced();
                }
            }

            // When the count is odd and above one, the last wall also gets the effect.
            if (wallEntities.Length > 1 &&
                (wallEntities.Length & 1) > 0) {
                var wallEntity = wallEntities [wallEntities.Length - 1];
                if (wallEntity.Graphics.EffectPlayer != null)
                {
                    wallEntity.Graphics.EffectPlayer.OnBuildingPlaced();
                }
            }
        }

        /// <summary>
        /// Only an EditableBuildingManager gets the reports; each wall is reported one at a time,
        /// in the order given by GetWallEntitiesInOrderForUpdate.
        /// </summary>
        private void UpdateManagerOfWallMoving() {
            var manager = Manager as EditableBuildingManager;
            if (manager != null) {
                GetWallEntitiesInOrderForUpdate (auxiliarWallEntityList);
                foreach (var wallEntity in auxiliarWallEntityList) {
                    manager.BuildingMoved (wallEntity); 
                }
            }
        }

        void UpdateBuildingsGroundPlanes()
        {
            var manager = Manager as EditableBuildingManager;
            if (manager != null)
            {
                manager.UpdateGroundPlanes(IsPicked, null);
            }
        }

        /// <summary>
        /// Fills pOutput with the walls in reporting order; the list is cleared first, so a row
        /// that neither rotated nor moved leaves it empty and nothing is reported.
        /// </summary>
        public void GetWallEntitiesInOrderForUpdate(IList<PlayerBuildingEntity> pOutput)
        {
            pOutput.Clear();

            // get wall entities in order so managers recognize what updates belong to which entity
            if (initialDirection != RowDirection) {
                // After a rotation, the first wall whose current coords match any initial position
                // is found. That position's index in initialPositions, not the wall's own index,
                // picks the wall that is reported first.
                int firstIndex = -1;

                foreach (PlayerBuildingEntity wallEntity in wallEntities)
                {
                    int pos = initialPositions.IndexOf(wallEntity.TopLeftCoords);
                    if (pos >= 0)
                    {
                        firstIndex = pos;
                        break;
                    }
                }

                // If no wall sits on an initial position, firstIndex stays -1 and all walls are
                // reported in array order.
                if (firstIndex >= 0) {
                    pOutput.Add (wallEntities [firstIndex]);    
                }

                for (int i = 0; i < wallEntities.Length; i++) {
                    if (i != firstIndex) {
                        pOutput.Add (wallEntities [i]);
                    }
                }
            } else 
            {
                // Without rotation, only wall 0's shift from its initial position decides the
                // order.
                int xMovement = wallEntities [0].TopLeftCoords.x - initialPositions [0].x;
                int yMovement = wallEntities [0].TopLeftCoords.y - initialPositions [0].y;
                // A negative shift on either axis keeps array order; otherwise a positive shift
                // reverses it, e.g. a shift of (+2,0) reports the last wall first.
                if (xMovement < 0
                    || yMovement < 0) 
                {
                    for (int i = 0; i < wallEntities.Length; i++) {
                        pOutput.Add (wallEntities [i]);
                    }
                }
                else if (xMovement > 0
                         || yMovement > 0)
                {
                    for (int i = wallEntities.Length-1; i >= 0; i--) {
                        pOutput.Add (wallEntities [i]);
                    }
                }
            }
        }

        /// <summary>
        /// Any wall's selection event selects the whole row in the manager.
        /// </summary>
        void EntitySelectedEventHandler(Point2D pPoint)
        {
            var manager = Manager as EditableBuildingManager;
            if (manager != null) {
                manager.SetSelectedBuilding (this);   
            }
        }

        /// <summary>
        /// Snapshots the layout before dragging starts if it currently fits, then marks the row
        /// picked so the ground planes switch to their picked look.
        /// </summary>
        void EntityPickedEventHandler()
        {
            if (CanPlaceWallRow ()) {
                SaveValidCoords ();
            }

            IsPicked = true;

            UpdateBuildingsGroundPlanes();
            UpdateHighlight();
        }

        /// <summary>
        /// A drop on an invalid spot is not reverted here. The snapshot keeps the last valid layout
        /// and is restored only on deselection, while WallRowDropped still fires.
        /// </summary>
        void EntityDroppedEventHandler()
        {
            if (CanPlaceWallRow ()) {
                SaveValidCoords ();
            }

            IsPicked = false;

            UpdateBuildingsGroundPlanes();
            UpdateHighlight();

            PlaySoundForEvent(BuildingInputTrigger.OnValidMove);

            OnWallRowDropped ();
        }

        /// <summary>
        /// pBefore and pAfter come from the wall's input component; only their difference is used,
        /// applied to the row's top-left.
        /// </summary>
        void EntityMovedEventHandler(Point2D pBefore, Point2D pAfter)
        {
            // Get the position difference from input
            Point2D posDiff = pAfter - pBefore;

            // Get the desired coordinates and check if it fits into a valid grid position
            Point2D desiredPosition = TopLeftCoords + posDiff;

            // Subtracting the low bit rounds each coordinate down to an even value, e.g. 7 becomes
            // 6 and -3 becomes -4.
            desiredPosition.x -= desiredPosition.x & 1;
            desiredPosition.y -= desiredPosition.y & 1;

            // The move is skipped entirely if the row rectangle fails this check; the sound below
            // still reflects whether the current layout can be placed.
            if(Grid.IsRectangleInGrid(new Rectangle(desiredPosition, Size), 2))
            {
                TopLeftCoords = desiredPosition;
                UpdateHighlight();
            }

            if (CanPlaceWallRow ()) {
                PlaySoundForEvent (BuildingInputTrigger.OnValidMove);
            } else {
                PlaySoundForEvent (BuildingInputTrigger.OnInvalidMove);
            }
        }

        void UpdateHighlight()
        {
            // Placeability is computed once and shared by every wall, so the walls all show the
            // same valid or invalid state.
            bool canPlaceBuilding = CanPlaceWallRow ();
            foreach (PlayerBuildingEntity wallEntity in WallEntities) {
                wallEntity.SelectableGraphics.HightLightGridBorders(IsSelected, canPlaceBuilding);
                wallEntity.Graphics.UpdateGroundPlane(IsPicked, canPlaceBuilding);
            }
        }

        /// <summary>
        /// Stops at the first wall that cannot be placed and returns true if every wall passes.
        /// </summary>
        bool CanPlaceWallRow()
        {
            bool canPlace = true;
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                canPlace &= Grid.CanPlaceGridEntity(wallEntity, 2);
                if (!canPlace)
                {
                    break;
                }
            }

            return canPlace;
        }

        void HightLightGridBorders(Color p_Color)
        {
            const float halfTangency = 0.5f;
            const float tanToWorld = 0.5f;

            var selectionRenderer = RectangleRenderer.instace;
            selectionRenderer.enabled = true;

            selectionRenderer.color = p_Color;

            Vector3 worldPosition = GetWallRowWorldPosition ();
            selectionRenderer.rectangle.xMin = worldPosition.x - Size.x * halfTangency * tanToWorld;
            selectionRenderer.rectangle.xMax = worldPosition.x + Size.x * halfTangency * tanToWorld;
            selectionRenderer.rectangle.yMin = worldPosition.z - Size.y * halfTangency * tanToWorld;
            selectionRenderer.rectangle.yMax = worldPosition.z + Size.y * halfTangency * tanToWorld;

        }

        Vector3 GetWallRowWorldPosition()
        {
            Vector3 wallRowWorldPosition = Vector3.zero;
            foreach (PlayerBuildingEntity wallEntity in wallEntities)
            {
                wallRowWorldPosition += wallEntity.SceneObject.transform.position;
            }

            wallRowWorldPosition /= (float)wallEntities.Length;

            return wallRowWorldPosition;
        }

        /// <summary>
        /// Reports wall 0's coordinates, the row's top-left corner.
        /// </summary>
        private void OnTopLeftCoordsChanged()
        {
            if (TopLeftCoordsChanged != null) {
                TopLeftCoordsChanged (TopLeftCoords);
            }
        }

        /// <summary>
        /// Only clears TopLeftCoordsChanged subscribers; WallRowDropped and the input subscriptions
        /// are left as they are.
        /// </summary>
        public void Dispose()
        {
            TopLeftCoordsChanged = null;
        }

        /// <summary>
        /// Each wall shows its south piece in a vertical row or its east piece in a horizontal row.
        /// </summary>
        void UpdateWallRowEntityMeshes()
        {
            WallEntityHelper helperEntity = null;
            for (int i = 0; i < wallEntities.Length; i++) {
                helperEntity = wallEntities [i].SceneObject.GetComponent<WallEntityHelper> ();
                helperEntity.ShowSouth (RowDirection == RowDirection.Vertical);
                helperEntity.ShowEast (RowDirection == RowDirection.Horizontal);
            }

            // After the loop, helperEntity still holds the last wall, so these calls hide both
            // pieces on the row's end wall.
            helperEntity.ShowSouth (false);
            helperEntity.ShowEast (false);
        }
    }
}
