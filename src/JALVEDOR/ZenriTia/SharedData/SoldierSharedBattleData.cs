using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// One soldier on the battlefield as the battle interface sees it; kept in
    /// BattleData.SoldierData under the unit's unique id.
    /// </summary>
    public class SoldierSharedBattleData
    {
        public SoldierSharedBattleData(int pSoldierID, float pHealth, float pMaxHealth, Transform pTransform, bool pAttackUnit, bool pIsPlayer)
        {
            SoldierID = pSoldierID;
            Health = pHealth;
            MaxHealth = pMaxHealth;
            Transform = pTransform;
            AttackUnit = pAttackUnit;
            IsPlayer = pIsPlayer;
        }

        public int SoldierID { get; set; }
        public float Health { get; set; }
        public float MaxHealth { get; set; }
        public Transform Transform { get; set; }

        /// <summary>
        /// True for an attacking soldier, false for a defender.
        /// </summary>
        public bool AttackUnit { get; set; }
        public bool IsPlayer { get; set; }
    }
}
