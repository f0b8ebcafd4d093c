/*
 * Turns game notifications into ShakeTrigger values passed to a callback given at construction.
 * The constructor subscribes handlers to notification names on the NotificationCenter singleton,
 * and Dispose removes the same pairs, so Dispose must be called once the listener is no longer
 * wanted. Some triggers have more than one source: building deselection and wall-row deselection
 * both send BuildingDeselected, and the battle-over effect and the fight club result window both
 * send BattleResultScreen. Most handlers ignore their payload. Only the meal and the revealed
 * hero's data decide which trigger is sent, if any.
 */
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using static JALVEDOR.NC.Manager.BuildingManagerNotification;
using static JALVEDOR.NC.Manager.HeroManagerNotification;
using System;

namespace JALVEDOR.Effects
{
	public class ShakeTriggerListener
	{
		private Action<ShakeTrigger> triggerCallback;
		public ShakeTriggerListener(Action<ShakeTrigger> pTriggerCallback)
		{
			// The callback is stored before any subscription, so a notification that arrives right
			// after subscribing already finds it set.
			triggerCallback = pTriggerCallback;

			NotificationCenter proxy = NotificationCenter.Instance;
			proxy.AddListener<BattleBuildingEntity>("JALVEDOR.NC.Context.BattleContext.BUILDING_DESTROYED", OnBuildingDestroyed);
			proxy.AddListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", OnBuildingDeselected);
			proxy.AddListener<JALVEDOR.NC.Manager.WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", OnWallRowDeselect);
			proxy.AddListener("BATTLE_OVER_FX_PLAYING", OnBattleResultScreen);
			proxy.AddListener("JALVEDOR.NC.Context.FightClubContext.BATTLE_RESULT_WINDOW_OPENED", OnFightClubBattleResultScreen);
			proxy.AddListener<HeroMeal>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", OnConsumeBoss);
			proxy.AddListener<int>("HERO_DEPLOYED", OnBossDeployedInBattle);
			proxy.AddListener<int>("HERO_KILLED", OnBossDeath);
			proxy.AddListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REVEALED", OnBossRevealed);
			proxy.AddListener<int>("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", OnAchievementClaimed);
			proxy.AddListener("JALVEDOR.NC.Manager.Reputation.REPUTATION_REWARD_CLAIMED", OnReputationRewardClaimed);
		}

		/// <summary>
		/// Removes exactly the name and handler pairs the constructor added, so a new subscription
		/// must be added in both places to keep them matched.
		/// </summary>
		public void Dispose()
		{
			NotificationCenter proxy = NotificationCenter.Instance;
			proxy.RemoveListener<BattleBuildingEntity>("JALVEDOR.NC.Context.BattleContext.BUILDING_DESTROYED", OnBuildingDestroyed);
			proxy.RemoveListener<BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_DESELECTED", OnBuildingDeselected);
			proxy.RemoveListener<JALVEDOR.NC.Manager.WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", OnWallRowDeselect);
			proxy.RemoveListener("BATTLE_OVER_FX_PLAYING", OnBattleResultScreen);
			proxy.RemoveListener("JALVEDOR.NC.Context.FightClubContext.BATTLE_RESULT_WINDOW_OPENED", OnFightClubBattleResultScreen);
			proxy.RemoveListener<HeroMeal>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", OnConsumeBoss);
			proxy.RemoveListener<int>("HERO_DEPLOYED", OnBossDeployedInBattle);
			proxy.RemoveListener<int>("HERO_KILLED", OnBossDeath);
			proxy.RemoveListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REVEALED", OnBossRevealed);
			proxy.RemoveListener<int>("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", OnAchievementClaimed);
			proxy.RemoveListener("JALVEDOR.NC.Manager.Reputation.REPUTATION_REWARD_CLAIMED", OnReputationRewardClaimed);
		}

		private void OnBuildingDestroyed(BattleBuildingEntity pBuilding)
		{
			triggerCallback(ShakeTrigger.BuildingDestroyed);
		}

		private void OnBuildingDeselected(BuildingInfo pBuilding)
		{
			triggerCallback(ShakeTrigger.BuildingDeselected);
		}

		void OnWallRowDeselect(JALVEDOR.NC.Manager.WallRowManagerNotification.WallRowInfo pInfo)
		{
			triggerCallback(ShakeTrigger.BuildingDeselected);
		}

		private void OnBattleResultScreen()
		{
			triggerCallback(ShakeTrigger.BattleResultScreen);
		}

		private void OnFightClubBattleResultScreen()
		{
			triggerCallback(ShakeTrigger.BattleResultScreen);
		}

		private void OnConsumeBoss(HeroMeal pMeal)
		{
			// The meal's shouldSkillLevelUp flag chooses between the two consumption triggers.
			if (pMeal.shouldSkillLevelUp)
			{
				triggerCallback(ShakeTrigger.BossConsumedSkillLevelUp);
			}
			else
			{
				triggerCallback(ShakeTrigger.BossConsumedNoSkillLevelUp);
			}
		}

		private void OnBossDeployedInBattle(int pBossIndexId)
		{
			triggerCallback(ShakeTrigger.BossDeployedInBattle);
		}

		private void OnBossDeath(int pBossIndexId)
		{
			triggerCallback(ShakeTrigger.BossDeath);
		}

		private void OnBossRevealed(int pBossTypeId)
		{
			// The id is treated as a hero type id and looked up in the GameData singleton.
			HeroData bossData = GameData.Instance.HeroData.GetHeroData(pBossTypeId);
			// Only Purple quality sends LegendaryBossClaimed, and any other quality sends nothing.
			if (bossData.Quality == HeroQuality.Purple)
			{
				triggerCallback(ShakeTrigger.LegendaryBossClaimed);
			}
		}

		private void OnAchievementClaimed(int pAchievementId)
		{
			triggerCallback(ShakeTrigger.AchievementClaimed);
		}

		private void OnReputationRewardClaimed()
		{
			triggerCallback(ShakeTrigger.ReputationRewardClaimed);
		}
	}
}
