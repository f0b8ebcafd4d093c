using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Achievement progress by achievement id, as the server last reported it, and the number of
    /// game sessions on this device. Shared as "JALVEDOR.SharedData.AchievementSharedData.Data".
    /// </summary>
    public class AchievementSharedData
    {
        private Dictionary<int, AchievementProgressData> achievements = new Dictionary<int, AchievementProgressData>();

        public int gameSessionCount { get; set; }

        /// <summary>
        /// Stores the task under pAchievementId, replacing what was there. The flags count as set
        /// when they are 1.
        /// </summary>
        public void SetAchievementInfo(int pAchievementId, AchievementTask pTask)
        {
            AchievementProgressData data = new AchievementProgressData();
            data.Level = pTask.LevelId;
            data.progressAmount = pTask.Num;
            data.isCompleted = pTask.CompleteFlag == 1;
            data.isGained = pTask.GainFlag == 1;
            achievements[pAchievementId] = data;
        }

        /// <summary>
        /// Returns null for an achievement the server has not reported.
        /// </summary>
        public AchievementProgressData GetAchievementInfo(int pAchievementId)
        {
            AchievementProgressData data;
            achievements.TryGetValue(pAchievementId, out data);
            return data;
        }

        /// <summary>
        /// Forgets all progress; the session count stays.
        /// </summary>
        public void ResetData()
        {
            achievements.Clear();
        }

        /// <summary>
        /// Forgets all progress and the session count.
        /// </summary>
        public void Clear()
        {
            achievements.Clear();
            gameSessionCount = 0;
        }
    }
}
