/*
 * Defines the coroutine handle, whose id comes from one static counter shared by all processors so
 * ids stay unique across them, and a pause timed against an ITime source.
 */
using System.Collections;

namespace JALVEDOR
{
    public class JalvedorCoroutine
    {
        static uint incrementalId = 0;
        public uint Id { get; private set; }
        public uint ProcessorId { get; private set; }
        public IEnumerator Routine { get; private set; }

        public JalvedorCoroutine(IEnumerator pRoutine, uint pProcessorId)
        {
            this.Id = incrementalId++;
            this.ProcessorId = pProcessorId;
            this.Routine = pRoutine;
        }

        public override bool Equals(object obj)
        {
            JalvedorCoroutine co = obj as JalvedorCoroutine;
            return null != co && this.Id == co.Id;
        }

        public override int GetHashCode()
        {
            return (int)this.Id;
        }
    }

    public class PauseForSeconds
    {
        float startTimestamp, duration;
        ITime time;

        public PauseForSeconds(float pDuration, ITime pTime)
        {
            duration = pDuration;
            // The clock starts when the pause is created, not when it is yielded or parked.
            startTimestamp = pTime.Time;
            time = pTime;
        }

        public bool HasFinished()
        {
            float delta = time.Time - startTimestamp;
            // E.g. created at 10.0 for 2.0: at 11.5 delta is 1.5, not finished; at 12.0 it is. A
            // zero or negative duration finishes at the first check.
            return delta >= duration;
        }
    }
}
