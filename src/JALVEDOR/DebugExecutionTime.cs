/*
 * Measures the milliseconds between successive calls on one instance and reports whether that gap
 * exceeds DifferenceCheck. CheckTime and LogTime both overwrite the same stored tick, so any call
 * on the shared Default instance resets the baseline for all its callers.
 */
#region

using System;

#endregion


namespace JALVEDOR
{
    public class DebugExecutionTime
    {
        public static readonly DebugExecutionTime Default = new DebugExecutionTime(2);

        private int lastTimeInMillisecs = 0;
        private int lastRecordedTimeDifference = 0;
        public int LastRecordedDifference { get { return lastRecordedTimeDifference; } }
        public int DifferenceCheck { get; private set; }
        public DebugExecutionTime(int pMillisecDiff = 2)
        {
            DifferenceCheck = pMillisecDiff;
            lastRecordedTimeDifference = 0;
        }

        public bool CheckTime()
        {
            int timeInMillisecs = Environment.TickCount;
            // On the first call the baseline is 0, so the difference is the raw tick count.
            // unchecked lets the subtraction wrap, so going from int.MaxValue-1 to int.MinValue+2
            // still gives 4.
            lastRecordedTimeDifference = unchecked(timeInMillisecs - lastTimeInMillisecs);
            lastTimeInMillisecs = timeInMillisecs;

            return lastRecordedTimeDifference > DifferenceCheck;
        }

        public bool LogTime(string pMessage)
        {
            bool shouldLog = false;
            int timeInMillisecs = Environment.TickCount;
            lastRecordedTimeDifference = unchecked(timeInMillisecs - lastTimeInMillisecs);
            if (lastRecordedTimeDifference > DifferenceCheck)
            {
                shouldLog = true;
            }

            lastTimeInMillisecs = timeInMillisecs;
            return shouldLog;
        }
    }
}
