/*
 * Mission battle variant that supplies a TutorialAttackingArmyManager through the factory hook and
 * drops the hero-placement server message; its two kill handlers simply pass through to the base
 * versions.
 */
namespace JALVEDOR.ZenriTia.Mission
{
    using UnityEngine;

    using JALVEDOR.ZenriTia.BattleUI;
    using JALVEDOR.ZenriTia.Battle;

    public class TutorialBattleManager : MissionBattleManager
    {
        
        public TutorialBattleManager(GameObject pParent)
           : base(pParent)
        {
        }

        /// <summary>
        /// Called from the base constructor, before this class's empty constructor body runs.
        /// </summary>
        protected override PlayerAttackingArmyManager GetAttackingArmyManager(BattleController pBattleController)
        {
            return new TutorialAttackingArmyManager(pBattleController);
        }

        /// <summary>
        /// Empty override, so spawning a hero sends no MSG_REQUEST_BATTLELAYHERO.
        /// </summary>
        protected override void LayHeroEventHandler(int pServerIndexId,
                                                            int pHeroId,
                                                            int pHeroLevel,
                                                            int pSkillLevel,
                                                            int pBaseId)
        {
            // No parent class call for hero deployment
        }

        protected override void AttackingHeroKilledEventHandler(int pServerIndexId,
                                                                     int pHeroId,
                                                                     int pHeroLevel,
                                                                     int pSkillLevel,
                                                                     int pBaseId)
        {

            // Behaves like the base handler: a HERO_KILLED notification followed by an attacker
            // loss report.
            base.AttackingHeroKilledEventHandler(pServerIndexId, pHeroId, pHeroLevel, pSkillLevel, pBaseId);
        }

        protected override void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            base.AttackingSoldierKilledEventHandler(pSoldierId, pSoldierLevel, pArmyCampBaseId);
        }
    }
}
