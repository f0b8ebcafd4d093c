/*
 * Runs the attacking side of the tutorial battle from fixed guide data. Initialize adds every
 * guide soldier and hero, precaching each with the MobileUnitManager, sorts the heroes and makes
 * an initial selection. It then subscribes to selection, death and revive notifications and marks
 * the manager initialized. A ground tap deploys the selected unit at the tapped grid point,
 * updates its count, plays the matching drop sound and moves the selection on. The army camp hooks
 * are empty, so tutorial deployments leave army camp data untouched.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Battle
{
    public class TutorialAttackingArmyManager : PlayerAttackingArmyManager
    {
        /// <summary>
        /// Heroes get server ids counted down from this value: hero id 5 maps to -2 - 5 = -7.
        /// </summary>
        const int FAKE_HERO_SERVERID_START = -2;

        public TutorialAttackingArmyManager(BattleController pController) : base (pController)
        {

        }


        public override void Initialize()
        {
            foreach (NewGuideDataItem data in GameData.Instance.NewGuideData.GetNewGuideSoldiers().GetItems())
            {
                // Soldiers are tagged with the tutorial source type, the same tag used when they
                // are deployed.
                AddSoldier(data.ID, data.Level, data.Num, GadgetGarrisonSourceType.GADGET_GARRISON_SOURCE_TYPE_TUTORIAL);
                battleController.MobileUnitManager.PreCacheAttackingSoldiers(data.ID, data.Level, data.Num);
            }

            foreach (NewGuideDataItem data in GameData.Instance.NewGuideData.GetNewGuideHeros().GetItems())
            {
                AddHero(FAKE_HERO_SERVERID_START - data.ID, data.ID, data.Level, data.Num, 1, false);
                battleController.MobileUnitManager.PreCacheAttackingHeros(data.ID, data.Level, data.Num);
            }

            heroData.Sort(uc);

            // Selection is made only after both lists are filled and the heroes sorted.
            UpdateSelection(GetNextSelectedUnit(null));

            NotificationCenter.Instance.AddListener<int>(MissionBattleNotifications.MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER, SelectUndeployedUnitNotificationHandler);
            NotificationCenter.Instance.AddListener<int>(MissionBattleNotifications.MISSION_BATTLE_SELECT_UNDEPLOYED_HERO, SelectUndeployedHeroNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>(ArmyCampNotifications.ARMY_CAMP_KILLED_SOLDIER, SoldierKilledHandler);
            NotificationCenter.Instance.AddListener<int>(BattleEvents.HERO_KILLED, HeroKilledHandler);
            NotificationCenter.Instance.AddListener<int>(BattleEvents.HERO_REVIVED, HeroRevivedHandler);

            IsInitialized = true;
        }

      

        public override void GroundGridTouchedEventHandler (Point2D pPoint)
		{
			// Taps with no unit selected are ignored.
			if (selectedUnit != null)
			{
                PlayerAttackingArmySharedData.UnitInfo newSelected = null;

                if (selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Soldier) 
                {

                    // Spawns the soldier first, then UpdateDeployedSoldier adjusts its count and
                    // returns the unit to select next.
                    battleController.MobileUnitManager.AddAttackerSoldier(pPoint, selectedUnit.Id, selectedUnit.Level, GadgetGarrisonSourceType.GADGET_GARRISON_SOURCE_TYPE_TUTORIAL, true);
                    newSelected = UpdateDeployedSoldier(selectedUnit, GadgetGarrisonSourceType.GADGET_GARRISON_SOURCE_TYPE_TUTORIAL);

                    SoundFXManager.Instance.PlaySoundFX(DropSoundSpecification.BattleDropUnit);

				}

                else if (selectedUnit.GetUnitType() == PlayerAttackingArmySharedData.UnitType.Hero)
                {
                    PlayerAttackingArmySharedData.HeroInfo hero = selectedUnit as PlayerAttackingArmySharedData.HeroInfo;

                    // Each deployed hero passes the same per-hero fake server id assigned in
                    // Initialize.
                    battleController.MobileUnitManager.AddAttackerHero(pPoint, hero.Id, FAKE_HERO_SERVERID_START - hero.Id, hero.Level, hero.SkillLevel, hero.TalentId, true, null);
                    newSelected = UpdateDeployedHero(selectedUnit);

                    SoundFXManager.Instance.PlaySoundFX(DropSoundSpecification.BattleDropBoss);
                }

                // newSelected stays null if the selected unit is neither a soldier nor a hero.
                UpdateSelection(newSelected);
			}
		}

        protected override void AddSoldierToArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pQuantity, int pArmyCampId) { }
        protected override void RemoveSoldierFromArmyCampData(PlayerAttackingArmySharedData.UnitInfo pInfo, int pArmyCampId) { }
    }

}
