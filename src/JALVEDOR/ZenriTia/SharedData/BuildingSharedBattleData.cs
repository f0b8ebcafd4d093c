using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// One attackable building in battle as the battle interface sees it; kept in
    /// BattleData.BuildingData under the building's index id.
    /// </summary>
    public class BuildingSharedBattleData
    {
        public BuildingSharedBattleData(float pHealth, float pMaxHealth, bool pIsPlayer, Transform pTransform)
        {
            Health = pHealth;
            MaxHealth = pMaxHealth;
            IsPlayer = pIsPlayer;
            Transform = pTransform;
        }

        public float Health { get; set; }
        public float MaxHealth { get; set; }
        public bool IsPlayer { get; set; }
        public Transform Transform { get; set; }
    }
}
