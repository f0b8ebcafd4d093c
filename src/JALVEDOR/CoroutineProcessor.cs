/*
 * Runs iterator-based coroutines cooperatively: each Update advances every active routine one step
 * and reads what it yielded. A routine that yields a still-running JalvedorCoroutine from this
 * same processor is parked until that routine ends or is cancelled. A routine that yields a
 * PauseForSeconds is parked until the pause elapses. Parked routines leave the active list and are
 * re-added at its end when released, while any other yielded value, null included, simply resumes
 * on the next Update.
 */
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR
{
    public class CoroutineProcessor
    {
        List<JalvedorCoroutine> coroutines;
        WaitingForCoroutineStructure waitCoroutineStructure;
        WaitingForSecondsStructure waitForSecondsStructure;
        private uint currentProcessorId;

        /// <summary>
        /// Shared by all instances so each processor gets a distinct id, which Update uses to
        /// ignore waits on coroutines started by another processor.
        /// </summary>
        static private uint incrementalProcessorId = 0;

        public CoroutineProcessor()
        {
            coroutines = new List<JalvedorCoroutine>();
            waitCoroutineStructure = new WaitingForCoroutineStructure();
            waitForSecondsStructure = new WaitingForSecondsStructure();
            currentProcessorId = incrementalProcessorId++;
        }

        public void Clear()
        {
            coroutines.Clear();
            waitCoroutineStructure.Clear();
            waitForSecondsStructure.Clear();
        }

        public JalvedorCoroutine StartCoroutine(IEnumerator pRoutine)
        {
            JalvedorCoroutine coroutine = new JalvedorCoroutine(pRoutine, currentProcessorId);
            coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// Searches only the active list, so a routine parked on a wait is not found and false is
        /// returned; a hit also releases any routines waiting on it.
        /// </summary>
        public bool CancelCoroutine(int pId)
        {
            for (int i = 0; i < coroutines.Count; i++) {
                if (coroutines[i].Id == pId) {
                    JalvedorCoroutine cancelled = coroutines[i];
                    coroutines.RemoveAt(i);
                    waitCoroutineStructure.Update(cancelled.Id, coroutines);
                    return true;
                }
            }
            return false;
        }

        public void Update()
        {
            int i = 0;
            while (i < coroutines.Count) {
                JalvedorCoroutine coroutine = coroutines[i];
                bool finished = !coroutine.Routine.MoveNext();
                if (finished) {
                    coroutines.RemoveAt(i);
                    // Released waiters are appended to the very list this loop walks, so they are
                    // stepped again before this Update returns.
                    waitCoroutineStructure.Update(coroutine.Id, coroutines);
                } else {

                    bool keepInList = true;
                    object routine = coroutine.Routine.Current;

                    // If the routine is a blocking one, it will be removed
                    if (null != routine) {
                        bool handled = false;
                        if (routine is JalvedorCoroutine) {
                            JalvedorCoroutine blockingRoutine = (JalvedorCoroutine)routine;
                            // A routine from another processor, or one already finished, sets
                            // handled but stays in the list, so the caller resumes on the next
                            // Update as if it had yielded null.
                            if (blockingRoutine.ProcessorId == currentProcessorId) {
                                if (IsCoroutineStillRuning(blockingRoutine.Id)) {
                                    waitCoroutineStructure.WaitForCoroutine(coroutine, blockingRoutine.Id);
                                    // i is not advanced after a removal, because the next routine
                                    // has shifted into slot i.
                                    coroutines.RemoveAt(i);
                                    keepInList = false;
                                }
                            }
                            handled = true;
                        }

                        if (!handled) {
                            if (routine is PauseForSeconds) {
                                waitForSecondsStructure.WaitForSeconds(coroutine, (PauseForSeconds)routine);
                                coroutines.RemoveAt(i);
                                keepInList = false;
                                handled = true;
                            }
                        }
                    }

                    if (keepInList) {
                        i++;
                    }
                }
            }

            // Runs after the loop, so routines whose pause elapsed are appended now but first
            // stepped on the next Update.
            waitForSecondsStructure.Update(coroutines); // detects the finished coroutines
        }
        
        /// <summary>
        /// A coroutine counts as running while it is in the list or parked on another coroutine or
        /// on a PauseForSeconds.
        /// </summary>
        public bool IsCoroutineStillRuning(uint pRoutineId)
        {
            for (int i = 0; i < coroutines.Count; i++) {
                if (coroutines[i].Id == pRoutineId) {
                    return true;
                }
            }

            return waitCoroutineStructure.IsCoroutineBlocked(pRoutineId) || waitForSecondsStructure.IsCoroutineBlocked(pRoutineId);
        }
    }
}
