/*
 * Drives one entry in the magic shop list. SetData fills the icon, level, name and cost from
 * GameData magic data and marks the entry red or grayed by the player's gold and level.
 * SetBuyingFlags then records whether the magic already sits in a slot and whether any slot is
 * free. SetUpgradingData switches the entry to a countdown that Update refreshes each frame until
 * SetTime ends it. Since SetData hides the timer and zeroes finishTimeStamp, SetUpgradingData must
 * be called after it. A top press forwards ID and level to the info callback, while a body press
 * buys, opens a cost prompt or shows an error.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using ExitGames.Client.Photon;
using JALVEDOR.NC.Manager;
using JALVEDOR.Bolt;

namespace JALVEDOR.ZenriTia.UI
{	
	#region Class Declaration
	
	// Class which holds information about Magic Informaiton
	public class MagicItem : MonoBehaviour
	{
		#region MemberVariables
		
		// Callback for item
		public delegate void InfoButtonCallback(int pMagicID, int pMagicLevel) ;
		#endregion MemberVariables
		
		#region FrameworkHooks

		public UISprite MagicIcon;
		public UISprite BackingSprite;
		public GameObject InfoIcon;
		public GameObject UpgradeIcon;
		public UILabel LevelLabel;
		public UILabel NameLabel;
		public GameObject CostRoot;
		public GameObject TimeRoot;
		public UILabel CostLabel;
		public UILabel TimeLabel;
		public UILabel NeedLabel;
		private int magicID = -1;
		private int magicLevel = 0;
		private int buyCost = 0;
		private bool isOwned = false;
		private bool hasSpace = false;
		private InfoButtonCallback infoCallback = null;
		private int finishTimeStamp = 0;
		private DataContainer<PlayerData> playerDataContainer;
		private PlayerData playerData;
		
		#endregion FrameworkHooks
		
		#region Funtionality
		
		/// <summary>
		/// Convenience function for checking whether a magic is locked by ID.
		/// </summary>
		bool IsLocked(int pID)
		{
			int[] arr = new int[0];

			for (int i = 0; i < arr.Length; ++i)
			{
				if (arr[i] == pID)
				{
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update()
		{
			if(finishTimeStamp > 0)
			{
				// finishTimeStamp is an absolute time in seconds, so the remaining time is
				// recomputed every frame against the current timestamp until SetTime clears it.
				SetTime(finishTimeStamp - Time.GetCurrentTimeStampSec());
			}
		}	
		
		/// <summary>
		/// Set data
		/// </summary>
		/// <param name="pMagicID">ID</param>
		/// <param name="pMagicLevel">Level</param>
		/// <param name="pCallback">Callback of Info Icon</param>
		public void SetData(int pMagicID, int pMagicLevel, InfoButtonCallback pCallback)
		{
			// Set Magic Iiformation.
			magicID = pMagicID;
			magicLevel = pMagicLevel;

			// If this item is locked, don't allow player to upgrade.
			if (IsLocked(magicID))
			{
				magicLevel = 0;
				pMagicLevel = 0;
			}

			infoCallback = pCallback;
			// Show cost label or time label from owning level .
			NGUITools.SetActive(this.TimeRoot, false);
			// Clearing the timestamp stops Update, so an earlier countdown does not carry over to
			// a refreshed entry.
			finishTimeStamp = 0;
			
			// Data Iniatilization.
			MagicData data = GameData.Instance.MagicData.GetMagicData(pMagicID);
			// Level 0 means the magic is not yet available, so level 1 data is shown in its place;
			// for example pMagicLevel 0 reads the level 1 item and the label ends in "1".
			MagicDataItem item = data.GetItemByLevel(Mathf.Max(1, pMagicLevel));
		 	
			// With 5 level items, levels 1 to 4 can upgrade, while level 5 and level 0 cannot and
			// show the info icon instead.
			bool canUpgrade = (pMagicLevel > 0) && (pMagicLevel < data.Items.Length);
			
			// Set images and colors depending on whether or not magic is owned or not.
			MagicIcon.spriteName = data.ImageIcon;
			
			// Set Level and Name labels
			this.LevelLabel.text = TextHelper.GetText(1804)+"  "+Mathf.Max(1, pMagicLevel);
			
			NameLabel.text = TextHelper.GetText(item.GetAttribute<int>(MagicDataItem.MagicAttribute.NameId)); 
			
			if (pMagicLevel > 0)
			{
				NGUITools.SetActive(this.CostRoot, true);
				this.buyCost = item.GetAttribute<int>(MagicDataItem.MagicAttribute.Gold);
				this.CostLabel.text = this.buyCost.ToString("N0");
				// The player data container is fetched and subscribed only the first time an
				// available level is shown. Later changes arrive through PlayerDataChangedHandler,
				// and OnDestroy removes the subscription.
				if (this.playerDataContainer == null)
				{
					this.playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
					this.playerDataContainer.OnDataChanged += this.PlayerDataChangedHandler;
					this.playerData = this.playerDataContainer.Data;
				}
				// Uses the cached player data here, while OnBodyButtonPress re-reads gold through
				// UIUtil at press time.
				bool hasBuyingResources = this.playerData.Gold >= this.buyCost;
				if (!hasBuyingResources)
				{
					// Wraps the cost in NGUI colour tags so an unaffordable price shows in red.
					this.CostLabel.text = "[FF6666]" + this.CostLabel.text +"[-]";
				}
			
				BackingSprite.IsGrayscaled = false;
				MagicIcon.IsGrayscaled = false;
				NameLabel.color = new Color(1.0f, 0.647f, 0.0588f);
				NeedLabel.text = string.Empty;
			}
			else
			{
				// Unavailable magic hides its cost, is grayscaled and shows a requirement text
				// formatted with the magic's BuildLevel.
				NGUITools.SetActive(this.CostRoot, false);
				BackingSprite.IsGrayscaled = true;
				MagicIcon.IsGrayscaled = true;
				NameLabel.color = Color.white;
				NeedLabel.text = TextHelper.GetFormattedText(34016, data.BuildLevel); 
			}
			UIUtil.SetActive(this.InfoIcon, !canUpgrade);
			UIUtil.SetActive(this.UpgradeIcon, canUpgrade);
			// Renames the GameObject by ID, name and level, so magic 3 at level 2 becomes
			// "03_<name>_02".
			this.name = magicID.ToString("D2") + "_" + this.NameLabel.text + "_" + magicLevel.ToString("D2");

			if (IsLocked(magicID))
			{
				this.NeedLabel.text = TextHelper.GetText(1859);
			}
		}
		
		public void SetUpgradingData(int pTimeStamp)
		{
			// pTimeStamp is the absolute finish time, and the label is set at once instead of
			// waiting for the next Update.
			this.finishTimeStamp = pTimeStamp; 
			this.SetTime(this.finishTimeStamp - Time.GetCurrentTimeStampSec());
			NGUITools.SetActive(this.TimeRoot, true);
			NGUITools.SetActive(this.CostRoot, false);
		}
		
		public void SetBuyingFlags(bool pIsOwned, bool pHasSpace)
		{
			this.isOwned = pIsOwned;
			this.hasSpace = pHasSpace;
		}
		
		private void SetTime(int pTime)
		{
			// Any remaining time above zero is formatted; zero or below clears the timestamp so
			// Update stops, and the cost is shown again in place of the timer.
			if (pTime > 0)
			{
				this.TimeLabel.text = UIUtil.GetTimeString(pTime);
			}
			else
			{
				this.finishTimeStamp = 0;
				NGUITools.SetActive(this.TimeRoot, false);
				NGUITools.SetActive(this.CostRoot, true);
			}
		}
		
		/// <summary>
		/// Returns the Magic ID.
		/// </summary>
		public int GetID()
		{
			return this.magicID;
		}
		
		public void OnTopButtonPress()
		{
			if (this.infoCallback != null)
			{
				this.infoCallback(this.magicID, this.magicLevel);
			}
		}

		public void OnBodyButtonPress()
		{
			// Entries at level 0 ignore body presses.
			if (this.magicLevel <= 0)
			{
				return;
			}
			// Buying needs both conditions: the magic is not already in a slot and some slot is
			// free.
			if ((!this.isOwned) && this.hasSpace)
			{
				if (this.buyCost <= UIUtil.getPlayerGold())
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", this.magicID);
				}
				else
				{
					// The shortfall goes to the cost prompt; with cost 1000 and 600 gold,
					// goldNeeded is 400. On confirm, OnBuyWithGemsConfirm sends the same buy
					// notification.
					int goldNeeded = this.buyCost - UIUtil.getPlayerGold();
					string backUpContextString = MagicInfo.GetBackUpContextString(this.magicID);
					CostPromptPopup.OpenBuildNeedResourcesWindow(this.magicID, goldNeeded, BuildingUpgradeCost.CurrencyType.Gold, new CostPromptPopup.BuildCallback(OnBuyWithGemsConfirm), false, PlayerManagerNotification.ProductPurchasedWithGold.BackUpCost, backUpContextString);
				}
			}
			else
			{
				// These checks are independent, so a magic that is owned while no slot is free
				// pushes both error messages.
				if (this.isOwned)
				{
					OverScreenText.Push(TextHelper.GetText(34017), OverScreenText.Intention.Error);
				}
				if (!this.hasSpace)
				{
					OverScreenText.Push(TextHelper.GetText(6), OverScreenText.Intention.Error);
				}
			}
		}
		private void OnBuyWithGemsConfirm(int pMagicID)
		{
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", pMagicID);
		}

		private void PlayerDataChangedHandler(PlayerData pPlayerData)
		{
			this.playerData = pPlayerData;
		}

		private void OnDestroy()
		{
			// The container is non-null only if SetData ever subscribed, so only then is the
			// handler removed.
			if (this.playerDataContainer != null)
			{
				this.playerDataContainer.OnDataChanged -= this.PlayerDataChangedHandler;
			}
		}
		#endregion Funtionality
		
	}
	
	#endregion // End Class Declaration
}
