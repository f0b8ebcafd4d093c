/*
 * Holds battle tuning values as one instance kept in DataCenter under BATTLE_SETTINGS. The
 * constructor is private, so Create is the only way to build it. Create builds one only when the
 * container is not yet initialized, and later calls leave the stored instance and any values set
 * on it untouched. The five invincibility flags keep their written values in private fields but
 * are read through a filter.
 */
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class BattleSettingsData
    {
        /// <summary>
        /// Key under which Create looks up the DataCenter container.
        /// </summary>
        public static string BATTLE_SETTINGS = "JALVEDOR.ZenriTia.SharedData.BattleSettingsData";

        private bool isAttackingSoldierInvicible;
        private bool isAttackingHeroInvincible;
        private bool isDefendingSoldierInvincible;
        private bool isDefendingHeroInvincible;
        private bool isDefendingBuildingInvincible;

        /// <summary>
        /// Every fresh instance starts with units retaliating, a wall cost cap of 15 tiles and a
        /// hero priority target range of 20.
        /// </summary>
        private BattleSettingsData()
        {
            DoUnitsRetaliate = true;
            WallCostCapInTiles = 15.0f;
            HeroPriorityTargetRange = 20.0f;
        }

        public bool DoUnitsRetaliate { get; set; }

        public float WallCostCapInTiles { get; set; }

        public float HeroPriorityTargetRange { get; set; }

        /// <summary>
        /// The invincibility setters store their value, but every getter passes through
        /// FilterAsFalseOnJalvedorFinal, which always returns false, so these flags read false
        /// regardless of what was set.
        /// </summary>
        public bool IsAttackingSoldierInvincible 
        { 
            get
            {
                return FilterAsFalseOnJalvedorFinal(isAttackingSoldierInvicible);
            }

            set
            {
                isAttackingSoldierInvicible = value;
            }
        }

        public bool IsAttackingHeroInvincible
        {
            get
            {
                return FilterAsFalseOnJalvedorFinal(isAttackingHeroInvincible);
            }

            set
            {
                isAttackingHeroInvincible = value;
            }
        }

        public bool IsDefendingSoldierInvincible
        {
            get
            {
                return FilterAsFalseOnJalvedorFinal(isDefendingSoldierInvincible);
            }

            set
            {
                isDefendingSoldierInvincible = value;
            }
        }

        public bool IsDefendingHeroInvincible
        {
            get
            {
                return FilterAsFalseOnJalvedorFinal(isDefendingHeroInvincible);
            }

            set
            {
                isDefendingHeroInvincible = value;
            }
        }

        private bool FilterAsFalseOnJalvedorFinal(bool value)
        {               
            return false;
        }

        public bool IsDefendingBuildingInvincible
        {
            get
            {
                return FilterAsFalseOnJalvedorFinal(isDefendingBuildingInvincible);
            }

            set
            {
                isDefendingBuildingInvincible = value;
            }
        }

        /// <summary>
        /// Until this runs, the BATTLE_SETTINGS container gets no instance from this class. The
        /// IsInitialized check means repeated calls keep the first instance and its changed values.
        /// </summary>
        public static void Create()
        {
            DataContainer<BattleSettingsData> dataContainer = DataCenter.Instance.GetData<BattleSettingsData>(BATTLE_SETTINGS);

            if (!dataContainer.IsInitialized)
            {
                BattleSettingsData battleSettingsData = new BattleSettingsData();
                dataContainer.Data = battleSettingsData;
            }
        }
    }
}
