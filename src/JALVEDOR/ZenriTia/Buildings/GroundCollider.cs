/*
 * Relays the press, click and drag input this ground object receives to subscribers through three
 * events, and reports where the ground is hit. A hit point comes either from a ray through the
 * centre of the main camera's view or from the last hit UICamera recorded. SetGroundPressedActive
 * pauses only the press event by moving its subscribers into a stored array, then puts them back
 * later.
 */
namespace JALVEDOR.ZenriTia.Buildings {
    public class GroundCollider : UnityEngine.MonoBehaviour {
        public delegate void GroundTouched();
        public delegate void GroundPressed(bool pIsDown);
        public delegate void GroundDragged(UnityEngine.Vector2 pDelta);
        public event GroundTouched GroundClickedCallback;
        public event GroundPressed GroundPressedCallback;
        public event GroundDragged GroundDraggedCallback;

		void OnPress(bool isDown) {
            // Each handler does nothing when its event has no subscribers, so an unobserved ground
            // never invokes a null delegate.
            if(this.GroundPressedCallback != null) {
                this.GroundPressedCallback(isDown);
            }
		}

		void OnClick() {
            if(this.GroundClickedCallback != null) {
                this.GroundClickedCallback();
            }
        }

        void OnDrag(UnityEngine.Vector2 pDelta) {
            if(this.GroundDraggedCallback != null) {
                this.GroundDraggedCallback(pDelta);
            }
        }

        public UnityEngine.Vector3 GetCameraCenterHitPoint() {
            // Viewport point (0.5, 0.5) is the centre of the view, so the ray goes straight out
            // through the middle of the main camera.
            UnityEngine.Ray cameraRay = UnityEngine.Camera.main.ViewportPointToRay(new UnityEngine.Vector3(0.5f, 0.5f, 0f));
            UnityEngine.RaycastHit hit;
            if(UnityEngine.Physics.Raycast(cameraRay, out hit)) {
                // Raycast reports only the nearest collider, so anything in front of the ground
                // gives Vector3.zero, the same result as a miss.
                if(hit.collider.gameObject == this.gameObject) {
                    return hit.point;
                }
            }

            return UnityEngine.Vector3.zero;
        }

        public UnityEngine.Vector3 GetGroundHitPosition() {
            // Returns whatever UICamera hit last, which need not be this collider.
            return UICamera.lastHit.point;
        }

        public void SetGroundPressedActive(bool pIsActive) {
            if(pIsActive == false) {
                // Are we currently listening to the callback? if so, remove all subs
                if(this.GroundPressedCallback != null) {
                    // Snapshots the subscribers before removing them; a second pause finds the
                    // event empty and leaves the snapshot untouched.
                    this.tempStoredPressedEvents = this.GroundPressedCallback.GetInvocationList();
                    foreach(System.Delegate subscription in this.tempStoredPressedEvents) {
                        this.GroundPressedCallback -= subscription as GroundPressed;
                    }
                }
            } else {
                // Re-adds the snapshot and clears it, and does nothing without an earlier pause;
                // handlers subscribed during the pause stay and run before the restored ones.
                if(this.tempStoredPressedEvents != null) {
                    foreach(System.Delegate subscription in this.tempStoredPressedEvents) {
                        this.GroundPressedCallback += subscription as GroundPressed;
                    }
                    this.tempStoredPressedEvents = null;
                }
            }
        }

        /// <summary>
        /// Holds the paused press subscribers between a deactivate and the next activate; null
        /// means nothing is waiting to be restored.
        /// </summary>
        private System.Delegate[] tempStoredPressedEvents;
    }
}
