using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// One hero on the battlefield as the battle interface sees it (health and energy bars, deploy
    /// buttons); kept in BattleData.HeroData under the unit's unique id.
    /// </summary>
    public class HeroSharedBattleData
    {
        public HeroSharedBattleData(float pHealth, float pMaxHealth, int pEnergy, int pMaxEnergy, Transform pTransform, bool pAttackUnit,
            int pLevel, int pTalentId, int pTypeId, int pServerIndexId, bool pIsPlayer)
        {
            Health = pHealth;
            MaxHealth = pMaxHealth;
            Energy = pEnergy;
            MaxEnergy = pMaxEnergy;
            Transform = pTransform;
            AttackUnit = pAttackUnit;
            Level = pLevel;
            TalentId = pTalentId;
            TypeId = pTypeId;
            ServerIndexId = pServerIndexId;
            IsPlayer = pIsPlayer;
        }

        public float Health { get; set; }
        public float MaxHealth { get; set; }
        public int Energy { get; set; }
        public int MaxEnergy { get; set; }
        public Transform Transform { get; set; }

        /// <summary>
        /// True for an attacking hero, false for a defender.
        /// </summary>
        public bool AttackUnit { get; set; }
        public int Level { get; set; }
        public int TalentId { get; set; }

        /// <summary>
        /// The hero's data id (HeroData.Id).
        /// </summary>
        public int TypeId { get; set; }
        public int ServerIndexId { get; set; }
        public bool IsPlayer { get; set; }
    }
}
