/*
 * Runs a hero recruitment dialog with three hire modes: gems ("Gold"), honor ("Cred") and a shard
 * exchange ("Coin") with four tabs. SetupDialog reads the bag capacity passed by OpenWindow,
 * builds the lookup dictionaries, shows the view for the stored hire mode and subscribes to player
 * data and hire notifications; OnDestroy removes those subscriptions. A hire click checks currency
 * and bag room, reports gems spent, disables the hire buttons and posts a create-hero request.
 * ResponseHireHero places the returned heroes in the left, center and right slots, and the
 * StartUIFX coroutine reveals them before re-enabling the buttons, unless StopUIFXs cuts it short.
 * HeroHireButton greys out or restores one hire button.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using JALVEDOR.ZenriTia.Data;
	using JALVEDOR.ZenriTia.Hero;
	using JALVEDOR.ZenriTia.SharedData;
	using JALVEDOR.ZenriTia.UI.Hero;
	using JALVEDOR.DC;
	using JALVEDOR.Log;
	using JALVEDOR.NC;
	using JALVEDOR.NC.Manager;
	using JALVEDOR.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class HeroHireSection : Subsection
    {
		/// <summary>
		/// Serves both as the scene loaded by OpenWindow and as the logger's name.
		/// </summary>
		private const string WINDOW_SCENE_NAME 	= "BossRecruit";

		public HeroHireItem 	leftHireHeroItem;
		public HeroHireItem 	centerHireHeroItem;
		public HeroHireItem 	rightHireHeroItem;
		public  GameObject 		GoldModelViewObject;												// UI model "gold" view objects
		public  GameObject 		CredModelViewObject;												// UI model "cred" view objects
		public  GameObject 		CoinModelViewObject;												// UI model "coin" view objects
		public 	GameObject 		GoldModelButtonObject;												// UI model "gold" buttons
		public 	GameObject 		CredModelButtonObject;												// UI model "cred" buttons
		public 	GameObject 		CoinModelButtonObject;												// UI model "coin" buttons
		public GameObject 		ObjectHeroHireItemPrefabObject;										// object prefab

		public UITexture 		TextureBackgroundIOS;
		public UITexture 		TextureBackground;
		public UIScrollView 	DragPanel;
		public UIGrid 			HeroHireUIGrid;
		/// <summary>
		/// Exchange items created under HeroHireUIGrid; ShowChangeHeroByType trims this list to the
		/// tab's entry count and fills it by index through UIUtil.
		/// </summary>
		private List<HeroExchangeItem> HeroExchangeList = new List<HeroExchangeItem>();
		public UILabel 			PlayerCoinNumber;

		[SerializeField] private UITexture 					BackgroundImage;
		[SerializeField] private UILabel 					HonorCostLabel;
		[SerializeField] private UILabel 					StimulantsLabel;
		[SerializeField] private UILabel 					OrdinaryLabel;
		[SerializeField] private UILabel 					EliteLabel;
		[SerializeField] private UILabel 					LegendaryLabel;
		[SerializeField] private JALVEDOR.ZenriTia.UI.Hero.HeroHireButton[] 	HireButtons;
		[SerializeField] private GameObject 				SkipButton;

		/// <summary>
		/// Both costs are compared against the player's Gems and are also reported as goldQuantity
		/// in the GOLD_SPENT notification.
		/// </summary>
		private const 		int 							GOLD_COST_OF_ONE_BOSSES = 150;
		private const 		int 							GOLD_COST_OF_THREE_BOSSES = 450;
		/// <summary>
		/// OpenWindow writes this key and SetupDialog reads it; a missing key throws
		/// KeyNotFoundException, and a value that is not a boxed int throws InvalidCastException.
		/// </summary>
		private const 		string 							PARAM_BAG_CAPACITY = "__param_bag_capacity__";
		/// <summary>
		/// Remembers the last exchange tab shown, so OnEnable and Coin mode reopen that tab; it
		/// starts on Boost.
		/// </summary>
		private 			int 							initialCoinTab = (int)ExchangeChipDataBag.ExchangeType.Boost;
		private 			Dictionary<HeroConsts.Hero_Hire_Model, GameObject> ModelViewObjectDictionary;					// model & object dictionary
		private 			Dictionary<HeroConsts.Hero_Hire_Model, GameObject> ModelButtonObjectDictionary;					// model & object dictionary

		private 			DummyLogger 					Logger;
		private 			DataContainer<PlayerData> 		playerDataContainer;
		private 			DataContainer<PlayerData> 		playerDataContainerHonorHeros;
		private 			DataContainer<PlayerHeroData> 	heroDataContainer;
		private 			int								bagCapacity;
		private 			int 							shardCount;
		/// <summary>
		/// Feeds GetCredCostToRecruit, so the honor price follows the number of honor hires made
		/// today.
		/// </summary>
		private 			int 							honorHerosHiredToday;
		private 			HeroConsts.Hero_Hire_Model 		hireModel;										// hire model
		/// <summary>
		/// ResponseHireHero casts list indexes to HireHeroItemPlace, so the enum's numeric values
		/// decide which slot each index fills.
		/// </summary>
		private 			Dictionary<HireHeroItemPlace, HeroHireItem> PlaceHireHeroItemMap;


		/// <summary>
		/// Order matters: the logger must exist before SwitchViewByModel logs, and InitData must
		/// fill the dictionaries and hireModel before any view is toggled.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			Logger = new  JALVEDOR.Log.DummyLogger(uint.MaxValue, WINDOW_SCENE_NAME, 1);

			// SETUP DATA
			bagCapacity = (int)parameters[PARAM_BAG_CAPACITY];

			// Setup some dictionaries !!!
			this.InitData();

			// SETUP UI
			// hide all model views in start!!!
			this.HiddenAllViewModel();

			// show corresponding model view
			Logger.Log(hireModel.ToString());
			// For Coin mode this also rebuilds the exchange list for the remembered tab.
			this.SwitchViewByModel(hireModel, true);

			// INITIALIZE EVENTS
			// player data container init
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerDataContainer.OnDataChanged += OnPlayerDataChange;
			// Calling the handler once fills the shard label now instead of waiting for the first
			// change event.
			this.OnPlayerDataChange(playerDataContainer.Data);

			playerDataContainerHonorHeros = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PPLAYER_HONOR_HIRE");
			playerDataContainerHonorHeros.OnDataChanged += OnPlayerDataHonorHerosChange;
			this.OnPlayerDataHonorHerosChange(playerDataContainerHonorHeros.Data);

			// register events
			NotificationCenter.Instance.AddListener<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", ResponseHireHero);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);

			// Init stores each label's starting color before any Set call can overwrite it.
			for (int i = 0; i < this.HireButtons.Length; i++)
			{
				this.HireButtons[i].Init();
			}

			// The drag panel stays hidden until the show animation ends; ShowAnimationFinished
			// turns it back on and repositions the grid.
			NGUITools.SetActive(this.DragPanel.gameObject, false);

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// Static entry point that wraps the bag capacity in the parameter dictionary SetupDialog
		/// expects.
		/// </summary>
		public static void OpenWindow(int pBagCapacity)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			parameters[PARAM_BAG_CAPACITY] = pBagCapacity;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
		}

		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(this.DragPanel.gameObject, true);
			this.HeroHireUIGrid.Reposition();
		}

		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(this.DragPanel.gameObject, false);
		}

		private void Start()
		{

		}

		// update player data setting
		private void OnPlayerDataChange(PlayerData pData)
		{
			// Shards
			shardCount = pData.Shards;
			// "N0" adds group separators and no decimals in the current culture, e.g. 12345 shows
			// as "12,345" under en-US.
			this.PlayerCoinNumber.text = shardCount.ToString("N0");
		}

		// update player honor heros
		private void OnPlayerDataHonorHerosChange(PlayerData pData)
		{
			// HonorHeros hired today
			honorHerosHiredToday = pData.HonorHeroHireCount;
			// The cost comes from the honor lottery table, keyed by today's hire count.
			this.HonorCostLabel.text = GetCredCostToRecruit(honorHerosHiredToday).ToString("N0");
		}

		/// <summary>
		/// Rebuilds the exchange list for the remembered tab each time Unity enables the object.
		/// </summary>
		private void OnEnable()
		{
			// ### INITIALIZE! show coin view
			this.ShowChangeHeroByType((ExchangeChipDataBag.ExchangeType)initialCoinTab);
		}

		/// <summary>
		/// Builds the place-to-item map and the mode-to-object maps that SwitchViewByModel and
		/// UpdateHireHeroItem read, then loads the stored hire mode.
		/// </summary>
		private void InitData()
		{
			// initialize place-item map
			this.PlaceHireHeroItemMap = new Dictionary<HireHeroItemPlace, HeroHireItem>();
			this.PlaceHireHeroItemMap[HireHeroItemPlace.left]   = this.leftHireHeroItem;
			this.PlaceHireHeroItemMap[HireHeroItemPlace.right]  = this.rightHireHeroItem;
			this.PlaceHireHeroItemMap[HireHeroItemPlace.center] = this.centerHireHeroItem;


			// initialize model-view object map
			this.ModelViewObjectDictionary = new Dictionary<HeroConsts.Hero_Hire_Model, GameObject>();
			ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Gold] = this.GoldModelViewObject;
			ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Cred] = this.CredModelViewObject;
			ModelViewObjectDictionary[HeroConsts.Hero_Hire_Model.Coin] = this.CoinModelViewObject;

			this.ModelButtonObjectDictionary = new Dictionary<HeroConsts.Hero_Hire_Model, GameObject>();
			ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Gold] = this.GoldModelButtonObject;
			ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Cred] = this.CredModelButtonObject;
			ModelButtonObjectDictionary[HeroConsts.Hero_Hire_Model.Coin] = this.CoinModelButtonObject;

			// initialize hire model
			heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			// The mode comes from shared hero data, so the dialog reopens on whichever mode that
			// data holds.
			hireModel = heroDataContainer.Data.hireModel;

		}

		/// <summary>
		/// Toggles the view and button objects for one mode, skipping missing or unassigned
		/// entries.
		/// </summary>
		private void SwitchViewByModel(HeroConsts.Hero_Hire_Model pModel, bool bShow)
		{
			if (ModelViewObjectDictionary != null && ModelViewObjectDictionary.ContainsKey(pModel))
			{
				if (ModelViewObjectDictionary[pModel] != null)
				{
					ModelViewObjectDictionary[pModel].SetActive(bShow);
				}
			}

			if (ModelButtonObjectDictionary != null && ModelButtonObjectDictionary.ContainsKey(pModel))
			{
				if (ModelButtonObjectDictionary[pModel] != null)
				{
					ModelButtonObjectDictionary[pModel].SetActive(bShow);
				}
			}

			// This runs whether bShow is true or false, so HiddenAllViewModel also fills the
			// exchange list.
			if (pModel == HeroConsts.Hero_Hire_Model.Coin)
			{
				Logger.Log("pModel == HeroConsts.Hero_Hire_Model.Coin");
				this.ShowChangeHeroByType((ExchangeChipDataBag.ExchangeType)initialCoinTab);
			}
		}

		private void HiddenAllViewModel()
		{
			SwitchViewByModel(HeroConsts.Hero_Hire_Model.Gold, false);
			SwitchViewByModel(HeroConsts.Hero_Hire_Model.Cred, false);
			SwitchViewByModel(HeroConsts.Hero_Hire_Model.Coin, false);
		}

		/// <summary>
		/// Toggles the gold view and its button together, and only when both are assigned.
		/// </summary>
		private void ShowGoldHireView(bool bShow)
		{
			if(GoldModelViewObject != null && GoldModelButtonObject != null)
			{
				GoldModelViewObject.SetActive(bShow);
				GoldModelButtonObject.SetActive(bShow);
			}
		}

		/// <summary>
		/// Ignores null or empty results. In Coin mode only a single hero gets a popup; in other
		/// modes one hero fills the center slot and several heroes fill slots by index before the
		/// reveal coroutine starts.
		/// </summary>
		public void ResponseHireHero(HeroConsts.Hero_Hire_Model iModel, List<int> lHireHeroList)
		{
			Logger.Log("############ Response Hire Hero!");

			if (lHireHeroList == null)
			{
				return;
			}

			if (lHireHeroList.Count <= 0)
			{
				return;
			}


			int count = lHireHeroList.Count;

			if (iModel == HeroConsts.Hero_Hire_Model.Coin)
			{
				if (count == 1)
				{
					int heroId = lHireHeroList[0];

					// The popup opens only when both the player's hero entry and its static data
					// are found.
					HeroEntity acquirerdHeroInfoEntity = this.heroDataContainer.Data.GetHeroInfoByID(heroId);
					if(acquirerdHeroInfoEntity != null)
					{
						ZenriTia.Data.HeroData acquirerdHeroData = GameData.Instance.HeroData.GetHeroData(heroId);
						if(acquirerdHeroData != null)
						{
							PromptPopup.OpenWindow(
								TextHelper.GetText(1815),
								TextHelper.GetFormattedText(1850,  acquirerdHeroData.Name), 
								TextHelper.GetText(1)
							);
						}						
					}
				}
			}
			else
			{
				if (count == 1)
				{
					// 1 single hero
					HireHeroItemPlace hireHeroItemPlace = HireHeroItemPlace.center;
					int heroId = lHireHeroList[0];

					HeroEntity acquirerdHeroInfoEntity = this.heroDataContainer.Data.GetHeroInfoByID(heroId);
					this.UpdateHireHeroItem(acquirerdHeroInfoEntity, hireHeroItemPlace);

					this.StartCoroutine(this.StartUIFX(true));
				}
				else
				{
					// standardize to 3 items order(boss heroId order acquired from server)
					for (int i = 0; i < count; i++)
					{
						int heroId = lHireHeroList[i];
						HeroEntity acquirerdHeroInfoEntity = this.heroDataContainer.Data.GetHeroInfoByID(heroId);
						// A hero ID with no entry in the player's hero data leaves the entity null
						// and makes this line throw NullReferenceException.
						HeroQuality heroQuality = GameData.Instance.HeroData.GetHeroData(acquirerdHeroInfoEntity.HeroID).Quality;
						// Moves the first purple hero found outside index 1 into index 1, then
						// stops. Example: [A, B, C] with only C purple becomes [A, C, B]; if only
						// B is purple, nothing moves.
						if (heroQuality == HeroQuality.Purple && i != 1){
						    lHireHeroList[i] = lHireHeroList[1];
						    lHireHeroList[1] = heroId;
						    break;
						}
					}

					// N items
					for (int i = 0; i < count; i++)
					{
						int heroId = lHireHeroList[i];
						HeroEntity acquirerdHeroInfoEntity = this.heroDataContainer.Data.GetHeroInfoByID(heroId);

						HireHeroItemPlace hireHeroItemPlace = HireHeroItemPlace.center;

						// Index i selects the slot, so a result with more heroes than mapped
						// places throws in UpdateHireHeroItem.
						hireHeroItemPlace = (HireHeroItemPlace)i;

						this.UpdateHireHeroItem(acquirerdHeroInfoEntity, hireHeroItemPlace);

					}


					this.StartCoroutine(this.StartUIFX(false));
				}

			}
		}

		// update hiring item
		private void UpdateHireHeroItem(HeroEntity pEntity, HireHeroItemPlace ePlace)
		{
			// The dictionary indexer throws KeyNotFoundException for a place that InitData did not
			// map.
			HeroHireItem heroHireItem = this.PlaceHireHeroItemMap[ePlace];
			heroHireItem.UpdateUI(pEntity);

		}

		/// <summary>
		/// Hides every slot before a new request so earlier results do not stay on screen while the
		/// response is pending.
		/// </summary>
		private void HiddenAllHeroHireItem()
		{
			if (this.PlaceHireHeroItemMap != null && this.PlaceHireHeroItemMap.Count > 0)
			{
				foreach (var pair in this.PlaceHireHeroItemMap)
				{
					pair.Value.gameObject.SetActive(false);
				}
			}

			// ### 当人物消失之后， 立马设置为灰色。
			this.BackgroundImage.color = new Color(0.3f, 0.3f, 0.3f);
		}

		// validate 
		private bool HasRoomFor(int pAdd)
		{
			// Reads the container again instead of using the field; the local variable hides the
			// field of the same name.
			PlayerHeroData heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST").Data;
			int heroCount = heroDataContainer.GetHeroCount();
			// Example: 48 heroes, capacity 50, pAdd 3 gives 51 > 50, so the hire is refused.
			return heroCount + pAdd <= bagCapacity;
		}

		/// <summary>
		/// Compares Gems with 150 for one hire or 450 for three; an equal balance is enough.
		/// </summary>
		private bool CheckIfPlayerHaveEnoughGemForHiring(bool pHireOne)
		{
			bool ret = true;

			int cost = GOLD_COST_OF_ONE_BOSSES;
			if (!pHireOne)
			{
				cost = GOLD_COST_OF_THREE_BOSSES;
			}

			if (this.playerDataContainer.Data.Gems < cost)
			{
				ret = false;
			}
			
			return ret;
		}

		// hire 1 hero model button action
		public void OnButtonHireOneHeroGetClick()
		{
			// validate sufficient gold
			if (!this.CheckIfPlayerHaveEnoughGemForHiring(true))
			{
				// Ending the effects first re-enables the hire buttons and hides the skip button
				// behind the popup.
				this.StopUIFXs();
				PromptPopup.OpenWindow(
					TextHelper.GetText(68), 
					TextHelper.GetText(1630),
					TextHelper.GetText(1)
				);
				return;
			}

			if (this.HasRoomFor(1))
			{
				// sufficient gold - deduct gold
				JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData goldSpentData;
				goldSpentData = new JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData();
				goldSpentData.goldQuantity = GOLD_COST_OF_ONE_BOSSES;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = JALVEDOR.NC.Manager.PlayerManagerNotification.ProductPurchasedWithGold.BossRecruit;
				goldSpentData.context = "1 boss";
				// The spend is reported before the hire request is sent, not when the response
				// arrives.
				NotificationCenter.Instance.Notify<JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", goldSpentData);

				// start hire hero
				this.HiddenAllHeroHireItem();
				// The buttons stay disabled until StartUIFX finishes or StopUIFXs runs.
				this.SetHireButtons(false);
				// Requests one hero in Gold mode; the third argument is always 0 here.
				NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Gold, 1, 0);
			}
			else
			{
				this.StopUIFXs();
				PromptPopup.OpenHeroBagIsFullWindow();
			}
		}

		// hire 3 heros model button action
		public void OnButtonHireThreeHeroGetClick()
		{
			// validate sufficient gold
			if (!this.CheckIfPlayerHaveEnoughGemForHiring(false))
			{
				this.StopUIFXs();
				PromptPopup.OpenWindow(
					TextHelper.GetText(68), 
					TextHelper.GetText(1630),
					TextHelper.GetText(1)
				);
				return;
			}

			// Same flow as the single hire, but it needs room for three heroes and reports the
			// three-hero cost.
			if (this.HasRoomFor(3) == true)
			{
				// sufficient gold - deduct gold
				JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData goldSpentData;
				goldSpentData = new JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData();
				goldSpentData.goldQuantity = GOLD_COST_OF_THREE_BOSSES;
				goldSpentData.isSoftCurrencyAlternative = false;
				goldSpentData.product = JALVEDOR.NC.Manager.PlayerManagerNotification.ProductPurchasedWithGold.BossRecruit;
				goldSpentData.context = "3 bosses";
				NotificationCenter.Instance.Notify<JALVEDOR.NC.Manager.PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", goldSpentData);

				// start hire hero
				this.HiddenAllHeroHireItem();
				this.SetHireButtons(false);
				// Requests three heroes, which ResponseHireHero spreads across the three slots.
				NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Gold, 3, 0);
			}
			else
			{
				this.StopUIFXs();
				PromptPopup.OpenHeroBagIsFullWindow();
			}
		}

		// function to calc cost to recruit honor hero
		private int GetCredCostToRecruit(int pHonorHerosHiredToday)
		{
			return GameData.Instance.HeroHonorLotteryData.GetHireHonorCost(pHonorHerosHiredToday);
		}

		// hire 1 hero by cred(honor)
		public void OnButtonHireHeroByCredGetClick()
		{
			// validate sufficient cred
			if (playerDataContainer.Data.Honor >= GetCredCostToRecruit(honorHerosHiredToday))
			{
				if (this.HasRoomFor(1))
				{
					// sufficient cred - start hire hero

					this.HiddenAllHeroHireItem();
					this.SetHireButtons(false);
					// Uses Cred mode, so the response takes the slot-filling branch of
					// ResponseHireHero, not the Coin popup.
					NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Cred, 1, 0);
				}
				else
				{
					this.StopUIFXs();
					PromptPopup.OpenHeroBagIsFullWindow();
				}
			}
			else
			{
				// insufficient honor
				OverScreenText.Push(TextHelper.GetText(166), OverScreenText.Intention.Error);
			}
		}

		// hire hero by coin(Stimulants) button action
		public void OnButtonHireHeroByCoinBoostGetClick()
		{
			// show view
			Logger.Log(" ### OnButtonHireHeroByCoinBoostGetClick");

			// Each tab button just switches the exchange list; no hire happens until an item is
			// used.
			this.ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Boost);
		}

		// hire hero by coin(Ordinary) button action
		public void OnButtonHireHeroByCoinCommonGetClick()
		{
			// show view
			Logger.Log(" ### OnButtonHireHeroByCoinCommonGetClick");

			this.ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Common);
		}

		// hire hero by coin(Elite) button action
		public void OnButtonHireHeroByCoinEliteGetClick()
		{
			// show view
			Logger.Log(" ### OnButtonHireHeroByCoinEliteGetClick");

			this.ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Elite);
		}

		// hire hero by coin(Legendary) button action
		public void OnButtonHireHeroByCoinLegendGetClick()
		{
			// show view
			Logger.Log(" ### OnButtonHireHeroByCoinlegendGetClick");

			this.ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType.Legend);
		}

		// populate UI according to different hire type
		private void ShowChangeHeroByType(ExchangeChipDataBag.ExchangeType pType)
		{
			// Storing the tab here lets OnEnable and Coin mode restore it later.
			this.initialCoinTab = (int)pType;

			// 1. default data model
			List<ExchangeChipData> heroExchangeChipDataDictionary = GameData.Instance.ExchangeChipData.GetExchangeChipDataByType(pType);

			// 2. trim list to data count
			UIUtil.TrimList(HeroExchangeList, heroExchangeChipDataDictionary.Count);

			// 3. update data from server via index and default data
			for(int i=0; i<heroExchangeChipDataDictionary.Count; i++)
			{
				// Every item receives the same bag capacity and shard count, so a shard change is
				// reflected only after the list is rebuilt.
				SetHeroExchangeItem(
						heroExchangeChipDataDictionary[i],
						this.bagCapacity,
						shardCount,
						i, 
						this.HeroExchangeList, 
						this.HeroHireUIGrid.gameObject, 
						this.ObjectHeroHireItemPrefabObject
				);

			}

			// Resets all four tab labels to white, then the switch highlights the chosen one in
			// orange; types without a case leave all four white.
			StimulantsLabel.color 	= Color.white;
			OrdinaryLabel.color 	= Color.white;
			EliteLabel.color 		= Color.white;
			LegendaryLabel.color 	= Color.white;

			Color highLightColor 	= new Color(1f, 0.4471f, 0f); 

			switch(pType)
			{
			case ExchangeChipDataBag.ExchangeType.Boost:
			    StimulantsLabel.color 	= highLightColor;
				break;
			case ExchangeChipDataBag.ExchangeType.Common:
			    OrdinaryLabel.color 	= highLightColor;
				break;
			case ExchangeChipDataBag.ExchangeType.Elite:
			    EliteLabel.color 		= highLightColor;
				break;
			case ExchangeChipDataBag.ExchangeType.Legend:
			    LegendaryLabel.color 	= highLightColor;
				break;
			}

			// The grid and the scroll position are reset after the items change so the list starts
			// at the top.
			this.HeroHireUIGrid.Reposition();
			this.DragPanel.ResetPosition();
		}

		private void SetHeroExchangeItem(	ExchangeChipData pHeroExchangeChipData,int pBagCapacity, int pShardCount, int pIndex, List<HeroExchangeItem> pList, GameObject pItemRoot, GameObject pPrefab)
		{
			// Fetches or creates the item at pIndex under pItemRoot from pPrefab, then passes its
			// data, bag capacity and shard count.
			HeroExchangeItem newItem = UIUtil.GetItem(pList, pIndex, pItemRoot, pPrefab);
			newItem.InitItemData(pHeroExchangeChipData, pBagCapacity, pShardCount);
		}

		/// <summary>
		/// Waits frame by frame until every slot in use has loaded its texture, shows the skip
		/// button, reveals left and then right (three heroes only) and center at two-second
		/// intervals, then re-enables the buttons. A single hero takes 2 seconds after loading;
		/// three take 6.
		/// </summary>
		private IEnumerator StartUIFX(bool pIsSingle)
		{
			centerHireHeroItem.WillShow(true);
			leftHireHeroItem.WillShow(!pIsSingle);
			rightHireHeroItem.WillShow(!pIsSingle);

			// validate all
			for(;;)
			{
				// For a single hire the left and right checks pass through pIsSingle, so only the
				// center texture is awaited.
				if ((this.centerHireHeroItem.hasLoadedTexture == true)
				 && ((this.leftHireHeroItem.hasLoadedTexture == true) || (pIsSingle == true))
				 && ((this.rightHireHeroItem.hasLoadedTexture == true) || (pIsSingle == true))
				)
				{
					break;
				}
				else
				{
					yield return null;
				}
			}

			NGUITools.SetActive(this.SkipButton, true);

			if (!pIsSingle)
			{
				this.leftHireHeroItem.StartUIFX();
				yield return new WaitForSeconds(2f);
				
				this.rightHireHeroItem.StartUIFX();
				yield return new WaitForSeconds(2f);
			}

			this.centerHireHeroItem.StartUIFX();
			yield return new WaitForSeconds(2f);

			this.SetHireButtons(true);

			NGUITools.SetActive(this.SkipButton, false);
		}

		public void StopUIFXs()
		{
			// This stops StartUIFX as well, so the buttons are re-enabled here or they would stay
			// disabled.
			StopAllCoroutines();

			this.centerHireHeroItem.StopUIFXs();
			this.leftHireHeroItem.StopUIFXs();
			this.rightHireHeroItem.StopUIFXs();
			this.SetHireButtons(true);

			NGUITools.SetActive(SkipButton, false);
		}

		// enable/disable all hire buttons
		private void SetHireButtons(bool pIsActive)
		{
			for (int i = 0; i < this.HireButtons.Length; i++)
			{
				this.HireButtons[i].Set(pIsActive);
			}
		}

		/// <summary>
		/// The Android back-button notification only cuts the reveal short; it does not close the
		/// dialog.
		/// </summary>
		private void OnGameMenuEscapeNotificationHandler()
		{
			this.StopUIFXs();
		}
		
		/// <summary>
		/// Unsubscribes everything SetupDialog registered; both containers must have been assigned
		/// by SetupDialog first.
		/// </summary>
		private void OnDestroy()
		{
			StopAllCoroutines();

			playerDataContainer.OnDataChanged -= OnPlayerDataChange;
			playerDataContainerHonorHeros.OnDataChanged -= OnPlayerDataHonorHerosChange;
			NotificationCenter.Instance.RemoveListener<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", ResponseHireHero);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
		}

    }
	namespace Hero
	{
		/// <summary>
		/// Serializable so the inspector fills its fields per entry of HireButtons.
		/// </summary>
		[System.Serializable]
		public class HeroHireButton
		{
			[SerializeField] private UISprite ButtonSprite;
			[SerializeField] private UISprite IconSprite;
			[SerializeField] private BoxCollider ButtonCollider;
			[SerializeField] private UILabel ColoredLabel;

			private Color labelColor;

			public HeroHireButton ()
			{

			}


			/// <summary>
			/// Must run before Set: labelColor otherwise keeps the default all-zero Color, and
			/// re-enabling would apply that to the label.
			/// </summary>
			public void Init ()
			{
				if (this.ColoredLabel != null)
				{
					this.labelColor = this.ColoredLabel.color;
				}
			}
			
			/// <summary>
			/// The collider is disabled along with greying, so a disabled button ignores clicks; a
			/// colored label turns white while disabled and gets its stored color back when
			/// enabled.
			/// </summary>
			public void Set (bool pIsActive)
			{
				this.ButtonSprite.IsGrayscaled = !pIsActive;
				this.ButtonCollider.enabled = pIsActive;
				if (this.IconSprite != null) this.IconSprite.IsGrayscaled = !pIsActive;
				if (this.ColoredLabel != null) this.ColoredLabel.color = (pIsActive ? this.labelColor : Color.white);
			}
		}
	}
}
