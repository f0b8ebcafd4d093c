/// <summary>
/// Builds a daily-login reward calendar and keeps it in step with the game server. Each configured
/// daily-login row becomes one item in a shared-data object, which observers watch through a data
/// container. The class tracks the selected item, checks local limits before asking the server to
/// grant the selected award, and then applies the server's reply. Init registers the select and
/// claim notification listeners and the award-response handler, then builds the items; Create and
/// Instance both construct and initialize the singleton on first use. Item changes reach observers
/// through NotifyChange or the claim-response notification.
/// </summary>
public class DailyLoginManager
{
    private const string COMPONENT_NAME = "DailyLoginManager";
    private static DailyLoginManager instance;
    private JALVEDOR.Log.DummyLogger Logger;
    private JALVEDOR.ZenriTia.SharedData.DailyLoginSharedData dailyLoginSharedData;
    private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.DailyLoginSharedData> dailyLoginSharedDataContainer;
    private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerHeroData> playerDataHeroContainer;
    private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerData> playerDataContainer;
    /// <summary>
    /// The constructor does no setup; all wiring happens in Init, which Create and Instance call
    /// right after construction.
    /// </summary>
    private DailyLoginManager()
    {
        
    }
    public static void Create()
    {
        if (instance == null)
        {
            instance = new DailyLoginManager();
            instance.Init();
        }
    }
    public static DailyLoginManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new DailyLoginManager();
                instance.Init();
            }
            return instance;
        }
    }
    
    /// <summary>
    /// Resets the item data held by the shared object but keeps its registration in DataCenter,
    /// then notifies observers of the change.
    /// </summary>
    public void Clear()
    {
        dailyLoginSharedData.Clear();
        dailyLoginSharedDataContainer.NotifyChange();        
    }
    
    /// <summary>
    /// Listeners and the server handler are registered first, then the shared data is created and
    /// registered under its DataCenter key. Next the existing player containers are looked up, and
    /// only then are the items built.
    /// </summary>
    public void Init()
    {        
        JALVEDOR.NC.NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_SELECT", OnRequestSelectItem);
        JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_CLAIM", RequestGainDailyAward);
        
        JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection connection = JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance;
        connection.RegisterOnGameServer<MSG_RESP_GAINDAILYAWARD>(OnMessageReceived_MSG_RESP_GAINDAILYAWARD);
        
        dailyLoginSharedData = new JALVEDOR.ZenriTia.SharedData.DailyLoginSharedData();
        dailyLoginSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<JALVEDOR.ZenriTia.SharedData.DailyLoginSharedData>("JALVEDOR.SharedData.DailyLoginSharedData", dailyLoginSharedData);   
        
        // These containers are created elsewhere and only read here, by HasBarBuilding, HasRoomFor
        // and the resource cap checks in RequestGainDailyAward.
        playerDataHeroContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
        playerDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData");   

        InitDailyLoginData();
    }
    
    /// <summary>
    /// Turns each configured row into an item in table order, starting every item in the Awards
    /// state. Whether it is a hero, a mystery reward or a resource decides its icon, amount and
    /// coloured backing.
    /// </summary>
    private void InitDailyLoginData()
    {                      
        System.Collections.Generic.List<JALVEDOR.ZenriTia.Data.DailyLoginData> dailyLoginItemDataList = JALVEDOR.ZenriTia.Data.GameData.Instance.DailyLoginData.GetDataList();
        
        JALVEDOR.ZenriTia.Data.HeroData heroData = null;
        int heroQuality = 0;
        for (int i = 0; i < dailyLoginItemDataList.Count; ++i)
        {
            JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo dailyLoginItemInfo = new JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo();
            dailyLoginItemInfo.ID = dailyLoginItemDataList[i].ID;
            dailyLoginItemInfo.HeroID = dailyLoginItemDataList[i].HeroID;
            dailyLoginItemInfo.HeroNumber = dailyLoginItemDataList[i].HeroNumber;
            dailyLoginItemInfo.HeroName = JALVEDOR.ZenriTia.UI.TextHelper.GetText(dailyLoginItemDataList[i].NameID);
            dailyLoginItemInfo.State = JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Awards;
            // A negative HeroID marks a mystery reward shown with a question mark.
            dailyLoginItemInfo.IsQuestionMark = dailyLoginItemDataList[i].HeroID < 0 ? true : false;
            dailyLoginItemInfo.BackgroundImage = dailyLoginItemDataList[i].BackgroundImage;
            // Atlas 0 is used for a concrete hero; HeroID 0 (resources) and negative IDs (mystery)
            // use atlas 1.
            dailyLoginItemInfo.IndexAtlas = dailyLoginItemInfo.HeroID > 0 ? 0 : 1;
            dailyLoginItemInfo.Icon = "icon_stash_booze2";
            dailyLoginItemInfo.GoldString = dailyLoginItemDataList[i].Gold.ToString();
            
            // The resource checks run in sequence, so when a row has several non-zero fields the
            // last one wins, in the order Juice, then Cash, BossShard, StreetCredit. HeroNumber is
            // reused as the resource amount. For example, StreetCredit 50 and Cash 100 ends as
            // ResourceType 0 with HeroNumber 100.
            if(dailyLoginItemDataList[i].StreetCredit != 0)
            {
                dailyLoginItemInfo.ResourceType = 2;
                dailyLoginItemInfo.Icon = "icon_achieve_streetcred";
                dailyLoginItemInfo.HeroNumber = dailyLoginItemDataList[i].StreetCredit;
            }
            
            if(dailyLoginItemDataList[i].BossShard != 0)
            {
                dailyLoginItemInfo.ResourceType = 3;
                dailyLoginItemInfo.Icon = "icon_dailyreward_bossshard";
                dailyLoginItemInfo.HeroNumber = dailyLoginItemDataList[i].BossShard;
            }
            
            if(dailyLoginItemDataList[i].Cash != 0)
            {                
                dailyLoginItemInfo.ResourceType = 0;
                dailyLoginItemInfo.Icon = "icon_stash_cash2";
                dailyLoginItemInfo.HeroNumber = dailyLoginItemDataList[i].Cash;
            }
            
            if(dailyLoginItemDataList[i].Juice != 0)
            {              
                dailyLoginItemInfo.ResourceType = 1;
                dailyLoginItemInfo.Icon = "icon_stash_booze2";
                dailyLoginItemInfo.HeroNumber = dailyLoginItemDataList[i].Juice;
            }
            
            // -1 means no quality is known and leads to the red backing; this includes a positive
            // HeroID whose hero data is not found.
            heroQuality = -1;
            if(dailyLoginItemInfo.HeroID > 0)
            {                
                heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(dailyLoginItemInfo.HeroID);
                if(heroData != null)
                {
                    dailyLoginItemInfo.Icon = heroData.IconS;  
                    dailyLoginItemInfo.HeroName = heroData.Name;   
                    heroQuality = (int)heroData.Quality;     
                    dailyLoginItemInfo.StarString = heroData.Star.ToString();                 
                    dailyLoginItemInfo.WeaponIcon = JALVEDOR.UI.UIUtil.GetHeroCareerSpriteName(heroData.Career);
                }
            }
            else if(dailyLoginItemInfo.HeroID < 0)
            {
                // A negative HeroID encodes a quality: -1 maps to 0 and -3 maps to 2.
                heroQuality = UnityEngine.Mathf.Abs(dailyLoginItemInfo.HeroID + 1);
                dailyLoginItemInfo.Icon = "icon_boss_silhouette";
            }
            
            if(heroQuality < 0)
			{
				dailyLoginItemInfo.ColoredBacking = "frame_tab_red_slice";
			}
			else
			{
				dailyLoginItemInfo.ColoredBacking = JALVEDOR.UI.UIUtil.getHeroColorBackingSpriteName((JALVEDOR.ZenriTia.Data.HeroQuality)heroQuality);
			}
            
            dailyLoginSharedData.AddDailyLoginItem(dailyLoginItemInfo);
        }
        
        heroData = null;
    }
    
    /// <summary>
    /// Moves the selection: clears IsSelected on the item matching the current SelectedItemInfo ID,
    /// then marks the item with pId as selected. CanClaim becomes true only when that item is in
    /// the Current state. Observers are notified once at the end, even when neither lookup finds an
    /// item.
    /// </summary>
    private void OnRequestSelectItem(int pId)
    {          
        JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo selectedItemInfo = dailyLoginSharedData.GetDailyLoginItem(dailyLoginSharedData.SelectedItemInfo.ID);
        if(selectedItemInfo != null)
        {
            selectedItemInfo.IsSelected = false;
            dailyLoginSharedData.UpdateItemInfo(selectedItemInfo);
        }
        selectedItemInfo = dailyLoginSharedData.GetDailyLoginItem(pId);
        if(selectedItemInfo != null)
        {
            selectedItemInfo.IsSelected = true;
            selectedItemInfo.CanClaim = selectedItemInfo.State == JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Current;
            // The state's enum value is used directly as the text ID for its label.
            selectedItemInfo.StateString = JALVEDOR.ZenriTia.UI.TextHelper.GetText((int)selectedItemInfo.State);
            dailyLoginSharedData.UpdateItemInfo(selectedItemInfo);
            dailyLoginSharedData.SetCurrentItemSelected(selectedItemInfo);
        }
        dailyLoginSharedDataContainer.NotifyChange();
    }
    
    //Hero & Slots
    private bool HasBarBuilding()
	{
		// True when the player has at least one freebie hero slot.
		return playerDataHeroContainer.Data.GetFreebieHeroSlotCount() == 0 ? false : true;
	}

	/// <summary>
	/// For example, 9 heroes with 10 usable slots and pAdd 1 gives 10 &lt;= 10, so there is room.
	/// </summary>
	private bool HasRoomFor(int pAdd)
	{
		int heroCount = playerDataHeroContainer.Data.GetHeroCount();
		int maxHeroes = playerDataHeroContainer.Data.GetCurrentUsableHeroSlotCount();
		return (heroCount + pAdd) <= maxHeroes;
	}
    
    /// <summary>
    /// Checks the selected item locally and pushes an on-screen message when it cannot be claimed.
    /// Otherwise it sends a request with no item data set here, and the server's reply arrives in
    /// OnMessageReceived_MSG_RESP_GAINDAILYAWARD.
    /// </summary>
    public void RequestGainDailyAward()
    {    
        if(dailyLoginSharedData.SelectedItemInfo.HeroID == 0)//Gold,Mana,Honor
        {
            // The claim is refused if the reward would reach the cap. With Gold 900, MaxGold 1000
            // and a reward of 200, finalValue is 1100 >= 1000, so the gold-full notice is shown
            // and nothing is sent.
            int finalValue = dailyLoginSharedData.SelectedItemInfo.HeroNumber;
            int curentMaxValue = 0;
            string textContent = string.Empty;
            if(dailyLoginSharedData.SelectedItemInfo.ResourceType == 0)//Gold
            {
                finalValue += playerDataContainer.Data.Gold;
                curentMaxValue = playerDataContainer.Data.MaxGold;
                textContent = JALVEDOR.ZenriTia.UI.TextHelper.GetText(34207);
            } 
            
            if(dailyLoginSharedData.SelectedItemInfo.ResourceType == 1)//Mana
            {
                finalValue += playerDataContainer.Data.Mana;
                curentMaxValue = playerDataContainer.Data.MaxMana;
                textContent = JALVEDOR.ZenriTia.UI.TextHelper.GetText(34208);
            }          
            
            if(dailyLoginSharedData.SelectedItemInfo.ResourceType == 2)//Honor
            {              
                finalValue += playerDataContainer.Data.Honor;
                // Honor uses a fixed cap instead of a player-data maximum.
                curentMaxValue = 1000000;
                textContent = JALVEDOR.ZenriTia.UI.TextHelper.GetText(34209);
            }  
            
            // A cap of 0 skips the check. That happens for resource types with no branch above,
            // such as 3, or when the player-data maximum is itself 0.
            if(finalValue >= curentMaxValue && curentMaxValue != 0)
            {
                OverScreenText.Push(textContent, OverScreenText.Intention.Notice);
                return;
            }	
        }
        else//Hero
        {                        
            // Both concrete and mystery (negative ID) heroes need a freebie slot and a free hero
            // slot.
            if (!HasBarBuilding())
            {
                string mesg = JALVEDOR.ZenriTia.UI.TextHelper.GetText(34203);
                OverScreenText.Push(mesg, OverScreenText.Intention.Notice);
                return;
            }
            
            if (!HasRoomFor(1))
            {
                int textIndex = JALVEDOR.UI.UIUtil.GetTextIndexForNotEnoughHeroSlots();
                string enough_slots_text = JALVEDOR.ZenriTia.UI.TextHelper.GetText(textIndex);
                OverScreenText.Push(enough_slots_text, OverScreenText.Intention.Error);
                return;
            }
        }
        
        MSG_REQUEST_GAINDAILYAWARD request = MsgFactory.Create<MSG_REQUEST_GAINDAILYAWARD>();
        JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.SendMessage(request);
    }
    
    /// <summary>
    /// Applies a granted award to the selected item. The server's hero ID replaces the item's
    /// HeroID, so a mystery item now shows the real hero; the item is marked Redeemed,
    /// non-claimable and still selected. The display fields are refreshed from that hero's data,
    /// and listeners get the DAILYLOGIN_RESPONSE_CLAIM notification with the item.
    /// </summary>
    private void ResponseGainDailyAward(int pID)
    {
        JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo selectedItemInfo = dailyLoginSharedData.GetDailyLoginItem(dailyLoginSharedData.SelectedItemInfo.ID);
        if(selectedItemInfo != null)
        {
            selectedItemInfo.IsSelected = false;
            selectedItemInfo.HeroID = pID;
            
            selectedItemInfo.IsSelected = true;
            selectedItemInfo.CanClaim = false;            
            selectedItemInfo.IsQuestionMark = false;
            selectedItemInfo.State = JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Redeemed;          
            selectedItemInfo.StateString = JALVEDOR.ZenriTia.UI.TextHelper.GetText((int)selectedItemInfo.State);
            
            JALVEDOR.ZenriTia.Data.HeroData heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(selectedItemInfo.HeroID);
            if(heroData != null)
            {
                selectedItemInfo.Icon = heroData.IconS;  
                selectedItemInfo.HeroName = heroData.Name;   
                selectedItemInfo.QualityIndex = (int)heroData.Quality; 
                selectedItemInfo.WeaponIcon = JALVEDOR.UI.UIUtil.GetHeroCareerSpriteName(heroData.Career);
                selectedItemInfo.StarString = heroData.Star.ToString();   
                selectedItemInfo.IndexAtlas = 0;
            }
                    
            dailyLoginSharedData.UpdateItemInfo(selectedItemInfo);
            dailyLoginSharedData.SetCurrentItemSelected(selectedItemInfo);
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", selectedItemInfo);
        }
    }

    /// <summary>
    /// Handles two cases. If the local LoginGainAward is 0, the response says 1 and IsInitial is
    /// set, the reply is treated as a claim: continue days are recorded and the award is applied to
    /// the selected item. Otherwise the whole calendar state is rebuilt from the response.
    /// </summary>
    private void OnMessageReceived_MSG_RESP_GAINDAILYAWARD(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_GAINDAILYAWARD response = NetMsg.Cast<MSG_RESP_GAINDAILYAWARD>(pMessage);                
        int continueLoginDays = response.ContinueLoginDay;   
        if(dailyLoginSharedData.LoginGainAward == 0 && response.LoginGainAward == 1 && dailyLoginSharedData.IsInitial)
        {            
            dailyLoginSharedData.SetContinueDays(continueLoginDays, response.LoginGainAward);
            ResponseGainDailyAward(response.HeroId);
            return;
        }
              
        // Init runs before SetContinueDays so that the new day count and claim flag apply to reset
        // shared data.
        dailyLoginSharedData.Init();     
        dailyLoginSharedData.SetContinueDays(continueLoginDays, response.LoginGainAward);
        
        System.Collections.Generic.List<JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo> dailyLoginItemInfoList = dailyLoginSharedData.GetAllDailyLoginItemList();                
        JALVEDOR.ZenriTia.SharedData.DailyLoginItemInfo dailyLoginItemInfo = null;
        int currentSelectedID = 0;
        // If today's award is still unclaimed, today's item is the next day. With
        // continueLoginDays 4 and LoginGainAward 0, day 5 becomes Current and is selected, days 1
        // to 4 are Redeemed and later days stay Awards. With LoginGainAward 1, day 4 is Redeemed
        // and selected, and no item is Current.
        int finalLoginDays = continueLoginDays;
        if(response.LoginGainAward == 0)
        {
            finalLoginDays ++;
        }
        
        // Counts above 60 wrap back to 31.
        if(finalLoginDays > 60)
        {
            finalLoginDays = 31;
        }
        
        // Every item starts as Redeemed and is then raised to Awards or Current depending on its
        // ID.
        for (int i = 0; i < dailyLoginItemInfoList.Count; ++i)
        {
            dailyLoginItemInfo = dailyLoginItemInfoList[i];
            dailyLoginItemInfo.State = JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Redeemed;
            if(dailyLoginItemInfo.ID > finalLoginDays)
            {
                dailyLoginItemInfo.State = JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Awards;
            }
            
            if(dailyLoginItemInfo.ID == finalLoginDays && response.LoginGainAward == 0)
            {
                dailyLoginItemInfo.State = JALVEDOR.ZenriTia.SharedData.DailyLoginItemState.Current;
                currentSelectedID = dailyLoginItemInfo.ID;
            }
            
            if(dailyLoginItemInfo.ID == continueLoginDays && response.LoginGainAward == 1)
            {
                currentSelectedID = dailyLoginItemInfo.ID;
            }
            
            dailyLoginSharedData.UpdateItemInfoAtIndex(i, dailyLoginItemInfo);
        }
        
        // Selecting through OnRequestSelectItem recomputes CanClaim and the state text for the
        // chosen item. That call already notifies, and the notify below runs once more after the
        // loop's updates.
        OnRequestSelectItem(currentSelectedID);
        dailyLoginItemInfo = null;
        dailyLoginSharedDataContainer.NotifyChange();
    }
    
}
