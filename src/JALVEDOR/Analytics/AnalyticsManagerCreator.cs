/*
 * Forwards Unity lifecycle events to AnalyticsManager: initialise on Start, shut down on quit, and
 * call OnPause on every pause or resume change.
 */
using UnityEngine;

namespace JALVEDOR.Analytics {
    public class AnalyticsManagerCreator : MonoBehaviour {

        public AnalyticsManagerCreator () {
            
        }

        private void Start() {
            JALVEDOR.Util.AnalyticsManager.Init();
        }

        private void OnApplicationQuit() {
            JALVEDOR.Util.AnalyticsManager.UnInit();
        }

        private void OnApplicationPause(bool isPaused) {
            JALVEDOR.Util.AnalyticsManager.OnPause();
        }
    }
}
