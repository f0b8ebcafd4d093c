namespace JALVEDOR.ZenriTia.Data
{
    /// <summary>
    /// The player's progress on one achievement: the level reached, the amount counted towards it,
    /// whether that level is completed and whether its reward has been taken.
    /// </summary>
    public class AchievementProgressData
    {
        public int Level { get; set; }
        public uint progressAmount { get; set; }
        public bool isCompleted { get; set; }
        public bool isGained { get; set; }
    }
}
