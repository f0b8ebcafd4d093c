/*
 * Runs the fight-club setup and battle clocks and keeps the deploy list and base health bars in
 * step with shared data. Start registers for login, disconnect, data-change and fight-club
 * notifications, builds one deploy item per hero, and starts a 30-second ready countdown.
 * OnDestroy removes the same registrations. Once the HUD has been made visible, Update counts down
 * whole seconds. When the ready count reaches zero, or the start button is pressed,
 * OnStartFightClubBattle switches to a 180-second battle count, hides the setup controls and
 * broadcasts the start. When the battle count reaches zero, one exit request is broadcast.
 */
using System;
using System.Collections;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.GameContext;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class FightClubBattleHud : MonoBehaviour 
	{
	    private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
	    private DataContainer<BattleData> battleSharedDataContainer;
	
	    /// <summary>
	    /// Maps each hero Id to the FightClubDeployItem built for it. Later data changes then
	    /// refresh existing items instead of spawning duplicates.
	    /// </summary>
	    private Hashtable hashtableObject;
	
	    public GameObject objectBattleHeroPrefab;
	    public UIGrid gridPanel;
	
	    public UILabel labelPlayerName;
	    public UILabel labelEnemyName;
	
	    public UIProgressBar[] BaseHpBars;
	
	
	    /// <summary>
	    /// Remaining whole seconds: BattleTime for the fight, BattleReadyTime for the setup phase.
	    /// </summary>
	    int BattleTime;
	    int BattleReadyTime;
	
	    /// <summary>
	    /// Both false means the ready countdown runs, and both true means the battle count runs.
	    /// IsBattleReady true with IsInBattle false, the state set on disconnect, stops both
	    /// counters.
	    /// </summary>
	    bool IsBattleReady;
	    bool IsInBattle;
	    /// <summary>
	    /// Frame time accumulated toward the next whole second of each countdown.
	    /// </summary>
	    float BattleReadyTimeCount;
	    float BattleTimeCount;
	
	    public GameObject objectButtonEditSetup;
	    public GameObject objectButtonStart;
	    public GameObject objectButtonExit;
	    public UILabel labelTime;
	
	    public UIPanel DeployPanel;
		
		/// <summary>
		/// Cleared when END_BATTLE arrives, so the time label freezes while the battle count keeps
		/// running.
		/// </summary>
		bool shouldShowTime = true;
	
		/// <summary>
		/// Ensures EXIT_BATTLE is broadcast at most once, whether the end comes from the timer, the
		/// exit button or END_BATTLE.
		/// </summary>
		bool isBattleEndedNotificationSent = false;
		
		/// <summary>
		/// Set only by the VISIBLE notification. The ready countdown does not tick until it is
		/// true.
		/// </summary>
		bool isVisible;
	
	    void Start()
		{
	        ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>( OnMessageReceived_MSG_GAMESERVER_LOGINRESP, ZenriTiaServerConnection.StateGame );
	        NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
	        UIUtil.AdjustPanelClipToScreenWidth(DeployPanel);
	
	        hashtableObject = new Hashtable();
	
	        fightClubBattleHudDataContainer  = DataCenter.Instance.GetData<FightClubBattleHudData>( "JALVEDOR.SharedData.FightClubBattleHudData" );
	        fightClubBattleHudDataContainer.OnDataChanged += FightClubHudDataGetChanged;
	        // Runs before InitHudData, so the hero items are built from the data after this
	        // selection.
	        fightClubBattleHudDataContainer.Data.SelectFirstAvailableItem();
	        InitHudData(fightClubBattleHudDataContainer.Data);
	
	        // Must run before the first Update, because it sets the flags that select the ready
	        // countdown.
	        InitTimeData(fightClubBattleHudDataContainer.Data);
	
	        battleSharedDataContainer = DataCenter.Instance.GetData<BattleData>( "JALVEDOR.SharedData.BattleData" );
	        battleSharedDataContainer.OnDataChanged += BattleDataGetChanged;
			
			NotificationCenter.Instance.AddListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
			NotificationCenter.Instance.AddListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
			
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.FightClubContext.VISIBLE", OnLoaded);
	    }
	
	    void OnMessageReceived_MSG_GAMESERVER_LOGINRESP( JALVEDOR.Network.IMessage pMessage )
		{
	        MSG_GAMESERVER_LOGINRESP packet = pMessage.Cast<MSG_GAMESERVER_LOGINRESP>();
	        // A login result of 0 pops the current context, if more than one exists, and closes
	        // the top dialog. Other results are ignored.
	        if ( packet.LoginResult == 0 )
			{
	            // Keeps at least one context on the stack.
	            if ( GameContextManager.Instance.ContextCount > 1 )
				{
	                GameContextManager.Instance.PopContext();
	            }
	            WindowManager.Instance.PopDialog();
	        }
	    }
	    
	    void OnGameDisconnect(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo)  
	    {
	        // Puts the HUD in the state where Update advances neither counter, so no start or exit
	        // fires after the connection drops.
	        IsInBattle = false;
	        IsBattleReady = true;
	    }
	    
	    void OnDestroy() 
		{
	        ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>( OnMessageReceived_MSG_GAMESERVER_LOGINRESP );
	        NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
	        hashtableObject.Clear();
	        fightClubBattleHudDataContainer.OnDataChanged -= FightClubHudDataGetChanged;
	        battleSharedDataContainer.OnDataChanged -= BattleDataGetChanged;
			
			NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
			NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.END_BATTLE", OnRequestBattleEnd);
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.VISIBLE", OnLoaded);
	    }
	
		void OnLoaded()
		{
			isVisible = true;	
		}
		
		public void BattlePreEndedEventHandler(FightClubBattleResult pResult)
	    {
	        NGUITools.SetActive(objectButtonExit, false);
			// Unsubscribes itself, so only the first PRE_END_BATTLE hides the exit button.
			NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
	    }
		
		void OnRequestBattleEnd(FightClubBattleResult pResult)
		{
			// Marks the exit as already sent, so a later timer expiry or exit press does not
			// broadcast EXIT_BATTLE again.
			isBattleEndedNotificationSent = true;
			shouldShowTime = false;
		}
	
	    /// <summary>
	    /// pLength is passed straight to TextHelper.FormateTimeTrim. The ready countdown uses 1 and
	    /// the battle count uses 2.
	    /// </summary>
	    string GetTimeFormate(int pTime, int pLength) 
		{
	        return TextHelper.FormateTimeTrim(pTime, pLength);
	    }
	
	    void SetTime(int pTime, int pLength) 
		{
	        if (labelTime == null)
			{
	            return;
	        }
	
	        labelTime.text = GetTimeFormate(pTime, pLength);
	    }
	
	    void Update() 
		{
	        // The counter is reset to 0 rather than reduced by 1, so any leftover fraction is
	        // dropped and each tick needs at least one full second of frame time. From 30, the
	        // battle starts after 30 such ticks.
	        if (!IsBattleReady && !IsInBattle && isVisible) 
			{
	            BattleReadyTimeCount += Time.deltaTime;
	            if (BattleReadyTimeCount >= 1)
				{
	                BattleReadyTimeCount = 0;
	                BattleReadyTime--;
	                // OnStartFightClubBattle sets IsBattleReady, so this branch stops after this
	                // tick.
	                if (BattleReadyTime <= 0) 
					{
	                    OnStartFightClubBattle();
	                }
	                SetTime(BattleReadyTime, 1);
	            }
	        }
	
	        if (IsInBattle) 
			{
	            BattleTimeCount += Time.deltaTime;
	
	            if (BattleTimeCount >= 1) 
				{
	                BattleTimeCount = 0;
	                BattleTime--;
	                // IsInBattle stays true after expiry, so this call repeats every second.
	                // isBattleEndedNotificationSent keeps it to a single broadcast.
	                if (BattleTime <= 0) 
					{
	                    OnEndFightClubBattle();
	                }
					// After END_BATTLE the count still runs toward the exit call, but the label is
					// left alone.
					if (shouldShowTime)
					{
						SetTime(BattleTime, 2);
					}
	            }
	        }
	    }
	    
	    void OnEndFightClubBattle() 
		{
			if (!isBattleEndedNotificationSent)
			{
				isBattleEndedNotificationSent = true;
	        	NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.EXIT_BATTLE");
			}
	    }
	
	    void OnStartFightClubBattle() 
		{
	        // Records the heroes used while the deploy list is still intact, before the grid is
	        // hidden below.
	        fightClubBattleHudDataContainer.Data.RecordHerosUsed();
	        IsBattleReady = true;
	        IsInBattle = true;
	        BattleReadyTime = 0;
	        BattleTimeCount = 0;
	        // Shows the full battle time, 180 seconds, immediately instead of waiting for the
	        // first tick.
	        SetTime(BattleTime, 2);
	
	        NGUITools.SetActive(objectButtonEditSetup, false);
	        NGUITools.SetActive(objectButtonStart, false);
	        NGUITools.SetActive(objectButtonExit, true);
	
	        NGUITools.SetActive(gridPanel.gameObject, false);
	
	        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.START_BATTLE");
	    }
	
	    void InitTimeData(FightClubBattleHudData pData) 
		{
	        IsBattleReady = false;
	        IsInBattle = false;
	        BattleReadyTimeCount = 0;
	        // Both durations are in seconds, because Update subtracts one for each accumulated
	        // second.
	        BattleTime = 180;
	        BattleReadyTime = 30;
	        SetTime(BattleReadyTime, 1);
	    }
	
	    void InitHudData(FightClubBattleHudData pData)
		{
	        labelPlayerName.text = pData.PlayerName;
	        labelEnemyName.text = pData.EnemyName;
	
	        foreach (FightClubBattleHeroEntity heroData in pData.GetSortedHeroList()) 
			{
	            UpdateItemData( heroData );
	        }
	
	        // Lays out the grid once, after the initial items are added.
	        gridPanel.Reposition();
	    }
	
	    /// <summary>
	    /// Repeats the name and hero refresh of InitHudData for each data change. A hero with an Id
	    /// not yet in the table gets a new item.
	    /// </summary>
	    void FightClubHudDataGetChanged(FightClubBattleHudData pData) 
		{
	        labelPlayerName.text = pData.PlayerName;
	        labelEnemyName.text = pData.EnemyName;
	
	        foreach (FightClubBattleHeroEntity heroData in pData.GetSortedHeroList()) 
			{
	            UpdateItemData(heroData);
	        }
	    }
	
	    void BattleDataGetChanged(BattleData pData) 
		{
	        // The team index is used as a key into BuildingData and as an index into BaseHpBars.
	        // BaseHpBars therefore needs at least TEAM_COUNT entries. A team missing from
	        // BuildingData keeps its previous bar value.
	        for (int i = 0; i < FightClubConsts.TEAM_COUNT; i++)
			{
	            if (pData.BuildingData.ContainsKey(i)) 
				{
	                float percent = pData.BuildingData[i].Health / pData.BuildingData[i].MaxHealth;
	                BaseHpBars[i].value = percent;
	            }
	        }
	    }
	
	    void UpdateItemData(FightClubBattleHeroEntity pData)
		{
	        // An existing entry is refreshed in place. A stored value that is not a
	        // FightClubDeployItem is skipped.
	        if(hashtableObject.Contains(pData.Id)) 
			{
	            FightClubDeployItem tObject = hashtableObject[pData.Id] as FightClubDeployItem;
	            if (tObject != null)
				{
	                tObject.InitData(pData);
	            }
	        } 
			else 
			{
	            // Without a prefab, no item is created for a new hero.
	            if (objectBattleHeroPrefab == null)
				{
	                return;
	            }
	
	            GameObject tBattleHeroObject = GameObject.Instantiate(objectBattleHeroPrefab) as GameObject;
	            // Parents the item under the grid and resets its local position and scale, so the
	            // grid controls where it appears.
	            tBattleHeroObject.transform.parent = gridPanel.transform;
	            tBattleHeroObject.transform.localPosition = Vector3.zero;
	            tBattleHeroObject.transform.localScale = Vector3.one;
	
	            FightClubDeployItem fightClubDeployItem = tBattleHeroObject.GetComponent<FightClubDeployItem>();
	            if (fightClubDeployItem != null)
				{
	                fightClubDeployItem.InitData(pData);
	                // Stored only when the prefab carries the component. Later updates for this Id
	                // then go through the refresh branch.
	                hashtableObject[pData.Id] = fightClubDeployItem;
	            }
	        }
	    }
	
	    public void ButtonEditSetupGetClick()
		{
	        // Only broadcasts the request. The deployment is cleared by whoever listens for
	        // CLEAR_DEPLOYMENT.
	        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.CLEAR_DEPLOYMENT");
	    }
	
	    public void ButtonEndingBattleGetClick()
		{
	        // Shares the timer's path, so repeated presses still send EXIT_BATTLE only once.
	        OnEndFightClubBattle();
	    }
	
	    public void ButtonStartGetClick()
		{
	        // Starts the battle early and skips the rest of the ready countdown.
	        OnStartFightClubBattle();
	    }
	} // FightClubBattleHud
}
