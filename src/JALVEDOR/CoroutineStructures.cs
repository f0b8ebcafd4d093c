/*
 * Holds coroutines parked by the processor, with one list for those waiting out a PauseForSeconds
 * and one for those waiting on another coroutine's id. Each Update scans its list and moves every
 * released routine into the caller's collection in insertion order, removing it here.
 * IsCoroutineBlocked lets the processor count parked routines as still running.
 */
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR
{
    public class WaitingForSecondsStructure
    {
        /// <summary>
        /// Pairs a pause with the routine it blocks; the pause itself keeps the start time.
        /// </summary>
        struct CoroutinePair
        {
            public PauseForSeconds pauseForSeconds;
            public JalvedorCoroutine waitingRoutine;
        }

        List<CoroutinePair> waitingCoroutines;

        public WaitingForSecondsStructure()
        {
            waitingCoroutines = new List<CoroutinePair>();
        }

        public void WaitForSeconds(JalvedorCoroutine pWaitingRoutine, PauseForSeconds pWaitForSeconds)
        {
            CoroutinePair pair;
            pair.pauseForSeconds = pWaitForSeconds;
            pair.waitingRoutine = pWaitingRoutine;
            waitingCoroutines.Add(pair);
        }

        public void Update(ICollection<JalvedorCoroutine> pOutput)
        {
            int i = 0;
            // The index moves only when nothing is removed, since RemoveAt shifts the next pair
            // into slot i.
            while (i < waitingCoroutines.Count) {
                CoroutinePair pair = waitingCoroutines[i];
                if (pair.pauseForSeconds.HasFinished()) {
                    pOutput.Add(pair.waitingRoutine);
                    waitingCoroutines.RemoveAt(i);
                } else {
                    i++;
                }
            }
        }

        public bool IsCoroutineBlocked(uint pId)
        {
            // Checks the waiting routine, not the pause, so only parked callers count as blocked.
            return waitingCoroutines.Exists(pair => pair.waitingRoutine.Id == pId);
        }

        public void Clear()
        {
            waitingCoroutines.Clear();
        }
    }
    public class WaitingForCoroutineStructure
    {
        struct CoroutinePair
        {
            public uint blockingRoutine;
            public JalvedorCoroutine waitingRoutine;
        }

        List<CoroutinePair> waitingCoroutines;

        public WaitingForCoroutineStructure()
        {
            waitingCoroutines = new List<CoroutinePair>();
        }

        public void WaitForCoroutine(JalvedorCoroutine pWaitingRoutine, uint pBlockingRoutineId)
        {
            CoroutinePair pair;
            pair.blockingRoutine = pBlockingRoutineId;
            pair.waitingRoutine = pWaitingRoutine;
            waitingCoroutines.Add(pair);
        }

        /// <summary>
        /// Releases every routine waiting on the finished id, so several waiters on one coroutine
        /// all resume together, in the order they were parked.
        /// </summary>
        public void Update(uint pFinishedRoutineId, ICollection<JalvedorCoroutine> pOutput)
        {
            int i = 0;
            while (i < waitingCoroutines.Count) {
                CoroutinePair pair = waitingCoroutines[i];
                if (pair.blockingRoutine == pFinishedRoutineId) {
                    pOutput.Add(pair.waitingRoutine);
                    waitingCoroutines.RemoveAt(i);
                } else {
                    i++;
                }
            }
        }

        public bool IsCoroutineBlocked(uint pId)
        {
            int i = 0;
            while (i < waitingCoroutines.Count) {
                // Matches the waiting side only; an id that others merely wait on is not reported
                // here.
                if (waitingCoroutines[i].waitingRoutine.Id == pId) {
                    return true;
                }
                i++;
            }
            return false;
        }

        public void Clear()
        {
            waitingCoroutines.Clear();
        }
    }
}
