/*
 * Turns press and drag input on a building's box collider into entity events. A release on an
 * unselected building raises OnEntitySelected with the touched tile. While the building is
 * selected, press and release raise OnEntityPicked and OnEntityDropped, and dragging raises
 * OnEntityMoved with tile coordinates snapped to even values. Pick, drop and move events are
 * raised only when the building is movable. A press during which FingerGesturesController reports
 * a gesture is ignored on release, and nothing happens until CurrentGrid is set.
 */
using JALVEDOR.Animation;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    [RequireComponent(typeof(BoxCollider))]
    public class BuildingEntityInput : MonoBehaviour, IEntitySelectionInputProvider
    {
        #region Public Custom Events

        public event Action OnEntityPicked;
        public event Action OnEntityDropped;
        public event Action<Point2D> OnEntitySelected;
        public event Action<Point2D, Point2D> OnEntityMoved;

        #endregion

        #region Protected Variables

        [SerializeField]
        protected bool isMovable = true;

        #endregion

        #region Private Variables

        private BoxCollider buildingcollider;
        private Point2D lastTouchCoords;
        private Vector3 originalColliderSize;
        private bool justPickedUp = false;

        #endregion

        #region Public Properties

        public bool IsMovable
        {
            get
            {
                return isMovable;
            }
        }

        public Grid CurrentGrid
        {
            get;
            set;
        }

        #endregion

        #region Private Properties

        private bool IsSelected
        {
            get;
            set;
        }

        private bool WasGestureDetected
        {
            get;
            set;
        }

        #endregion

        #region Public Methods

        public void BehaveAsSelected(bool pSelected)
        {
            IsSelected = pSelected;
			if (buildingcollider != null)
            {
				buildingcollider.size = pSelected ? CalculateModifiedColliderSize() : originalColliderSize;
            }
            // The object uses layer 14 while selected and layer 0 otherwise.
            gameObject.layer = pSelected ? 14 : 0;
        }

		/// <summary>
		/// The collider is enlarged by field of view × distance × 0.002, but never below its
		/// original size. Example: a field of view of 60 at a distance of 20 gives a factor of 2.4.
		/// A field of view of 30 at a distance of 10 gives 0.6, which is raised to 1.
		/// </summary>
		Vector3 CalculateModifiedColliderSize()
		{
			const float cReferenceScaleFactor = 2.0e-3f;
			const float cMinimumClickableSize = 1.0f;
			float cameraToBuildingDistance = (SceneProxy.SceneCamera.transform.position - transform.position).magnitude;
			float scaleFactor = SceneProxy.SceneCamera.fieldOfView * cameraToBuildingDistance * cReferenceScaleFactor;

			scaleFactor = Mathf.Max(cMinimumClickableSize, scaleFactor);
			return originalColliderSize * scaleFactor;
		}

		void Update()
		{
			if (IsSelected)
			{
				// The size is recomputed every frame while selected, so it follows camera moves
				// and zoom.
				buildingcollider.size = CalculateModifiedColliderSize();
			}
		}

        #endregion

        #region Portable Private Methods

        void Awake()
        {
            // int.MinValue acts as a sentinel that no real touched tile matches.
            lastTouchCoords = new Point2D(int.MinValue, int.MinValue);
            buildingcollider = GetComponent<BoxCollider>();
            if (buildingcollider != null)
            {
                originalColliderSize = buildingcollider.size;
            }
        }

        void EntitySelected(Point2D pTouchPoint)
        {
            if (OnEntitySelected != null)
            {
                OnEntitySelected(pTouchPoint);
            }
        }

        private void GestureDetectedHandler(GenericGesture pGesture)
        {
            WasGestureDetected = true;
        }

        void OnPress(bool pIsDown)
        {
            if (CurrentGrid == null)
            {
                return;
            }

            lastTouchCoords = GridUtil.GetTouchedTileCoords(CurrentGrid);

            if (pIsDown)
            {
                // The gesture listener is attached only for the length of a press.
                FingerGesturesController.GestureDetected += GestureDetectedHandler;
            }
            else
            {
                FingerGesturesController.GestureDetected -= GestureDetectedHandler;
            }

            // If a gesture was detected during the press, the release is consumed, so there is no
            // select or drop. The flag is cleared on every path.
            if (!pIsDown && WasGestureDetected)
            {
                WasGestureDetected = false;
                return;
            }
            WasGestureDetected = false;

            if (!pIsDown && !IsSelected)
            {
                EntitySelected(lastTouchCoords);
            }
            else if (IsSelected)
            {
                if (pIsDown)
                {
                    EntityPicked();
                }
                else
                {
                    EntityDropped();
                }
            }

            // Gestures are ignored only while a selected building is held down; any other press or
            // release turns them back on.
            FingerGesturesController.Instance.IgnoreGestures = pIsDown && IsSelected;
        }

        void OnDrag(Vector2 pDelta)
        {
            if (CurrentGrid == null)
            {
                return;
            }
            if (!IsSelected)
            {
                return;
            }

            // On the first drag after a pick, the start tile is taken at the screen point before
            // this frame's delta, so the first move starts where the finger was when the drag
            // began.
            if (justPickedUp)
            {
                justPickedUp = false;
                lastTouchCoords = GridUtil.GetTileCoordAtScreenPoint(Input.mousePosition - new Vector3(pDelta.x, pDelta.y, 0f), CurrentGrid);
                // Subtracting the lowest bit rounds down to an even tile: 5 becomes 4, 4 stays 4,
                // and -3 becomes -4. Moves therefore happen in steps of two tiles.
                lastTouchCoords.x -= lastTouchCoords.x & 1;
                lastTouchCoords.y -= lastTouchCoords.y & 1;
            }

            Point2D touchCoords = GridUtil.GetTouchedTileCoords(CurrentGrid);
            touchCoords.x -= touchCoords.x & 1;
            touchCoords.y -= touchCoords.y & 1;

            // A move is reported only when the snapped tile changes.
            if (touchCoords == lastTouchCoords)
            {
                return;
            }

            EntityMoved(lastTouchCoords, touchCoords);
            lastTouchCoords = touchCoords;
        }
        #endregion

        #region Private Methods

        private void EntityMoved(Point2D pTouchBefore, Point2D pTouchAfter)
        {
            if (isMovable)
            {
                if (OnEntityMoved != null)
                {
                    OnEntityMoved(pTouchBefore, pTouchAfter);
                }
            }
        }

        private void EntityPicked()
        {
            // justPickedUp is set even when the building is not movable, though OnDrag then raises
            // nothing.
            justPickedUp = true;
            if (isMovable)
            {
                if (OnEntityPicked != null)
                {
                    OnEntityPicked();
                }
            }
        }

        private void EntityDropped()
        {
            justPickedUp = false;
            if (isMovable)
            {
                if (OnEntityDropped != null)
                {
                    OnEntityDropped();
                }
            }
        }

        #endregion
    }
}
