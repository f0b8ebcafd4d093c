/*
 * Shows the player's money, booze, cred, gold, might, PvP cost, builders and shield time on labels
 * and gauges; most widgets are null-checked, so a prefab can leave them out. Awake fetches three
 * player data containers and fills the widgets once from the resource container. Outside battle,
 * it then follows changes from all three containers. A battle HUD follows the battle data instead
 * and adds looted money and booze, capped at storage, to the amounts shown. Update re-evaluates
 * the shield countdown each frame from the last stored protection timestamp, and language changes
 * rewrite the max-storage labels.
 */
#region Using Statements

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;

#endregion

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Player's resources display (money/booze/cred/gold)
	/// </summary>
	public class HudResourcesDisplay : MonoBehaviour
	{
		public UILabel NameLabel;
		public UILabel MoneyLabel;
		public UILabel MoneyMaxLabel;
		public UILabel BoozeLabel;
		public UILabel BoozeMaxLabel;
		public UILabel GoldLabel;
		public UILabel ShieldLabel;
		public UILabel BuildersLabel;
		public UILabel MightLabel;
		public UILabel CredLabel;
		public UILabel PvpBattleCostLabel;

		public GameObject AddBuildersSprite;
		public UIProgressBar MoneyGauge;
		public UIProgressBar BoozeGauge;
		public GameObject BoozeIcon;
		public GameObject MoneyIcon;
		public GameObject GoldIcon;
		
		[SerializeField]
		private GameObject ShieldGlowUIFX;
		
		/// <summary>
		/// Decides in Awake which containers are followed: battle data for a battle HUD, the three
		/// player containers otherwise.
		/// </summary>
		[SerializeField]
		private bool isBattleHud;
		
		private DataContainer<BattleData> battleDataContainer;
		
		/// <summary>
		///	Actual player data changed
		/// </summary>
		private DataContainer<PlayerData> playerResourceDataContainer;
		
		/// <summary>
		///	Worker data
		/// </summary>
		private DataContainer<PlayerData> playerWorkerDataContainer;
		
		/// <summary>
		///	Protection data
		/// </summary>
		private DataContainer<PlayerData> playerProtectionDataContainer;
		
		/// <summary>
		///	Simple reference to recent player data
		/// </summary>
		private PlayerData playerData;
		
		private BattleData battleData;
		
		/// <summary>
		/// The latest protection end time still in the future, in seconds, or 0 once it has
		/// expired; UpdateProtectionTime reads it each frame.
		/// </summary>
		private int protectTimeStamp;
		
		#region Event Handlers

		private void Awake()
		{
			playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerWorkerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_WORKERS_ID");
			playerProtectionDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION");

			if (isBattleHud)
			{
				battleDataContainer = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
				// Data is read only from an initialized, undisposed container; otherwise
				// battleData stays null until the first change event.
				if (battleDataContainer.IsInitialized && !battleDataContainer.IsDisposed)
				{
					battleData = battleDataContainer.Data;
				}

				// Subscribes even when the container is not initialized yet, so the first battle
				// data still reaches the HUD.
				battleDataContainer.OnDataChanged += BattleDataChangedHandler;

				// A battle HUD takes a one-time player snapshot because it does not follow player
				// data changes; loot is later added on top of it.
				playerData = playerResourceDataContainer.Data;
			}
			else
			{
				// All three containers share one handler, which redraws everything from whichever
				// PlayerData fired.
				playerResourceDataContainer.OnDataChanged += PlayerDataChangedHandler;
				playerWorkerDataContainer.OnDataChanged += PlayerDataChangedHandler;
				playerProtectionDataContainer.OnDataChanged += PlayerDataChangedHandler;
			}
			
			SettingServices.Instance.OnLanguageChange += OnLanguageChangeHandler;

			// The first fill uses raw values without battle loot; loot appears only after the
			// first battle data change.
			SetBasicResources(playerResourceDataContainer.Data.Gold, playerResourceDataContainer.Data.Mana, playerResourceDataContainer.Data.Honor, playerResourceDataContainer.Data.Gems);
			SetMaxStorage(playerResourceDataContainer.Data.MaxGold, playerResourceDataContainer.Data.MaxMana);
			SetResourceGauges(playerResourceDataContainer.Data.Gold, playerResourceDataContainer.Data.Mana, playerResourceDataContainer.Data.MaxGold, playerResourceDataContainer.Data.MaxMana);
			SetMight(playerResourceDataContainer.Data.Might);
			SetPvpBattleCost(playerResourceDataContainer.Data.PvpBattleCost);
			SetProtectionTime(playerResourceDataContainer.Data.ProtectTimeStamp);
			// Free builders are the maximum minus those in use: 5 max with 2 used shows 3 of 5.
			SetBuilders(playerResourceDataContainer.Data.WorkersMax - playerResourceDataContainer.Data.WorkersUsed, playerResourceDataContainer.Data.WorkersMax);
			
			if (NameLabel != null)
			{
				NameLabel.text = PlayerManager.Instance.PlayerName;
			}
		}

		private void PlayerDataChangedHandler(PlayerData pPlayerData)
		{
			this.playerData = pPlayerData;
			UpdateGeneralHud();
		}

		private void BattleDataChangedHandler(BattleData pBattleData)
		{
			this.battleData = pBattleData;
			UpdateGeneralHud();
		}
		
		private void OnLanguageChangeHandler()
		{
			// Outside battle, playerData stays null until the first change event, so a language
			// switch before then leaves the label alone.
			if(playerData != null) {
				SetMaxStorage(playerData.MaxGold, playerData.MaxMana);
			}
		}
		
		private void Update() {
			// Calling this each frame keeps the shield countdown ticking and shows the expiry text
			// once the time has passed.
			UpdateProtectionTime();
		}
		#endregion
		
		private void UpdateGeneralHud()
		{
			if (playerData != null)
			{
				//set the player name
				if (NameLabel != null)
				{
					NameLabel.text = PlayerManager.Instance.PlayerName;
				}
				
				// The parameterless overloads recompute amounts including loot; the overloads with
				// parameters only draw the numbers they are given.
				SetBasicResources();

				SetMaxStorage(playerData.MaxGold, playerData.MaxMana);
				SetResourceGauges();
				SetMight(playerData.Might);
				SetPvpBattleCost(playerData.PvpBattleCost);
				SetProtectionTime(playerData.ProtectTimeStamp);
				SetBuilders(playerData.WorkersMax - playerData.WorkersUsed, playerData.WorkersMax);
			}
		}

		private void SetBasicResources()
		{
			if (playerData != null)
			{
				int money = playerData.Gold;
				int booze = playerData.Mana;
				int cred = playerData.Honor;
				int gold = playerData.Gems;
				
				// Take into account the loot in the battle
				if (battleData != null)
				{
					// Example: 900 money plus 300 looted, with a 1000 max, shows 1000. The cap
					// applies only when battle data exists.
					money += battleData.GoldLooted;
					booze += battleData.CrystalLooted;
				
					booze = Mathf.Min(booze, playerData.MaxMana);
					money = Mathf.Min(money, playerData.MaxGold);
				}

				SetBasicResources(money, booze, cred, gold);
			}
		}
		private void SetBasicResources(int pMoney, int pBooze, int pCred, int pGold) 
		{
			if (MoneyLabel != null)
			{
				MoneyLabel.text = pMoney.ToString("N0");
			}
			
			if (BoozeLabel != null)
			{
				BoozeLabel.text = pBooze.ToString("N0");
			}
			
			if (CredLabel != null)
			{
				CredLabel.text = pCred.ToString("N0");
			}
			
			if (GoldLabel != null)
			{
				GoldLabel.text = pGold.ToString("N0");
			}
		}
		
		private void SetMaxStorage(int pMoneyMax, int pBoozeMax)
		{
			if (MoneyMaxLabel != null)
			{
				MoneyMaxLabel.text = TextHelper.GetText(1838) + " " + pMoneyMax.ToString("N0");
			}
			
			if (BoozeMaxLabel != null)
			{
				BoozeMaxLabel.text = TextHelper.GetText(1838) + " " + pBoozeMax.ToString("N0");
			}
		}
		
		private void SetResourceGauges()
		{
			if (playerData != null)
			{
				int money = playerData.Gold;
				int booze = playerData.Mana;

				// Take into account the loot in the battle
				if (battleData != null)
				{
					money += battleData.GoldLooted;
					booze += battleData.CrystalLooted;

					booze = Mathf.Min(booze, playerData.MaxMana);
					money = Mathf.Min(money, playerData.MaxGold);
				}

				SetResourceGauges(money, booze, playerData.MaxGold, playerData.MaxMana);
			}
		}
		
		private void SetResourceGauges(int pMoney, int pBooze, int pMoneyMax, int pBoozeMax)
		{
			// A gauge is skipped when its max is zero, which avoids dividing by zero; the gauge
			// then keeps its old value.
			if (MoneyGauge != null && pMoneyMax > 0)
			{
				MoneyGauge.value = (float)pMoney / (float)pMoneyMax;
			}
			
			if (BoozeGauge != null && pBoozeMax > 0)
			{
				BoozeGauge.value = (float)pBooze / (float)pBoozeMax;
			}
		}
		
		private void SetMight(uint pMight)
		{
			if (MightLabel != null)
			{
				MightLabel.text = pMight.ToString("N0");
			}
		}

		private void SetPvpBattleCost(int pCost)
		{
			if (PvpBattleCostLabel != null)
			{
				PvpBattleCostLabel.text = pCost.ToString("N0");
			}
		}
		
		private void UpdateProtectionTime() {
			SetProtectionTime(protectTimeStamp);
		}
		
		private void SetProtectionTime(int pTimeStamp)
		{
			if (ShieldLabel != null)
			{
				// A countdown shows only for a time still in the future; otherwise text 24 is
				// shown and protectTimeStamp is cleared.
				bool isShowing = (pTimeStamp > Time.GetCurrentTimeStampSec());
				if (isShowing)
				{
					// Remembered so the per-frame update can keep counting down.
					protectTimeStamp = pTimeStamp; 
					ShieldLabel.text = UIUtil.GetTimeString( pTimeStamp - Time.GetCurrentTimeStampSec());
				}
				else
				{
					ShieldLabel.text = TextHelper.GetText(24);
					protectTimeStamp = 0;
				}
				
				// ShieldGlowUIFX must be assigned whenever ShieldLabel is, because it is read here
				// without a check. The glow is toggled only when its state differs.
				if (ShieldGlowUIFX.gameObject.activeSelf != isShowing)
				{
					NGUITools.SetActive(ShieldGlowUIFX.gameObject, isShowing);
				}
			}
		}
		
		private void SetBuilders(int pFree, int pMax)
		{
			if (BuildersLabel != null)
			{
				BuildersLabel.text = TextHelper.GetDividedText((object)pFree, (object)pMax);
			}
			
			if (AddBuildersSprite != null)
			{
				// The add-builders sprite shows only while the builder maximum is below 5.
				NGUITools.SetActive(AddBuildersSprite, pMax < 5);
			}
		}
		
		private void OnDestroy()
		{
			// The player handlers are removed here even for a battle HUD, which never added them.
			playerResourceDataContainer.OnDataChanged -= PlayerDataChangedHandler;
			playerWorkerDataContainer.OnDataChanged -= PlayerDataChangedHandler;
			playerProtectionDataContainer.OnDataChanged -= PlayerDataChangedHandler;
			
			if (isBattleHud)
			{
				// battleDataContainer is only set when isBattleHud is true, so the same flag
				// guards the unsubscribe.
				battleDataContainer.OnDataChanged -= BattleDataChangedHandler;
			}

			SettingServices.Instance.OnLanguageChange -= OnLanguageChangeHandler;
		}
	}
}
