/*
 * A popup that compares a hero's current star tier with the next one, lists the cost, and sends
 * the upgrade request. Open subscribes lazily to three shared containers (heroes, player,
 * missions), once per instance, and renders straight away. Each change handler redraws with the
 * changed value and the other two last seen, so SetUI caches all three. Confirming sends the
 * request, closes the popup and passes a quality to the caller's callback. The nested Hero types
 * group the current/next labels and the cost labels.
 */
using UnityEngine;

using System;

using JALVEDOR.DC;

using JALVEDOR.ZenriTia.UI.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

using JALVEDOR.UI;

using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.UI
{
	public class HeroUpgradeDisplay : MonoBehaviour
	{	
		[SerializeField]
		private GameObject DisplayRoot;
		
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 StarLabelSet;
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 LevelLabelSet;
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 DamageLabelSet;
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 HealthLabelSet;
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 AttackRateLabelSet;
		
		[SerializeField]
		private HeroUpgradeAttributeDisplay2 MoveSpeedLabelSet;
		
		[SerializeField]
		private HeroUpgradeCostDisplay CostLabelSet;
		
		[SerializeField]
		private UISprite ButtonSprite;

		
		private DataContainer<PlayerHeroData> playerHeroDataContainer;
		private DataContainer<PlayerData> playerDataContainer;
		private DataContainer<MissionSharedData> missionDataContainer;
		
		private PlayerHeroData playerHeroData;
		private PlayerData playerData;
		private MissionSharedData missionData;
		
		/// <summary>
		/// Set by Open and by every SetUI; the change handlers and the upgrade click use it to find
		/// the hero again.
		/// </summary>
		private int heroIndex;
		private int heroQuality;
		
		/// <summary>
		/// Result of the last SetUI. OnButtonUpgradeGetClick checks it, because a grayed button
		/// still receives clicks.
		/// </summary>
		private bool canUpgrade;
		
		private System.Action<int> UpgradeConfirmCallback;
		
		/// <summary>
		/// Containers are fetched and subscribed only on the first Open. Reopening just replaces
		/// the hero index and callback, and the subscriptions stay until OnDestroy.
		/// </summary>
		public void Open(int pHeroIndexID, Action<int> pUpgradeComfirmCallback)
		{
			heroIndex = pHeroIndexID;
			
			UpgradeConfirmCallback = pUpgradeComfirmCallback;
			
			if(playerHeroDataContainer == null)
			{
				playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData> ("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
				playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;
			}
			
			if(playerDataContainer == null)
			{
				playerDataContainer = DataCenter.Instance.GetData<PlayerData> ("JALVEDOR.SharedData.PlayerData");
				playerDataContainer.OnDataChanged += OnPlayerMapDataChangleHandler;
			}
			
			if(missionDataContainer == null)
			{
				missionDataContainer = DataCenter.Instance.GetData<MissionSharedData> ("JALVEDOR.SharedData.MissionSharedData.Data");
				missionDataContainer.OnDataChanged += OnMissionDataChangeHandler;
			}
			
			SetUI(playerHeroDataContainer.Data, playerDataContainer.Data, missionDataContainer.Data, heroIndex);
			
			UIUtil.SetActive(DisplayRoot, true);
		}
		
		private void Close()
		{
			UIUtil.SetActive(DisplayRoot, false);
		}
		
		/// <summary>
		/// These handlers rely on the values SetUI cached, so they assume Open has already rendered
		/// once.
		/// </summary>
		private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
		{
			SetUI(pPlayerHeroData, playerData, missionData, heroIndex);
		}

		
		private void OnPlayerMapDataChangleHandler(PlayerData pPlayerData)
		{
			SetUI(playerHeroData, pPlayerData, missionData, heroIndex);
		}
		
		private void OnMissionDataChangeHandler(MissionSharedData pMissionData)
		{
			SetUI(playerHeroData, playerData, pMissionData, heroIndex);
		}
		
		private void SetUI(PlayerHeroData pPlayerHeroData, PlayerData pPlayerData, MissionSharedData pMissionData, int pHeroIndex)
		{
			playerHeroData = pPlayerHeroData;
			playerData = pPlayerData;
			missionData = pMissionData;
			heroIndex = pHeroIndex;
			
			HeroEntity heroEntity = playerHeroData.GetHeroInfoByID(heroIndex);
			
			// The next tier is looked up from the current tier's NextId before the current data is
			// replaced by its level-adjusted copy. Both tiers are then adjusted to the same
			// current level, so the columns compare the same level.
			HeroData nextHeroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
			
			HeroData upcomingHeroData = GameData.Instance.HeroData.GetHeroData(nextHeroData.NextId);
			
			nextHeroData = HeroData.AtLevel(nextHeroData, heroEntity.Lvl);
			
			StarLabelSet.UpgradingLabel.text = nextHeroData.Star.ToString();
			LevelLabelSet.UpgradingLabel.text = TextHelper.GetDividedText(heroEntity.Lvl, nextHeroData.MaxLvl);
			DamageLabelSet.UpgradingLabel.text = nextHeroData.Attack.ToString("N0");
			HealthLabelSet.UpgradingLabel.text = nextHeroData.HP.ToString("N0");
			AttackRateLabelSet.UpgradingLabel.text = nextHeroData.AttackSpeed.ToString("N0");
			MoveSpeedLabelSet.UpgradingLabel.text = nextHeroData.MoveSpeed.ToString("N0");
			
			// When there is no data for the next tier, every next-tier column shows "-".
			if(upcomingHeroData != null)
			{
				// calculate as above for the upgraded hero
				upcomingHeroData = HeroData.AtLevel(upcomingHeroData, heroEntity.Lvl);

				StarLabelSet.UpgradingNextLabel.text = upcomingHeroData.Star.ToString();
				LevelLabelSet.UpgradingNextLabel.text = TextHelper.GetDividedText(heroEntity.Lvl, upcomingHeroData.MaxLvl);
				DamageLabelSet.UpgradingNextLabel.text = upcomingHeroData.Attack.ToString("N0");
				HealthLabelSet.UpgradingNextLabel.text = upcomingHeroData.HP.ToString("N0");
				AttackRateLabelSet.UpgradingNextLabel.text = upcomingHeroData.AttackSpeed.ToString("N0");
				MoveSpeedLabelSet.UpgradingNextLabel.text = upcomingHeroData.MoveSpeed.ToString("N0");
			}
			else
			{
				StarLabelSet.UpgradingNextLabel.text = "-";
				LevelLabelSet.UpgradingNextLabel.text = "-";
				DamageLabelSet.UpgradingNextLabel.text = "-";
				HealthLabelSet.UpgradingNextLabel.text = "-";
				AttackRateLabelSet.UpgradingNextLabel.text = "-";
				MoveSpeedLabelSet.UpgradingNextLabel.text = "-";
			}
			
			canUpgrade = true;
			// The level must equal NeedLvl exactly. For example, with NeedLvl 30, Lvl 30 passes
			// and Lvl 31 fails.
			bool meetsLevel = heroEntity.Lvl == (int)nextHeroData.NeedLvl;
			// Each cost is compared with what the player holds. For example, NeedGold 5000 against
			// Gold 4000 turns the gold cost red and blocks the upgrade.
			bool meetsGold = (int)nextHeroData.NeedGold <= pPlayerData.Gold;
			bool meetsHonor = (int)nextHeroData.NeedHonor <= pPlayerData.Honor;
			bool meetsFlames = (int)nextHeroData.DungeonStar <= this.getFlameCount(pMissionData);

			CostLabelSet.Set((int)nextHeroData.NeedGold, (int)nextHeroData.NeedHonor, (int)nextHeroData.DungeonStar);
			CostLabelSet.SetColor(meetsGold ? Color.white : Color.red,
					meetsHonor ? Color.white : Color.red, meetsFlames ? Color.white : Color.red);

			canUpgrade = meetsLevel &&meetsGold && meetsHonor && meetsFlames;

			ButtonSprite.IsGrayscaled = !canUpgrade;
		}


		/// <summary>
		/// Adds the star counts of passed missions, skipping keys of 0 or less. For example, passed
		/// keys {0, 3, 7} with 3 and 2 stars give 5.
		/// </summary>
		private int getFlameCount(MissionSharedData pMissionData)
		{
			int countStars = 0;
			
			foreach(int key in pMissionData.GetPassedMissions())
			{
				if(key > 0)
				{
					countStars += pMissionData.GetStarCount(key);
				}
			}
			
			return countStars;
		}
		
		/// <summary>
		/// The quality passed to the callback comes from the current tier's unadjusted data, read
		/// before any change the request causes. HeroInfoSection uses it to choose which upgrade
		/// effect to show.
		/// </summary>
		public void OnButtonUpgradeGetClick()
		{
			if (canUpgrade)
			{
				HeroEntity heroEntity = playerHeroData.GetHeroInfoByID(heroIndex);

				HeroData nextHeroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);

				NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_UPGRADESTAR_HERO", heroIndex);
				
				this.Close();
				
				if(this.UpgradeConfirmCallback != null)
				{
					this.UpgradeConfirmCallback((int)nextHeroData.Quality);
				}
			}
		}
		
		public void OnExitButtonClick()
		{
			Close();
		}
		
		/// <summary>
		/// Each container is null-checked because Open may never have run.
		/// </summary>
		private void OnDestroy()
		{
			if(playerHeroDataContainer != null)
			{
				playerHeroDataContainer.OnDataChanged -= OnHeroMapDataChangleHandler;
			}
			if(playerDataContainer != null)
			{
				playerDataContainer.OnDataChanged -= OnPlayerMapDataChangleHandler;
			}
			if(missionDataContainer != null)
			{
				missionDataContainer.OnDataChanged -= OnMissionDataChangeHandler;
			}
		}
	}
	
	namespace Hero
	{
		[Serializable]
		public class HeroUpgradeAttributeDisplay2
		{
			[SerializeField]
			public UILabel UpgradingLabel;
			
			[SerializeField]
			public UILabel UpgradingNextLabel;
		}
		
		[Serializable]
		public class HeroUpgradeCostDisplay
		{
			[SerializeField]
			public UILabel MoneyCostLabel;
			
			[SerializeField]
			public UILabel CredCostLabel;
			
			[SerializeField]
			public UILabel FlameCostLabel;
			
			public void Set(int money, int cred, int flames)
			{
				// "N0" formats with the current culture's group separators and no decimals, such
				// as 12500 as "12,500" in an English culture.
				MoneyCostLabel.text = money.ToString("N0");
				CredCostLabel.text = cred.ToString("N0");
				FlameCostLabel.text = flames.ToString("N0");
			}
			
			public void SetColor(Color moneyColor, Color credColor, Color flamesColor)
			{
				MoneyCostLabel.color = moneyColor;
				CredCostLabel.color = credColor;
				FlameCostLabel.color = flamesColor;
			}
		}
	}

}
