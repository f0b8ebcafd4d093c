/*
 * Moves the world camera to keep a selected base building in view while it is chosen, held and
 * dropped. Selection events from the building manager set the selected entity and a state value.
 * The per-frame update hook subscribed in the constructor reads that state to decide what to do.
 * Each frame the building's four grid corners are projected to screen pixels into a shared array.
 * The fit logic reads that array to zoom out when the building is too large and to pan when a
 * corner enters a border band.
 */
using System;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.Util;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

namespace JALVEDOR.ZenriTia.Buildings
{
    /// <summary>
    /// Controls the behaviour of the camera when the entities are on the player base scene
    /// </summary>
    public class PlayerBaseBuildingCameraController
    {
        /// <summary>
        /// JustSelected and JustDropped are transient: each frame they keep fitting until no camera
        /// move happens, then fall to BuildingSelectedIdle. NoBuildingSelected does nothing per
        /// frame.
        /// </summary>
        private enum InternalState
        {
            NoBuildingSelected,
            BuildingJustSelected,
            BuildingSelectedIdle,
            BuildingJustDropped
        }

        public WorldCameraController CameraController { get; set; }
        /// <summary>
        /// Border bands in pixels, computed once from the screen size when the type is first
        /// initialised; a corner projected inside a band makes the camera pan. All four bands scale
        /// with Screen.height.
        /// </summary>
        private static readonly float AUTOMATIC_PANNING_BORDER_TOP = Screen.height * 0.2f;
        private static readonly float AUTOMATIC_PANNING_BORDER_BOTTOM = Screen.height * 0.1f;
        private static readonly float AUTOMATIC_PANNING_BORDER_RIGHT = Screen.height * 0.2f;
        private static readonly float AUTOMATIC_PANNING_BORDER_LEFT = Screen.height * 0.2f;
        /// <summary>
        /// Scales the raw swipe from GetSwipeAmount, so each frame pans by a quarter of the
        /// overshoot: a 150 px overshoot gives a 37.5 px swipe.
        /// </summary>
        private static readonly float AUTOMATIC_PANNING_AMOUNT_FACTOR = 0.25f;

        /// <summary>
        /// Extra margins subtracted from the screen size, together with the panning bands, when
        /// testing whether the building is too large to fit.
        /// </summary>
        private static readonly float AUTOMATIC_ZOOMING_EXTRA_VERTICAL = Screen.height * 0.1f;
        private static readonly float AUTOMATIC_ZOOMING_EXTRA_HORIZONTAL = Screen.width * 0.1f;

        /// <summary>
        /// Passed negated as the simulated pinch, applied on each frame the building is judged too
        /// large.
        /// </summary>
        private static readonly float AUTOMATIC_PINCH_AMOUNT = 4f;

        /// <summary>
        /// Seconds during which AdjustView reports the view as still changing after it last applied
        /// the extra constraints.
        /// </summary>
        private static readonly float VIEWCHANGE_TIMER_DURATION = 0.5f;

        private InternalState internalState = InternalState.NoBuildingSelected;
        /// <summary>
        /// Start time of the last constraint adjustment, compared against the current frame time by
        /// IsAdjustingView.
        /// </summary>
        float viewChangeStartTime = 0;

        private ISelectableBuildingEntity selectedBuilding;

        /// <summary>
        /// Scratch arrays filled by CalculateScreenCoords and reused each frame instead of being
        /// allocated; index i of the screen array is the projection of corner i of the grid array.
        /// </summary>
        private Point2D[] auxiliarBuildingCornersArray = new Point2D[4];
        private Vector3[] cornersScreenCoordAuxiliarArray = new Vector3[4];

        private PlayerBaseBuildingManager Manager { get; set; }

        /// <summary>
        /// The manager and update subscriptions made here keep this instance referenced until
        /// Dispose removes them.
        /// </summary>
        public PlayerBaseBuildingCameraController(PlayerBaseBuildingManager pManager, WorldCameraController pCameraController)
        {
            CameraController = pCameraController;
            Manager = pManager;
            Manager.BuildingSelectedEvent += BuildingSelectedEventHandler;
            Manager.BuildingDeselectedEvent += BuildingDeselectedEventHandler;
            internalState = InternalState.NoBuildingSelected;

            MonoBehaviourUtility.Instance.OnUpdateEvent += UpdateCamera;
        }

        /// <summary>
        /// Removes only the manager and update subscriptions; drop-event subscriptions are removed
        /// by BuildingDeselectedEventHandler.
        /// </summary>
        public void Dispose()
        {
            Manager.BuildingSelectedEvent -= BuildingSelectedEventHandler;
            Manager.BuildingDeselectedEvent -= BuildingDeselectedEventHandler;
            MonoBehaviourUtility.Instance.OnUpdateEvent -= UpdateCamera;
        }

        #region Event Handlers
        /// <summary>
        /// Records the entity and restarts the fit sequence. Drop notifications come from a
        /// different event for each concrete type, so each known type is checked and subscribed;
        /// other types get no drop handling.
        /// </summary>
        private void BuildingSelectedEventHandler(object pSender, BuildingSelectionEventArgs pEventArgs)
        {
            selectedBuilding = pEventArgs.Entity;
            internalState = InternalState.BuildingJustSelected;

            // Register to drop event
            PlayerBuildingEntity playerBuilding = selectedBuilding as PlayerBuildingEntity;
            if (playerBuilding != null)
            {
                playerBuilding.EntityInput.OnEntityDropped += EntityDroppedEventHandler;
            }

            BuildingGhostEntity ghostBuilding = selectedBuilding as BuildingGhostEntity;
            if (ghostBuilding != null)
            {
                ghostBuilding.EntityInput.OnEntityDropped += EntityDroppedEventHandler;
            }

            WallRowEntity wallRow = selectedBuilding as WallRowEntity;
            if (wallRow != null)
            {
                wallRow.WallRowDropped += EntityDroppedEventHandler;
            }
        }

        /// <summary>
        /// Unsubscribes using the entity from the event arguments, because the field has just been
        /// cleared.
        /// </summary>
        private void BuildingDeselectedEventHandler(object pSender, BuildingSelectionEventArgs pEventArgs)
        {
            selectedBuilding = null;
            internalState = InternalState.NoBuildingSelected;

            // Deregister to drop event
            PlayerBuildingEntity playerBuilding = pEventArgs.Entity as PlayerBuildingEntity;
            if (playerBuilding != null)
            {
                playerBuilding.EntityInput.OnEntityDropped -= EntityDroppedEventHandler;
            }

            BuildingGhostEntity ghostBuilding = pEventArgs.Entity as BuildingGhostEntity;
            if (ghostBuilding != null)
            {
                ghostBuilding.EntityInput.OnEntityDropped -= EntityDroppedEventHandler;
            }

            WallRowEntity wallRow = pEventArgs.Entity as WallRowEntity;
            if (wallRow != null)
            {
                wallRow.WallRowDropped -= EntityDroppedEventHandler;
            }
        }

        /// <summary>
        /// Restarts fitting after a drop; UpdateCamera acts on it on the next frame while a
        /// building is still selected.
        /// </summary>
        void EntityDroppedEventHandler()
        {
            internalState = InternalState.BuildingJustDropped;
        }
        #endregion

        #region Camera Behaviour
        /// <summary>
        /// Runs every frame from the update hook. With no selection it forces NoBuildingSelected,
        /// which the switch ignores.
        /// </summary>
        private void UpdateCamera()
        {
            if (IsSelectedBuildingNull())
            {
                internalState = InternalState.NoBuildingSelected;
                return;
            }

            switch (internalState)
            {
                case InternalState.BuildingJustDropped:
                    ProcessBuildingJustDropped();
                    break;

                case InternalState.BuildingJustSelected:
                    ProcessBuildingJustSelected();
                    break;

                case InternalState.BuildingSelectedIdle:
                    ProcessBuildingSelectedIdle();
                    break;
            }
        }

        /// <summary>
        /// Zooms out by one pinch step when the building is too large, then pans toward any corner
        /// inside a border band. Both gestures run on the same frame and rely on corner coordinates
        /// computed earlier that frame. It returns true if either reported handling, which keeps
        /// callers in their current state.
        /// </summary>
        private bool FitToScreen()
        {
            // Zoom
            bool hanledPinch = false;
            if (IsBuildingBiggerThanScreen())
            {
                hanledPinch = CameraController.SimulatePincheGesture(-AUTOMATIC_PINCH_AMOUNT, true);
            }

            // Panning
            bool handledSwipe = false;
            Vector2 swipeAmount = GetSwipeAmount();
            handledSwipe = CameraController.SimulateSwipeGesture(swipeAmount * AUTOMATIC_PANNING_AMOUNT_FACTOR);
           
            return handledSwipe || hanledPinch;
        }

        private bool IsAdjustingView()
        {
            return (Time.GetTimeAtStartOfCurrentFrame() - viewChangeStartTime < VIEWCHANGE_TIMER_DURATION);
        }

        /// <summary>
        /// While the timer runs this returns true without touching the camera. Once the timer
        /// expires it tries the extra constraints, and if they changed the view it restarts the
        /// timer. Constraint steps are therefore spaced at least VIEWCHANGE_TIMER_DURATION apart.
        /// </summary>
        private bool AdjustView()
        {
            bool stillAdjustingView = IsAdjustingView();
            if (!stillAdjustingView && CameraController.ApplyExtraViewConstraints(35, -20, -55)) // if not adjusting view and adjust camera to fit constraints
            {
                viewChangeStartTime = Time.GetTimeAtStartOfCurrentFrame();
                return true;
            }

            return stillAdjustingView;
        }

        /// <summary>
        /// Coordinates are recomputed first because FitToScreen reads the corner projection.
        /// AdjustView and FitToScreen are both called on every frame rather than short-circuited,
        /// so fitting continues while the view timer runs. The state becomes idle only on a frame
        /// where neither moved the camera.
        /// </summary>
        private void ProcessBuildingJustSelected()
        {
            // The cast yields null for entities that are not grid entities, and
            // CalculateScreenCoords dereferences it unchecked, so selected entities are expected
            // to implement IGridEntity.
            CalculateScreenCoords (selectedBuilding as IGridEntity);

            bool adjustingView = AdjustView();
            bool handledFit = FitToScreen();

            bool cameraTransformationApplied = adjustingView || handledFit;

            if (!cameraTransformationApplied)
            {
                internalState = InternalState.BuildingSelectedIdle;
            }
        }

        /// <summary>
        /// Idle keeps panning and zooming only while IsPicked is set, so the view follows the
        /// building toward the screen edges.
        /// </summary>
        private void ProcessBuildingSelectedIdle()
        {
            CalculateScreenCoords(selectedBuilding as IGridEntity);

            if (selectedBuilding.IsPicked)
            {
                FitToScreen();
            }
        }

        /// <summary>
        /// After a drop the constraint timer is skipped; fitting repeats until a frame where it
        /// applies no gesture.
        /// </summary>
        private void ProcessBuildingJustDropped()
        {
            CalculateScreenCoords (selectedBuilding as IGridEntity);

            bool handledFit = FitToScreen();
            if (!handledFit)
            {
                internalState = InternalState.BuildingSelectedIdle;
            }
        }
        #endregion

        private bool IsSelectedBuildingNull()
        {
            if (selectedBuilding == null) // if selected building has been destroyed
            {
                selectedBuilding = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Corner order is top-left, top-left plus width, top-left plus height, and the far corner,
        /// so indices 0–3 and 1–2 are the diagonals used by IsBuildingBiggerThanScreen. For
        /// example, top-left (4,6) with size (2,3) gives (4,6), (6,6), (4,9), (6,9).
        /// </summary>
        private void CalculateScreenCoords(IGridEntity pEntity)
        {
            Point2D topLeft = pEntity.TopLeftCoords;
            auxiliarBuildingCornersArray[0] = topLeft;
            auxiliarBuildingCornersArray[1] = topLeft + new Point2D(pEntity.Size.x, 0);
            auxiliarBuildingCornersArray[2] = topLeft + new Point2D(0, pEntity.Size.y);
            auxiliarBuildingCornersArray[3] = topLeft + new Point2D(pEntity.Size.x, pEntity.Size.y);

            for (int i = 0; i < auxiliarBuildingCornersArray.Length; i++)
            {
                Point2D pt = auxiliarBuildingCornersArray[i];
                
                Vector3 worldPos = GridUtil.TileCoordToWorldPoint (pt, Manager.Grid, false, Vector3.zero);
                cornersScreenCoordAuxiliarArray[i] = CameraController.camera.WorldToScreenPoint(worldPos);
            }
        }

        /// <summary>
        /// Compares the screen extent of both diagonals against the space left after removing the
        /// bands and extra margins. At 1920×1080 the side bands are 216 each and the margin 192,
        /// leaving 1296 px wide. The top and bottom bands are 216 and 108 plus a margin of 108,
        /// leaving 648 px high, so a diagonal spanning 700 px vertically triggers a zoom.
        /// </summary>
        private bool IsBuildingBiggerThanScreen()
        {
            float availableScreenWidth = Screen.width - (AUTOMATIC_PANNING_BORDER_LEFT + AUTOMATIC_PANNING_BORDER_RIGHT + AUTOMATIC_ZOOMING_EXTRA_HORIZONTAL);
            float availableScreenHeight = Screen.height - (AUTOMATIC_PANNING_BORDER_TOP + AUTOMATIC_PANNING_BORDER_BOTTOM + AUTOMATIC_ZOOMING_EXTRA_VERTICAL);

            Vector3 leftDiagonal = cornersScreenCoordAuxiliarArray[0] - cornersScreenCoordAuxiliarArray[3];
            Vector3 rightDiagonal = cornersScreenCoordAuxiliarArray[1] - cornersScreenCoordAuxiliarArray[2];

            return Mathf.Abs (leftDiagonal.x) > availableScreenWidth || Mathf.Abs (rightDiagonal.x) > availableScreenWidth || 
				   Mathf.Abs (leftDiagonal.y) > availableScreenHeight || Mathf.Abs (rightDiagonal.y) > availableScreenHeight;
        }

        /// <summary>
        /// Per axis, keeps the single largest overshoot among the four corners, signed toward the
        /// side it crossed and capped at the band width. With a 200 px left band, a corner at x=50
        /// gives -150 and one at x=-300 gives -200 (capped), so the result keeps -200.
        /// </summary>
        private Vector2 GetSwipeAmount()
        {
            Vector2 swipeAmount = Vector2.zero;
            for (int i = 0; i < cornersScreenCoordAuxiliarArray.Length; i++)
            {
                Vector3 pt = cornersScreenCoordAuxiliarArray[i];
                float swipeComponentX = 0, swipeComponentY = 0;

                if (pt.x < AUTOMATIC_PANNING_BORDER_LEFT)
                {
                    swipeComponentX = -Mathf.Min(AUTOMATIC_PANNING_BORDER_LEFT - pt.x, AUTOMATIC_PANNING_BORDER_LEFT);
                }
                else if (pt.x > Screen.width - AUTOMATIC_PANNING_BORDER_RIGHT)
                {
                    // Positive when past the right band; the value is how far the point sits
                    // inside the band. On a 1920 px screen with a 216 px band, x=1800 gives
                    // 216-120=96.
                    swipeComponentX = Mathf.Min(AUTOMATIC_PANNING_BORDER_RIGHT - (Screen.width - pt.x), AUTOMATIC_PANNING_BORDER_RIGHT);
                }

                if (pt.y < AUTOMATIC_PANNING_BORDER_BOTTOM)
                {
                    swipeComponentY = -Mathf.Min(AUTOMATIC_PANNING_BORDER_BOTTOM - pt.y, AUTOMATIC_PANNING_BORDER_BOTTOM);
                }
                else if (pt.y  > Screen.height - AUTOMATIC_PANNING_BORDER_TOP)
                {
                    swipeComponentY = Mathf.Min(AUTOMATIC_PANNING_BORDER_TOP - (Screen.height - pt.y), AUTOMATIC_PANNING_BORDER_TOP);
                }

                // Strict comparison keeps the first corner found on ties; corners inside no band
                // contribute 0 and never replace a value.
                if (Mathf.Abs(swipeAmount.x) < Mathf.Abs(swipeComponentX)) // check if we found longer swipe component
                {
                    swipeAmount.x = swipeComponentX;
                }
                if (Mathf.Abs(swipeAmount.y) < Mathf.Abs(swipeComponentY)) // check if we found longer swipe component
                {
                    swipeAmount.y = swipeComponentY;
                }
            }
            return swipeAmount;
        }
    }
}
