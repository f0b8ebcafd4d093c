namespace JALVEDOR.Util
{
    /// <summary>
    /// The same clock as JALVEDOR.Time, under the name MissionBattleManager uses. Code inside
    /// JALVEDOR.Util that writes Time.deltaTime lands here too.
    /// </summary>
    public static class Time
    {
        public static int GetCurrentTimeStampSec()
        {
            return JALVEDOR.Time.GetCurrentTimeStampSec();
        }

        public static float deltaTime { get { return UnityEngine.Time.deltaTime; } }
    }
}
