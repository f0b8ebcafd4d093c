using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// State of the running battle shared through DataCenter under "JALVEDOR.SharedData.BattleData":
    /// the controller and its managers write it, the battle interface reads it.
    /// </summary>
    public class BattleData
    {
        public BattleData()
        {
            BuildingData = new Dictionary<int, BuildingSharedBattleData>();
            HeroData = new Dictionary<int, HeroSharedBattleData>();
            SoldierData = new Dictionary<int, SoldierSharedBattleData>();
        }

        /// <summary>
        /// Gold and crystal still lootable in the defending base.
        /// </summary>
        public int AvailableGold { get; set; }
        public int AvailableCrystal { get; set; }

        public int GoldLooted { get; set; }
        public int CrystalLooted { get; set; }

        /// <summary>
        /// Share of the base destroyed so far, 0 to 100.
        /// </summary>
        public float DestructionPercent { get; set; }

        /// <summary>
        /// Bit set of the win conditions met so far (the stars).
        /// </summary>
        public int WinFlags { get; set; }

        public int HonorForWinning { get; set; }
        public int HonorForLosing { get; set; }

        public Camera BattleCamera { get; set; }

        /// <summary>
        /// Keyed by building index id.
        /// </summary>
        public Dictionary<int, BuildingSharedBattleData> BuildingData { get; private set; }

        /// <summary>
        /// Keyed by unique unit id.
        /// </summary>
        public Dictionary<int, HeroSharedBattleData> HeroData { get; private set; }

        /// <summary>
        /// Keyed by unique unit id.
        /// </summary>
        public Dictionary<int, SoldierSharedBattleData> SoldierData { get; private set; }

        public void Reset()
        {
            AvailableGold = 0;
            AvailableCrystal = 0;
            GoldLooted = 0;
            CrystalLooted = 0;
            DestructionPercent = 0;
            WinFlags = 0;
            HonorForWinning = 0;
            HonorForLosing = 0;
            BattleCamera = null;
            BuildingData.Clear();
            HeroData.Clear();
            SoldierData.Clear();
        }
    }
}
