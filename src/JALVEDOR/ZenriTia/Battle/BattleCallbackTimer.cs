/*
 * Runs callbacks once game time reaches a delay set when they were added. Entries are kept in a
 * list sorted by due time and placed by binary search, so Update only has to look at the front.
 * Update must be called repeatedly, for example each frame, and runs every entry that has come due
 * by that call.
 */
namespace JALVEDOR.ZenriTia.Battle {
    using System;
    using System.Collections.Generic;

    public class BattleCallbackTimer {
        private class CallbackDataComparer : IComparer<BattleCallbackTimer.CallbackData> {
            public CallbackDataComparer() {
            }

            /// <summary>
            /// Orders entries by ascending timestamp, and equal timestamps compare as 0.
            /// </summary>
            public int Compare(BattleCallbackTimer.CallbackData pData1, BattleCallbackTimer.CallbackData pData2) {
                if (pData1.timestamp > pData2.timestamp) {
                    return 1;
                }
                if (pData1.timestamp < pData2.timestamp) {
                    return -1;
                }
                return 0;
            }
        }


        private struct CallbackData {
            public Action callback;
            public float timestamp;
        }

        private List<CallbackData> callbackList;
        private CallbackDataComparer callbackDataComparer;

        public BattleCallbackTimer() {
            this.callbackList = new List<CallbackData>();
            this.callbackDataComparer = new CallbackDataComparer();
        }

        public void AddCallback(Action pCallback, float pDuration) {
            // The due time is absolute: added at time 10 with a 2.5 delay, the entry becomes due
            // at 12.5.
            CallbackData callbackData = new CallbackData() { callback = pCallback, timestamp = BattleUtils.Time.Time + pDuration };

            int index = this.callbackList.BinarySearch(callbackData, this.callbackDataComparer);
            // BinarySearch returns the bitwise complement of the insertion point when no entry has
            // the same timestamp, and ~ recovers that point so the list stays sorted.
            if (index < 0) {
                index = ~index;
            }

            this.callbackList.Insert(index, callbackData);
        }

        public void Update() {
            while (this.callbackList.Count > 0) {
                CallbackData currentCallback = this.callbackList[0];
                // Because the list is sorted, the first entry that is not yet due means no later
                // one is due either.
                if (currentCallback.timestamp <= BattleUtils.Time.Time) {
                    currentCallback.callback();
                    this.callbackList.Remove(currentCallback);
                } else {
                    break;
                }
            }
        }
    }
}
