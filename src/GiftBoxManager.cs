/*
 * Keeps the gift box data (cash rewards and achievement-style extend tasks) in a shared
 * GiftBoxData container and keeps it in step with server and player state. The constructor builds
 * every entry from static game data, then subscribes to server messages, notifications, player
 * data changes and language changes. Each handler rewrites entries and calls NotifyChange so that
 * container listeners see the result. Cash reward status is decoded from a 32-bit bitfield sent in
 * role info and gain-cash-award replies, and task status comes from achievement messages. Reward
 * requests arrive as notifications and become server requests or further notifications, and a
 * building reward is claimed only after a matching create-building reply.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.Util;
using UnityEngine;
using JALVEDOR.SOP;


// This singleton class deals with all the management of GiftBox.
public class GiftBoxManager
{
    /// <summary>
    /// Might threshold checked in UpdateMightBasedCashReward; the rate prompt and cash reward 1 are
    /// only touched once the player's might is at least this value, for example 499 does nothing
    /// and 500 qualifies.
    /// </summary>
    public const int NEEDED_MIGHT_BEFORE_PROMPT_TO_RATE_APP = 500;

    /// <summary>
    /// Lazily filled by Instance or eagerly by Create; both paths build at most one manager, so the
    /// constructor's subscriptions are made once per instance.
    /// </summary>
    static GiftBoxManager instance = null;
    /// <summary>
    /// Container registered in DataCenter around giftBoxData; the UI observes it, so every mutation
    /// here is followed by NotifyChange to publish it.
    /// </summary>
    private JALVEDOR.DC.DataContainer<GiftBoxData> giftBoxDataContainer;
    /// <summary>
    /// Source of might and the cash reward bitfield read at init; its OnDataChanged event drives
    /// the might-based refresh.
    /// </summary>
    private JALVEDOR.DC.DataContainer<PlayerData> playerDataContainer;
    /// <summary>
    /// Hero data used only by the id 25 task checks for a freebie slot and free hero room.
    /// </summary>
    private JALVEDOR.DC.DataContainer<PlayerHeroData> playerDataHeroContainer;

    /// <summary>
    /// Pending building reward state: -1 means nothing is pending. OnGainBuilding sets it, a
    /// matching create-build reply consumes it, and a ghost-building cancel clears it.
    /// </summary>
    private int gainBuildingTaskID = -1;
    private int gainBuildingID = -1;

    /// <summary>
    /// The same object passed to CreateData, so changes made through this property and through
    /// giftBoxDataContainer.Data reach one shared instance.
    /// </summary>
    private GiftBoxData giftBoxData { get; set; }

    //property
    public static GiftBoxManager Instance
    {
        // Creates the manager on first access, which also runs the constructor's DataCenter
        // lookups, so PlayerData and PlayerHeroData must already be registered by then.
        get
        {
            if (instance == null)
            {
                instance = new GiftBoxManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Eager variant of Instance for callers that want the subscriptions in place before anything
    /// reads the manager; a second call does nothing.
    /// </summary>
    public static void Create()
    {
        if (instance == null)
        {
            instance = new GiftBoxManager();
        }
    }


	/// <summary>
	/// The order matters here: PlayerData must be fetched before InitGiftBoxData, because
	/// InitCashRewardData reads its CashRewardInfo, and the container must exist before init
	/// because the init methods write through giftBoxDataContainer.Data.
	/// </summary>
	GiftBoxManager ()
	{
		//init

        playerDataHeroContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");

        // The OnDataChanged subscription on the next line throws if this lookup returns null, so
        // the player data container must be created before this manager.
        playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
        playerDataContainer.OnDataChanged += OnPlayerDataChanged;

        // A language change rebuilds every entry so that the texts fetched through TextHelper are
        // refetched in the new language.
        SettingServices.Instance.OnLanguageChange += OnLanguageChangeHandler;

        giftBoxData = new GiftBoxData();
        // Registers giftBoxData under a fixed key; the UI side reads the gift box through this
        // container rather than through the manager.
        giftBoxDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.GiftBoxData", giftBoxData);

        // Builds the entries from static config and the current bitfield before any server message
        // can arrive, so handlers always find the ids they look up.
        InitGiftBoxData();

        // Server Delegate
        ZenriTiaServerConnection conn = ZenriTiaServerConnection.Instance;
        // Role info carries both the cash reward bitfield and battle power; it is the main
        // server-side refresh of the gift box.
        conn.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
        // The reply to both GainCashReward and CompletedCashReward requests carries a fresh
        // bitfield that is decoded again.
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_GAINCASHAWARD>(OnMessageReceived_MSG_RESP_GAINCASHAWARD, ZenriTiaServerConnection.StateGame);
        // Full achievement list; fills the level, count and flag state of each configured task.
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO, ZenriTiaServerConnection.StateGame);
        // Single-task update with the same fields as the full list, applied to one task.
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT, ZenriTiaServerConnection.StateGame);
        // Used only to detect that the building requested by OnGainBuilding was created, which
        // then triggers the achievement award request.
        conn.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD, ZenriTiaServerConnection.StateGame);


        // Notification Delegate
        //GIFTBOX_REQUEST_REWARD_FIVE_STAR 在SOP处理
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", OnRequestReward);
        // Carries a task id and a building id; see OnGainBuilding for the two-step claim it
        // starts.
        NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_GAIN_BUILDING", OnGainBuilding);

        // Only a successful bind has an effect; it completes cash reward 6.
        NotificationCenter.Instance.AddListener<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", OnAccountBindResult);
        // Five-star rating finished elsewhere; completes cash reward 1.
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_RESPONSE_REWARD_FIVE_STAR", OnCashRewardFiveStarResponse);
        // Cancelling the ghost building drops any pending building reward so a later unrelated
        // build does not claim it.
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING", OnCancelBuilding);
    }

	/// <summary>
	/// Finalizer that detaches the player data, language, server message and notification handlers
	/// the constructor attached, so the manager stops receiving callbacks once it is collected.
	/// </summary>
	~GiftBoxManager ()
	{
        if (playerDataContainer != null)
        {
            playerDataContainer.OnDataChanged -= OnPlayerDataChanged;
            playerDataContainer = null;
        }

        // SettingServices may already be gone during shutdown, so its instance is checked before
        // unsubscribing.
        if (SettingServices.Instance != null)
        {
            SettingServices.Instance.OnLanguageChange -= OnLanguageChangeHandler;
        }

        ZenriTiaServerConnection conn = ZenriTiaServerConnection.Instance;
        conn.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
        conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_GAINCASHAWARD>(OnMessageReceived_MSG_RESP_GAINCASHAWARD);
        conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO);
        conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT);
        conn.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);

        NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", OnRequestReward);
        NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_GAIN_BUILDING", OnGainBuilding);
        NotificationCenter.Instance.RemoveListener<bool>("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_BIND_RESULT", OnAccountBindResult);
        NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Building.DO_CANCEL_GHOST_BUILDING", OnCancelBuilding);
    }


    /// <summary>
    /// A failed bind changes nothing; a successful one sends a type 0 cash award request for id 6.
    /// </summary>
    private void OnAccountBindResult(bool pSuccessful)
    {
        if (!pSuccessful)
        {
            return;
        }

        int id = 6;
        this.CompletedCashReward(id);
    }


    #region common ui

    /// <summary>
    /// Resets the gift box to its freshly built state: clears the shared data, then rebuilds
    /// entries from static config and the player's current CashRewardInfo, without re-requesting
    /// anything from the server.
    /// </summary>
    public void Clear()
    {
        this.giftBoxData.Clear();
        this.InitGiftBoxData();
    }


    /// <summary>
    /// Sends the type 0 (completed) cash award request for id 1; the resulting
    /// MSG_RESP_GAINCASHAWARD updates the displayed status.
    /// </summary>
    private void OnCashRewardFiveStarResponse()
    {
        this.DebugLog("######## OnCashRewardFiveStarResponse");
        int id = 1;
        this.CompletedCashReward(id);
    }

    /// <summary>
    /// The argument is not read; might is taken from the container itself and drives both the task
    /// targets and the rate prompt check.
    /// </summary>
    private void OnPlayerDataChanged(PlayerData playerData)
    {
		//Task Might 变了后自动触发更新
        this.UpdateMightBasedTasks(playerDataContainer.Data.Might);
        this.UpdateMightBasedCashReward(playerDataContainer.Data.Might);
    }

    /// <summary>
    /// Rebuilds every entry from scratch, which also recomputes statuses from playerData's
    /// CashRewardInfo, not from any newer server bitfield.
    /// </summary>
    private void OnLanguageChangeHandler()
    {
        this.InitGiftBoxData();
    }

    #endregion




    #region net message handler

    /// <summary>
    /// Role info can arrive for other players as well, so only messages whose UserId matches the
    /// logged-in user are applied.
    /// </summary>
    void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
    {
        // 只接受自己角色的数据
        MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
        if (msg.UserId != AuthManager.Instance.UserID)
        {
            return;
        }

        // Rewards are decoded first, then might-based task targets, and only then the count of
        // claimable items, because the count reads the statuses just written.
        uint mightValue = msg.BattlePower;
        uint rewardValue = msg.CashRewardInfo;
        this.InitRewardDataFromServer(rewardValue);
        this.UpdateMightBasedTasks(mightValue);
        this.CheckNewGiftBoxDataCanGain();
    }

    /// <summary>
    /// Thin wrapper that decodes the role info bitfield through UpdateCashReward.
    /// </summary>
    void InitRewardDataFromServer(uint pRwardValue)
    {
        this.UpdateCashReward(pRwardValue);
    }

    /// <summary>
    /// Handles cash reward 1 once might reaches the threshold. With status None it either shows the
    /// entry straight away, when the rate prompt was already shown on this device, or sets it to
    /// UnCompletely and schedules the prompt. With status UnClaimed it makes the entry visible
    /// once. Statuses other than None and UnClaimed are left untouched.
    /// </summary>
    void UpdateMightBasedCashReward(uint pMightValue)
    {
        if (pMightValue >= GiftBoxManager.NEEDED_MIGHT_BEFORE_PROMPT_TO_RATE_APP && SopGameProperty.Instance.IsRateShowFlag)
        {
            CashRewardSharedData sData = this.giftBoxData.GetCashRewardSharedDataById(1);
            if (sData.Status == GiftBoxDataStatus.None)
            {
                // check if already prompt before
                string rateUsPrefKey = GetRateAppPlayerPrefKey();
                // The PlayerPrefs key is per Jalvedor id, so another account on the same device
                // still gets its own prompt.
                if (PlayerPrefs.HasKey(rateUsPrefKey))
                {
                    // already prompted to rate the game before
                    sData.IsVisible = true;
                    sData.Status = GiftBoxDataStatus.UnCompletely;
                    this.giftBoxData.UpdateCashRewardSharedData(sData);
                    this.giftBoxDataContainer.NotifyChange();
                }
                else
                {
                    sData.Status = GiftBoxDataStatus.UnCompletely;
                    MonoBehaviourUtility.Instance.StartCoroutine(ShowRatingPopupWhenLoadingFinished());
                }
            }
            else if (sData.Status == GiftBoxDataStatus.UnClaimed)
            {
                // Once the entry is visible it is left as it is, so repeated might changes or
                // reconnects do not reset it to UnCompletely.
                if (sData.IsVisible)
                {
                    // 显示了，不再重新显示，防止在Rate app后重连数据显示
                    return;
                }
                sData.IsVisible = true;
                sData.Status = GiftBoxDataStatus.UnCompletely;
                this.giftBoxData.UpdateCashRewardSharedData(sData);
                this.giftBoxDataContainer.NotifyChange();
            }
        }
    }

    /// <summary>
    /// Builds the per-account PlayerPrefs key that records that the rate prompt was shown.
    /// </summary>
    private static string GetRateAppPlayerPrefKey()
    {
        string rateUsPrefKey = "RateApp" + AuthManager.Instance.JalvedorId;
        return rateUsPrefKey;
    }

    /// <summary>
    /// Coroutine on the shared MonoBehaviourUtility: it polls each end of frame until no dialogs
    /// are loaded, so the prompt does not open over a loading or open window. It then shows the
    /// prompt and saves the key at once, so the prompt counts as shown whether the player confirms
    /// or cancels.
    /// </summary>
    System.Collections.IEnumerator ShowRatingPopupWhenLoadingFinished()
    {
        while (WindowManager.Instance.GetLoadedDialogsCount() > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        PromptPopup.OpenWindow(TextHelper.GetText(68),
            TextHelper.GetText(1961), TextHelper.GetText(1),
            OnRateGameConfirm, OnRateGameCancel);

        string rateUsPrefKey = GetRateAppPlayerPrefKey();
        PlayerPrefs.SetString(rateUsPrefKey, "1");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Closes the prompt only; the reward entry stays as it was.
    /// </summary>
    void OnRateGameCancel()
    {
        WindowManager.Instance.PopDialog();
    }

    /// <summary>
    /// Closes the prompt and hands off to SopManager to open the rating flow.
    /// </summary>
    void OnRateGameConfirm()
    {
        WindowManager.Instance.PopDialog();
        SopManager.Instance.RateApplication();
    }


    /// <summary>
    /// Only tasks 23 and 24 have might-based targets: each level's MaxNum becomes its configured
    /// Num times might. For example Num 2 with might 500 gives a MaxNum of 1000. Other task ids are
    /// skipped by the switch.
    /// </summary>
    void UpdateMightBasedTasks(uint pMightValue)
    {
        // 刷新需要实力值计算的任务的完成数值
        Dictionary<int, JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData> mapData = this.giftBoxDataContainer.Data.GetExtendTaskSharedDataMap();
        // Keys are copied into a list because the entries are rewritten through
        // UpdateExtendTaskSharedData while being iterated.
        List<int> mapKeyList = new List<int>(mapData.Keys);
        for (int i = 0; i < mapKeyList.Count; i++)
        {
            int key = mapKeyList[i];
            switch (key)
            {
                case 23:
                case 24:
                    break;
                default:
                    continue;
            }
            JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData tempData = this.giftBoxData.GetExtendTaskSharedDataById(key);
            List<JALVEDOR.ZenriTia.SharedData.TaskLevelInfo> infoList = tempData.GetTaskLevelInfoList();
            for (int j = 0; j < infoList.Count; j++)
            {
                JALVEDOR.ZenriTia.SharedData.TaskLevelInfo emtInfo = infoList[j];
                if (emtInfo != null)
                {
                    // Might is a uint cast to int before multiplying, so the product is computed
                    // in int arithmetic.
                    emtInfo.MaxNum = emtInfo.Num * (int)pMightValue;
                    tempData.UpdateCurrentLevelInfo(emtInfo);
                }
            }
            this.giftBoxData.UpdateExtendTaskSharedData(tempData);
        }
        this.giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Counts what the player can claim now and stores it through UpdateNewDataNeedClaim. Each task
    /// counts when IsEnable is set, which the achievement handlers set for complete but ungained
    /// tasks, and each cash reward counts when its status is UnClaimed. For example, two such tasks
    /// and one unclaimed reward give 3.
    /// </summary>
    void CheckNewGiftBoxDataCanGain()
    {
        // 1.扩展任务
        Dictionary<int, JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData> mapData = this.giftBoxDataContainer.Data.GetExtendTaskSharedDataMap();
        List<int> mapKeyList = new List<int>(mapData.Keys);
        int idx = 0;
        for (int i = 0; i < mapKeyList.Count; i++)
        {
            int key = mapKeyList[i];
            JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData tempData = this.giftBoxData.GetExtendTaskSharedDataById(key);
            if (tempData.IsEnable)
            {
                idx++;
            }
        }
        Dictionary<int, JALVEDOR.ZenriTia.SharedData.CashRewardSharedData> cashRewardDataMap = this.giftBoxDataContainer.Data.GetCashRewardSharedDataMap();
        mapKeyList = new List<int>(cashRewardDataMap.Keys);
        for (int i = 0; i < mapKeyList.Count; i++)
        {
            int key = mapKeyList[i];
            JALVEDOR.ZenriTia.SharedData.CashRewardSharedData tempData = cashRewardDataMap[key];
            // Null entries in the cash reward map are skipped instead of counted.
            if(tempData == null)
                continue;
            if(tempData.Status == GiftBoxDataStatus.UnClaimed)
            {
                idx ++;
            }
        }
        this.giftBoxData.UpdateNewDataNeedClaim(idx);
        this.giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Applies a single task update only if the task exists in the config-built map; unknown ids
    /// are ignored, but the claimable count is still recomputed.
    /// </summary>
    void OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT(IMessage pMsg)
    {
        MSG_RESP_UPDATEACHIEVEMENT msg = NetMsg.Cast<MSG_RESP_UPDATEACHIEVEMENT>(pMsg);
        if (this.giftBoxData.CheckHasTask(msg.Data.TaskId))
        {
            JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData tempData = this.giftBoxData.GetExtendTaskSharedDataById(msg.Data.TaskId);
            tempData.Num = (int)msg.Data.Num;
            tempData.LevelId = msg.Data.LevelId;
            tempData.CompleteFlag = msg.Data.CompleteFlag;
            tempData.GainFlag = msg.Data.GainFlag;
            // Enabled means complete but not yet gained; for example CompleteFlag 1 with GainFlag
            // 0 gives true, and GainFlag 1 gives false.
            tempData.IsEnable = tempData.CompleteFlag == 1 && tempData.GainFlag == 0 ? true : false;

			// Status is only rewritten for complete tasks; an incomplete task keeps whatever
			// status it had.
			if( tempData.CompleteFlag == 1 )
			{
				tempData.Status = tempData.GainFlag == 1 ? GiftBoxDataStatus.Claimed : GiftBoxDataStatus.UnClaimed;
			}

            this.giftBoxData.UpdateExtendTaskSharedData(tempData);
        }
        this.CheckNewGiftBoxDataCanGain();
        this.giftBoxDataContainer.NotifyChange();
    }
    /// <summary>
    /// Second half of the building reward flow: when the created building matches the pending one,
    /// the award for the stored task is requested and both ids go back to -1, so one build claims
    /// once.
    /// </summary>
    void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMsg)
    {
        MSG_RESP_CREATEBUILD msg = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMsg);
        if (this.gainBuildingTaskID != -1 && this.gainBuildingID != -1 && msg.BuildingId == this.gainBuildingID)
        {
            this.GainAchievementAward(gainBuildingTaskID);
            this.gainBuildingTaskID = -1;
            this.gainBuildingID = -1;
        }
    }
    /// <summary>
    /// Clearing both ids means a later create-build reply cannot match.
    /// </summary>
    void OnCancelBuilding()
    {
        this.gainBuildingTaskID = -1;
        this.gainBuildingID = -1;
    }

    /// <summary>
    /// Applies the full achievement list. For each known task it copies the server counters,
    /// recomputes the might-based target for tasks 23 and 24, caps Num at a nonzero MaxNum, and
    /// flags hero and building reward display. It then derives IsEnable and Status in the same way
    /// as the single-task handler, except that incomplete tasks get their status from
    /// CheckTaskStatus.
    /// </summary>
    void OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO(IMessage pMessage)
    {
        MSG_RESP_ACHIEVEMENTINFO msg = NetMsg.Cast<MSG_RESP_ACHIEVEMENTINFO>(pMessage);
        this.DebugLog("######## OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO Received in giftboxManager!  :" + msg.DataLen);
        for (int i = 0; i < msg.DataLen; i++)
        {
            this.DebugLog("########task id  :" + msg.Data[i].TaskId);
            if (this.giftBoxData.CheckHasTask(msg.Data[i].TaskId))
            {
                JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData tempData = this.giftBoxData.GetExtendTaskSharedDataById(msg.Data[i].TaskId);
                tempData.Num = (int)msg.Data[i].Num;
                tempData.LevelId = msg.Data[i].LevelId;
                tempData.CompleteFlag = msg.Data[i].CompleteFlag;
                tempData.GainFlag = msg.Data[i].GainFlag;

                // The current level info depends on LevelId, so it is fetched after LevelId has
                // been copied from the message.
                JALVEDOR.ZenriTia.SharedData.TaskLevelInfo emtInfo = tempData.GetCurrentLevelInfo();

                if (emtInfo != null)
                {
                    if ((tempData.Id == 23) ||
                        (tempData.Id == 24))
                    {
                        emtInfo.MaxNum = emtInfo.Num * (int)playerDataContainer.Data.Might;
                    }
                    // A MaxNum of 0 marks a level without a numeric target (building levels are
                    // built with 0), so no cap is applied; otherwise, for example, Num 1200 with
                    // MaxNum 1000 shows 1000.
                    if (tempData.Num > emtInfo.MaxNum && emtInfo.MaxNum != 0)
                    {
                        tempData.Num = emtInfo.MaxNum;
                    }
                    if (emtInfo.SkillID != 0)
                    {
                        emtInfo.IsShowHero = true;
                    }
                    if (emtInfo.RewardBuildingID != 0)
                    {
                        emtInfo.IsShowRewardBuilding = true;
                    }
                    tempData.UpdateCurrentLevelInfo(emtInfo);
                }

                tempData.IsEnable = tempData.CompleteFlag == 1 && tempData.GainFlag == 0 ? true : false;

                if( tempData.CompleteFlag == 1 )
                {
                    tempData.Status = tempData.GainFlag == 1 ? GiftBoxDataStatus.Claimed : GiftBoxDataStatus.UnClaimed;
                }
                else
                {
                    tempData.Status = CheckTaskStatus(tempData);
                }

                this.giftBoxData.UpdateExtendTaskSharedData(tempData);

                DebugLog("enable:" + tempData.IsEnable + "id:" + tempData.Id + "completeflag:" + tempData.CompleteFlag + "GainFlag:" + tempData.GainFlag + " : levelid:" + msg.Data[i].LevelId + " max num:" + (emtInfo != null ? emtInfo.MaxNum.ToString() : "null") + "levelid:" + tempData.LevelId + "might" + playerDataContainer.Data.Might);
                this.giftBoxData.UpdateExtendTaskSharedData(tempData);
            }
        }
        this.CheckNewGiftBoxDataCanGain();
        this.giftBoxDataContainer.NotifyChange();
    }

    /// <summary>
    /// Returns UnCompletely whatever task it is given.
    /// </summary>
    private GiftBoxDataStatus CheckTaskStatus(ExtendTaskSharedData pData)
    {
        GiftBoxDataStatus tempStatus = GiftBoxDataStatus.UnCompletely;
        return tempStatus;
    }

    /// <summary>
    /// The reply carries the updated bitfield; every cash reward is re-decoded and the claimable
    /// count is recomputed.
    /// </summary>
    void OnMessageReceived_MSG_RESP_GAINCASHAWARD(IMessage pMessage)
    {
        MSG_RESP_GAINCASHAWARD msg = NetMsg.Cast<MSG_RESP_GAINCASHAWARD>(pMessage);
        this.DebugLog("######## OnMessageReceived_MSG_RESP_GAINCASHAWARD Received in giftboxManager!  :" + msg.CashRewardInfo);
        this.UpdateCashReward(msg.CashRewardInfo);
        this.CheckNewGiftBoxDataCanGain();
    }


    /// <summary>
    /// Entry point for claiming a task reward, used by reward requests and by the building reward
    /// flow.
    /// </summary>
    void GainAchievementAward(int taskId)
    {
        this.RequestGainAchievementAward(taskId);
    }
    void RequestGainAchievementAward(int pId)
    {
        MSG_REQUEST_GAINACHIEVEMENTAWARD msg = MsgFactory.Create<MSG_REQUEST_GAINACHIEVEMENTAWARD>();
        msg.TaskId = pId;
        ZenriTiaServerConnection.Instance.SendMessage(msg);

    }
    /// <summary>
    /// Narrowing to byte keeps the low 8 bits of the id. The type separates the two kinds of
    /// request: GainCashReward sends 1 and CompletedCashReward sends 0.
    /// </summary>
    void RequesGainCashAward(byte pId, byte pType)
    {
        this.DebugLog("RequesGainCashAward:" + pId + " type;" + pType);
        MSG_REQUEST_GAINCASHAWARD msg = MsgFactory.Create<MSG_REQUEST_GAINCASHAWARD>();
        msg.Id = pId;
        msg.Type = pType;
        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }
    void GainCashReward(int pId)
    {
        this.RequesGainCashAward((byte)pId, 1);
    }
    void CompletedCashReward(int pId)
    {
        this.RequesGainCashAward((byte)pId, 0);
    }

    /// <summary>
    /// Routes a reward request by id. An id may be both a cash reward and a task, in which case
    /// both paths run. Ids that are neither are ignored.
    /// </summary>
    void OnRequestReward(int pId)
    {
        int id = pId;
        bool isTask = false;
        bool isCashReward = false;
        if (this.giftBoxDataContainer.Data.CheckHasTask(id))
        {
            isTask = true;
        }

        if (this.giftBoxDataContainer.Data.CheckHasReward(id))
        {
            isCashReward = true;
        }

        if (!isTask && !isCashReward)
        {
            return;
        }


        if (isCashReward)
        {
            CashRewardSharedData sharedData = this.giftBoxDataContainer.Data.GetCashRewardSharedDataById(id);
            GiftBoxDataStatus cashRewardStatus = sharedData.Status;
            SopDebugLog.Log("GainCashReward id:" + id + "status:" + cashRewardStatus);
            // Claimed rewards and statuses outside these three get no cash action here.
            if (cashRewardStatus == GiftBoxDataStatus.UnClaimed ||
                cashRewardStatus == GiftBoxDataStatus.None ||
                cashRewardStatus == GiftBoxDataStatus.UnCompletely)
            {
                // facebook bind id 不需要SOP检查
                if (id == 6 && cashRewardStatus != GiftBoxDataStatus.None)
                {
                    this.GainCashReward(id);
                    return;
                }

                // Any UnCompletely reward other than ids 1, 3, 4 and 7 gets a type 1 request, and
                // the id-specific branches below are skipped. There is no return here, so if the
                // id is also a task the task path below still runs.
                if(cashRewardStatus == GiftBoxDataStatus.UnCompletely && id != 3 && id != 4 && id != 1 && id != 7)
                {
                    this.GainCashReward(id);
                }
                else if (id == 2)
                {
                    // Id 2 with status None opens the gold purchase flow through a notification
                    // instead of claiming; with UnClaimed it is claimed with type 1.
                    if (cashRewardStatus == GiftBoxDataStatus.None)
                    {
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_BUY_GOLD");
                        return;
                    }
                    else
                    {
                        this.GainCashReward(id);
                        return;
                    }
                }
                else if (id == 0)
                {
                    // Reached for id 0 only with status None or UnClaimed, because UnCompletely
                    // was taken by the first branch; it sends a type 0 request.
                    this.CompletedCashReward(id);
                    return;
                }
                else if (id == 1)
                {
                    // Id 1 needs the rating step before it can be claimed, so None and
                    // UnCompletely start the five-star flow and UnClaimed claims it.
                    if (cashRewardStatus == GiftBoxDataStatus.None || cashRewardStatus == GiftBoxDataStatus.UnCompletely)
                    {
						NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FIVE_STAR");
                        return;
                    }
                    else
                    {
                        GainCashReward(id);
                        return;
                    }
                }
                else if (id == 3)
                {
                    // Id 3 is always handed to the free gold flow rather than claimed here.
                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_FREE_GOLD");
                    return;
                }
                else if (id == 5)
                {
                    // 关联Google账号完成就发送奖励
                    this.CompletedCashReward(id);
                }
                else if (id == 6)
                {
                    // 绑定平台账号
                    if (cashRewardStatus == GiftBoxDataStatus.None)
                    {
                        // Id 6 reaches this point only with status None, because other statuses
                        // returned above, so the notification is always sent.
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT");
                        return;
                    }
                    else
                    {
                        GainCashReward(id);
                        return;
                    }
                }
                else if (id == 7)
                {
                    // 杀毒软件奖励
                    NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD_ITEM", id);
                    return;
                }
                else if(id == 8)
                {
                    //不再支持聊天评价功能
                    return;
                }
                else
                {
                    // Remaining ids, for example id 4 or an unlisted id with status None or
                    // UnClaimed, send a type 0 request.
                    this.CompletedCashReward(id);
                }
            }
        }


        if(isTask)
        {
            // Task 25 needs a freebie hero slot and room for one more hero; failing either check
            // shows a message and sends no request.
            if(id == 25)
            {
                if(!HasBarBuilding())
                {
                    string content = TextHelper.GetText(1874);
                    OverScreenText.Push(content, OverScreenText.Intention.Notice);
                    return;
                }
              
                if(!HasRoomFor(1))
                {
                    int textIndex = UIUtil.GetTextIndexForNotEnoughHeroSlots();
                    string msg = TextHelper.GetText(textIndex);
                    OverScreenText.Push(msg, OverScreenText.Intention.Error);
                    return;
                }
            }
            this.GainAchievementAward(id);
        }
    }
    /// <summary>
    /// First half of the building reward flow: the task and building ids are stored, open dialogs
    /// are closed, and a ghost building is requested. The award is requested only when
    /// MSG_RESP_CREATEBUILD reports that same building, and a cancel clears the pending ids.
    /// </summary>
    void OnGainBuilding(int pTaskId, int pBuildingID)
    {
        this.gainBuildingTaskID = pTaskId;
        this.gainBuildingID = pBuildingID;
        //刚开始使用新手引导时存在有弹出弹出界面的情况，需要关闭界面才建筑
        WindowManager.Instance.PopAllDialogs();

        // Sets the static useGems flag to false before the ghost building is created.
        TargetFollowingBuildButtons.useGems = false;
        NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING", pBuildingID);
    }
    /// <summary>
    /// True when the hero data reports at least one freebie hero slot.
    /// </summary>
    bool HasBarBuilding()
    {
        return playerDataHeroContainer.Data.GetFreebieHeroSlotCount() == 0 ? false : true;
    }
    /// <summary>
    /// Compares heroes plus the addition with the usable slots; for example 9 heroes plus 1 with 10
    /// usable slots gives 10 &lt;= 10, which fits, while 10 heroes plus 1 does not.
    /// </summary>
    bool HasRoomFor(int pAdd)
    {

        int currentHeroNum = playerDataHeroContainer.Data.GetHeroCount(); // Hero & Mercenary
        int currentUsableNum = playerDataHeroContainer.Data.GetCurrentUsableHeroSlotCount();
        return currentHeroNum + pAdd <= currentUsableNum;
    }

    #endregion

    #region init GiftBox info

    /// <summary>
    /// Re-decodes every existing cash reward from the server bitfield, refreshes its labels, and
    /// then applies per-id overrides: id 6 is completed automatically when already bound, and ids 4
    /// and 3 are reset to None on every call.
    /// </summary>
    void UpdateCashReward(uint pReward)
    {
        Dictionary<int, JALVEDOR.ZenriTia.SharedData.CashRewardSharedData> cashRewardDataMap = this.giftBoxDataContainer.Data.GetCashRewardSharedDataMap();
        List<int> mapKeyList = new List<int>(cashRewardDataMap.Keys);
        for (int i = 0; i < mapKeyList.Count; i++)
        {
            int key = mapKeyList[i];
            JALVEDOR.ZenriTia.SharedData.CashRewardSharedData tempData = cashRewardDataMap[key];
            if(tempData == null)
                continue;
            // Status is derived from the bitfield alone, so any local status change made before
            // this call is overwritten here.
            tempData.Status = GetCashRewardStatus((byte)tempData.Id, pReward);
            GetCashRewardTextContext(tempData.RewardAmount, tempData.Status, tempData.Id, out tempData.CompletedLabel, out tempData.RewardImage, out tempData.RewardLabel);
            tempData.ButtonTitle = tempData.RewardLabel;

            if (tempData.Status == GiftBoxDataStatus.UnClaimed)
            {
                tempData.IsEnable = true;
            }

            // When the account is already bound, an unfinished id 6 sends a type 0 request instead
            // of waiting for the player. Otherwise it stays enabled and is shown as None.
            if (tempData.Status == GiftBoxDataStatus.UnCompletely && tempData.Id == 6)
            {
                if (AuthManager.Instance.IsBinded)
                {
                    //自动完成绑定facebook奖励
                    this.CompletedCashReward(tempData.Id);
                }
                else
                {
                    tempData.IsEnable = true;
                    if (tempData.Status != GiftBoxDataStatus.UnClaimed && tempData.Status != GiftBoxDataStatus.Claimed)
                    {
                        tempData.Status = GiftBoxDataStatus.None;
                    }
                }
            }

            // Id 4 is forced to None and hidden whatever the bitfield says.
            if (tempData.Id == 4)
            {
                //绑定Email奖励
                tempData.IsEnable = true;
                tempData.Status = GiftBoxDataStatus.None;
                tempData.IsVisible = false;
            }
            //优惠券
            if (tempData.Id == 3&& SopGameProperty.Instance.IsOfferShowFlag)
            {
                tempData.IsEnable = true;
                tempData.Status = GiftBoxDataStatus.None;
            }
            // Writes the entry back by id so that the container holds the updated values.
            this.giftBoxDataContainer.Data.UpdateCashRewardSharedData(tempData);
        }
        this.giftBoxDataContainer.NotifyChange();
    }



    // 初始化GiftBox提现
    void InitCashRewardData()
    {
        // The bitfield comes from the player data known at init time; role info later replaces
        // these statuses through UpdateCashReward.
        uint cashRewardInfo = playerDataContainer.Data.CashRewardInfo;

        Dictionary<int, JALVEDOR.ZenriTia.Data.CashRewardData> cashRewardDataMap = GameData.Instance.CashRewardData.GetDataMap();
        foreach (JALVEDOR.ZenriTia.Data.CashRewardData kvp in cashRewardDataMap.Values)
        {
            CashRewardSharedData tempCashReward = new CashRewardSharedData();
            // With the rate flag off, reward 1 gets no entry at all, so later lookups of id 1
            // depend on that flag.
            if (kvp.ID == 1)
            {
                if (!SopGameProperty.Instance.IsRateShowFlag)
                {
                    //不显示评价ICON
                    continue;
                }
                tempCashReward.IsVisible = false;
                tempCashReward.IsEnable = true;
            }
            // Offer reward 3 is shown and enabled only while the offer flag is on.
            if (kvp.ID == 3)
            {
                tempCashReward.IsVisible = SopGameProperty.Instance.IsOfferShowFlag;
                tempCashReward.IsEnable = SopGameProperty.Instance.IsOfferShowFlag;
            }

            if (kvp.ID == 7)
            {
                tempCashReward.IsVisible = true;
                tempCashReward.IsEnable = true;
            }
            tempCashReward.ButtonTitle = this.GetTextContext(34048);
            tempCashReward.Id = kvp.ID;
            tempCashReward.NameID = kvp.NameId;
            tempCashReward.ImageIcon = kvp.ImageIcon;
            tempCashReward.Comment = GetTextContext((int)tempCashReward.NameID);
            tempCashReward.RewardAmount = kvp.Cash;
            // The id is narrowed to byte for decoding; ids above 15 decode as None.
            tempCashReward.Status = GetCashRewardStatus((byte)tempCashReward.Id, cashRewardInfo);
            tempCashReward.Type = GiftBoxDataType.CashReward;
            GetCashRewardTextContext(tempCashReward.RewardAmount, tempCashReward.Status, tempCashReward.Id, out tempCashReward.CompletedLabel, out tempCashReward.RewardImage, out tempCashReward.RewardLabel);
            this.giftBoxDataContainer.Data.UpdateCashRewardSharedData(tempCashReward);
        }
    }

    /// <summary>
    /// Looks up localized text by id through TextHelper.
    /// </summary>
    string GetTextContext(int pId)
    {
        return TextHelper.GetText(pId);
    }

    // 初始化GiftBox扩展任务
    void InitExtendTaskData()
    {
        //从配置文件中load需要显示的任务list，对应login server的 t_achievement表中 hide == 1
        Dictionary<int, BaseAchievementData> achievementDataMap = GameData.Instance.AchievementData.GetAchievementDataMap();
        foreach (BaseAchievementData kvp in achievementDataMap.Values)
        {
            // show it
            if (kvp.Hide != "1")
            {
                continue;
            }
            JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData tempTask = new JALVEDOR.ZenriTia.SharedData.ExtendTaskSharedData();
            tempTask.ButtonTitle = this.GetTextContext(34049);
            tempTask.NameID = (uint)kvp.NameId;
            tempTask.Name = this.GetTextContext(kvp.NameId);
            tempTask.MaxLevel = 0;
            tempTask.HideID = kvp.Hide;
            tempTask.Icon = kvp.ImageIcon;
            tempTask.Id = kvp.KindId;

            // building
            List<BuildingAchievementLevelData> buildingAchvLevelDataList = GameData.Instance.AchievementData.GetBuildingAchievementLevelDataList(kvp);
            if (buildingAchvLevelDataList.Count > 0)
            {
                for (int i = 0; i < buildingAchvLevelDataList.Count; i++)
                {
                    JALVEDOR.ZenriTia.SharedData.TaskLevelInfo tempAchvLeveInfo = new JALVEDOR.ZenriTia.SharedData.TaskLevelInfo();
                    tempAchvLeveInfo.BuildID = buildingAchvLevelDataList[i].BuildId;
                    tempAchvLeveInfo.BuildLevel = buildingAchvLevelDataList[i].BuildLevel;
                    tempAchvLeveInfo.SkillID = 0;
                    tempAchvLeveInfo.RewardAmount = buildingAchvLevelDataList[i].Reward.Amount;
                    // Building levels show the star icon for Cash rewards and the gold icon for
                    // any other currency.
                    if (buildingAchvLevelDataList[i].Reward.Currency == JALVEDOR.ZenriTia.Data.AchievementReward.CurrencyType.Cash)
                    {
                        tempAchvLeveInfo.RewardIcon = "icon_star_full";
                    }
                    else
                    {
                        tempAchvLeveInfo.RewardIcon = "icon_gold";
                    }
                    tempAchvLeveInfo.FightingPower = 0;
                    tempAchvLeveInfo.MaxNum = 0;
                    tempAchvLeveInfo.CommentID = buildingAchvLevelDataList[i].TextId;
                    tempAchvLeveInfo.Comment = GetTextContext((int)tempAchvLeveInfo.CommentID);
                    tempTask.MaxLevel++;
                    tempTask.AddLevelInfoItem(tempAchvLeveInfo);
                }
            }

            List<ValueAchievementLevelData> valueAchvLevelDataList = GameData.Instance.AchievementData.GetValueAchievementLevelDataList(kvp);
            if (valueAchvLevelDataList.Count > 0)
            {
                for (int i = 0; i < valueAchvLevelDataList.Count; i++)
                {
                    JALVEDOR.ZenriTia.SharedData.TaskLevelInfo tempAchvLeveInfo = new JALVEDOR.ZenriTia.SharedData.TaskLevelInfo();
                    tempAchvLeveInfo.BuildID = 0;
                    tempAchvLeveInfo.BuildLevel = 0;
                    tempAchvLeveInfo.SkillID = valueAchvLevelDataList[i].SkillId;
                    tempAchvLeveInfo.RewardBuildingID = valueAchvLevelDataList[i].RewardBuildingID;
                    tempAchvLeveInfo.RewardAmount = valueAchvLevelDataList[i].Reward.Amount;
                    // Value levels choose the Honor, then Shard, then gold icon, so any currency
                    // other than Honor and Shard shows gold.
                    if (valueAchvLevelDataList[i].Reward.Currency == JALVEDOR.ZenriTia.Data.AchievementReward.CurrencyType.Honor)
                    {
                        tempAchvLeveInfo.RewardIcon = "icon_streetcred";
                    }
                    else if (valueAchvLevelDataList[i].Reward.Currency == JALVEDOR.ZenriTia.Data.AchievementReward.CurrencyType.Shard)
                    {
                        tempAchvLeveInfo.RewardIcon = "icon_bossgem";
                    }
                    else
                    {
                        tempAchvLeveInfo.RewardIcon = "icon_gold";
                    }
                    tempAchvLeveInfo.FightingPower = 0;
                    tempAchvLeveInfo.Num = valueAchvLevelDataList[i].AchievedValue;
                    tempAchvLeveInfo.MaxNum = tempAchvLeveInfo.Num;
                    tempAchvLeveInfo.CommentID = valueAchvLevelDataList[i].TextId;
                    tempAchvLeveInfo.Comment = GetTextContext((int)tempAchvLeveInfo.CommentID);
                    tempAchvLeveInfo.Icon = string.Empty;
                    tempTask.MaxLevel++;
                    if (tempAchvLeveInfo.SkillID != 0)
                    {
                        HeroData tempData = GameData.Instance.HeroData.GetHeroData(tempAchvLeveInfo.SkillID);
                        if (tempData != null)
                        {
                            tempAchvLeveInfo.Icon = tempData.IconS;
                            tempAchvLeveInfo.IsShowHero = true;
                        }
                    }
                    // When a level has both a hero and a building reward, the building icon set
                    // here replaces the hero icon, but both display flags stay set.
                    if (tempAchvLeveInfo.RewardBuildingID != 0)
                    {
                        tempAchvLeveInfo.Icon = GetBuildingIcon(tempAchvLeveInfo.RewardBuildingID);
                        tempAchvLeveInfo.IsShowRewardBuilding = true;
                    }
                    tempTask.AddLevelInfoItem(tempAchvLeveInfo);
                }
            }

            tempTask.Type = GiftBoxDataType.AchievementTask;
            this.giftBoxDataContainer.Data.UpdateExtendTaskSharedData(tempTask);
        }

    }


	/// <summary>
	/// Maps a building id to a reward icon by casting it to BuildingType; only HereBeGangsters has
	/// an icon, and every other id returns an empty string.
	/// </summary>
	string GetBuildingIcon( int pBuildingID )
	{
		string buildIcon = string.Empty;
		BuildingDataBag.BuildingType buildingType = (BuildingDataBag.BuildingType)pBuildingID;
		switch(buildingType)
		{
		case BuildingDataBag.BuildingType.HereBeGangsters:
			buildIcon = "HBG_icon";
			break;
		}

		return buildIcon;
	}

    /// <summary>
    /// Cash rewards are built before tasks; both write into the same shared data and fill it in
    /// place.
    /// </summary>
    void InitGiftBoxData()
    {
        this.InitCashRewardData();
        this.InitExtendTaskData();
    }

    /// <summary>
    /// Fills the button text, progress label and image for one cash reward. With a positive amount,
    /// ids 6 and 1 show text 34048 except id 6 when UnClaimed (34049), and other ids show 34049; an
    /// amount of 0 or less shows 34048. The progress label is "0/1" for UnCompletely and for None
    /// (except id 3), empty for ids 3 and 4 in the other cases of that branch, and "1/1" otherwise.
    /// </summary>
    void GetCashRewardTextContext(int pMoney, GiftBoxDataStatus cashRewardStatus, int pId, out string pCompletedLabel, out string pRewardImage, out string RewardLabel)
    {
        if (pMoney > 0)
        {
            if (pId == 6 || pId == 1)
            {
				if (pId == 6 && cashRewardStatus == JALVEDOR.ZenriTia.SharedData.GiftBoxDataStatus.UnClaimed) 
				{
					RewardLabel = TextHelper.GetText(34049);
				} 
				else 
				{
					RewardLabel = TextHelper.GetText(34048);
				}
            }
            else
            {
                RewardLabel = TextHelper.GetText(34049);
            }
        }
        else
        {
            RewardLabel = TextHelper.GetText(34048);
        }

        if (pId == 3 || pId == 4
            || cashRewardStatus == GiftBoxDataStatus.None || cashRewardStatus == GiftBoxDataStatus.UnCompletely)
        {
            // For example id 3 with None gives an empty label, id 5 with None gives "0/1", and id
            // 4 with Claimed gives an empty label.
            if (cashRewardStatus == GiftBoxDataStatus.UnCompletely || (cashRewardStatus == GiftBoxDataStatus.None && pId != 3))
            {
                pCompletedLabel = "0/1";
            }
            else
            {
                pCompletedLabel = string.Empty;
            }

            pRewardImage = "btn_orange_m.png";
        }
        else if ( pId == 7 && cashRewardStatus == GiftBoxDataStatus.Completely)
		{
			pCompletedLabel = "1/1";
			pRewardImage = "btn_orange_m.png";
		}
		else
        {
            pCompletedLabel = "1/1";
            pRewardImage = "btn_orange_m.png";
        }
    }


    // 通过id和server发送的CashReward信息，获得现金奖励的GiftBoxStatus.
    GiftBoxDataStatus GetCashRewardStatus(byte pId, uint cashRewardInfo)
    {
        GiftBoxDataStatus cashRewardStatus = GiftBoxDataStatus.None;
        if (pId > 15)
        {
            return cashRewardStatus;
        }
        // The claimed flag is tested first, so a reward with both bits set, such as 0x00040004 for
        // id 2, counts as Claimed.
        if ((cashRewardInfo & (1 << ((int)pId + 16))) != 0)
        {
            cashRewardStatus = GiftBoxDataStatus.Claimed;
        }
        else
        {
            uint tempValue = (uint)1 << pId;
            if ((cashRewardInfo & tempValue) != 0)
            {
                cashRewardStatus = GiftBoxDataStatus.UnClaimed;
            }
            else if (pId != 1)
            {
                // 特殊处理rateApp id
                cashRewardStatus = GiftBoxDataStatus.UnCompletely;
            }
        }
        return cashRewardStatus;
    }

    #endregion


    #region server message

    /// <summary>
    /// Sends a ranking page request for the logged-in user with the given page and type.
    /// </summary>
    void RankingRequestRankInfo(int pPage, int pType)
    {
        MSG_REQUEST_RANKINFO msg = MsgFactory.Create<MSG_REQUEST_RANKINFO>();
        msg.Type = pType;
        msg.PageId = pPage;
        msg.UserId = AuthManager.Instance.UserID;
        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

    #endregion

    /// <summary>
    /// Forwards to SopDebugLog; the handlers above use it to trace message contents.
    /// </summary>
    void DebugLog(string pString)
    {
        SopDebugLog.Log(pString);
    }
}
