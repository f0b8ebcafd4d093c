/*
 * Keeps the client's HBG state in one shared HBGData object and keeps it in step with the server.
 * Server responses arrive through handlers registered with the connection. Each handler fills
 * hbgData, sets an update type, then calls NotifyChange on the container so listeners know which
 * part changed. Requests start from notification-center events; the best-record request goes
 * through the connection protector, which lets it pass once until a finished battle opens it
 * again. Per-tier values such as completion, summed records and final-wave records are computed
 * from hbgData together with the game's tier tables.
 */
using System;

using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;

using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Protector;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.HBG
{
    /// <summary>
    /// 服务器消息管理类
    /// </summary>
    public class HBGManager
    {
        /// <summary>
        /// 实例
        /// </summary>
        private static HBGManager instance = null;
        /// <summary>
        /// The response handlers that change this object follow with NotifyChange on
        /// hbgDataContainer, which is how the changes reach other code.
        /// </summary>
        private HBGData hbgData;

        /// <summary>
        /// Created in the constructor around hbgData under the shared-data key; every notification
        /// in this class goes through it.
        /// </summary>
        private DataContainer<HBGData> hbgDataContainer;

        /// <summary>
        /// Index of the HBG building among the player's buildings. A value of 0 means it has not
        /// been found yet, so CanUpgradeHBGBuilding returns false, and the build-info and
        /// create-build handlers may set it once.
        /// </summary>
        private int hbgBuildingIndexID = 0;

        #region 构造函数和析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        private HBGManager()
        {
            // Each handler is registered for ZenriTiaServerConnection.StateGame and removed again
            // in the finalizer, so the two lists must be changed together.
            ZenriTiaServerConnection netManager = ZenriTiaServerConnection.Instance;
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_INFO>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_INFO, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_RANK>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_RANK, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_BEST_RECORD>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_BEST_RECORD, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_INFO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, ZenriTiaServerConnection.StateGame);
            netManager.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD, ZenriTiaServerConnection.StateGame);

            NotificationCenter nc = NotificationCenter.Instance;
            nc.AddListener<HBGRanking, int>("JALVEDOR.NC.Context.HBGContex.REQUEST_RANK", OnRequestRank);
            nc.AddListener<int>("JALVEDOR.NC.Context.HBGContex.TEST_REQUEST_WORLD_RANK", OnTestRequestWorldRank);
            nc.AddListener<int>("JALVEDOR.NC.Context.HBGContex.REQUEST_COMPLETING_NEW_TIER", OnRequestCompletingTier);
            nc.AddListener("JALVEDOR.NC.Context.HBGContex.REQUEST_BEST_RECORDS", OnRequestBestRecords);
            nc.AddListener("JALVEDOR.NC.Context.HBGContex.FINISHED_BATTLE", OnFinishedHBGBattle);

            // The best-record request is registered as one-pass. When the protector blocks a
            // repeat, OnRequestForbidden_MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD runs instead, so
            // listeners still get a Clearance notification.
            ZenriTiaServerConnectionProtector protector = ZenriTiaServerConnectionProtector.Instance;
            protector.RegisterOnePassRequest<MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD>(OnRequestForbidden_MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD);

            //base
            hbgData = new HBGData();
            // Creates the shared container over the new hbgData under the given key.
            hbgDataContainer = DataCenter.Instance.CreateData<HBGData>("JALVEDOR.SharedData.HBGData", hbgData);
        }

        /// <summary>
        /// 创建
        /// </summary>
        public static void Create()
        {
            // Builds the single instance on the first call and ignores later calls; the
            // constructor's registrations take effect here.
            if (instance == null)
            {
                instance = new HBGManager();
            }
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~HBGManager()
        {
            //网络接收
            ZenriTiaServerConnection netManager = ZenriTiaServerConnection.Instance;
            // Each removal mirrors a constructor registration with the same message type and
            // delegate.
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_INFO>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_INFO);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_RANK>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_RANK);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_BEST_RECORD>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_BEST_RECORD);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_INFO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
            netManager.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
            //监听
            NotificationCenter nc = NotificationCenter.Instance;
            nc.RemoveListener<HBGRanking, int>("JALVEDOR.NC.Context.HBGContex.REQUEST_RANK", OnRequestRank);
            nc.RemoveListener<int>("JALVEDOR.NC.Context.HBGContex.TEST_REQUEST_WORLD_RANK", OnTestRequestWorldRank);
            nc.RemoveListener<int>("JALVEDOR.NC.Context.HBGContex.REQUEST_COMPLETING_NEW_TIER", OnRequestCompletingTier);
            nc.RemoveListener("JALVEDOR.NC.Context.HBGContex.REQUEST_BEST_RECORDS", OnRequestBestRecords);
            nc.RemoveListener("JALVEDOR.NC.Context.HBGContex.FINISHED_BATTLE", OnFinishedHBGBattle);

            ZenriTiaServerConnectionProtector protector = ZenriTiaServerConnectionProtector.Instance;
            protector.UnregisterOnePassRequest<MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD>();

            //base
            hbgData = null;
        }
        #endregion

        #region public
        /// <summary>
        /// 实例
        /// </summary>
        public static HBGManager Instance
        {
            // Returns null until Create has been called.
            get { return instance; }
        }


        /// <summary>
        /// Empties hbgData and notifies listeners once, without setting an update type first.
        /// </summary>
        public void Clear()
        {
            hbgData.Clear();
            hbgDataContainer.NotifyChange();
        }
        #endregion

        #region 消息响应函数 (request)
        /// <summary>
        /// 请求世界排名消息
        /// </summary>
        private void OnTestRequestWorldRank(int pRankingWaveID)
        {
            // Same request as OnRequestRank, except the request type is always GLOBAL; the attack
            // type is fixed to TurfTactics.
            MSG_REQUEST_MONSTER_ATTACK_RANK request = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_RANK>();
            request.UserId = AuthManager.Instance.UserID;
            request.MonsterAttackID = (ushort)pRankingWaveID;
            request.MonsterAttackType = (byte)HBGMode.TurfTactics;
            request.RequestType = (byte)HBGRanking.GLOBAL;
            ZenriTiaServerConnection.Instance.SendMessage(request);
        }
        /// <summary>
        /// 请求排名消息
        /// </summary>
        private void OnRequestRank(HBGRanking pRankingMode, int pRankingWaveID)
        {
            // The ranking mode and wave ID come from the REQUEST_RANK notification. The mode is
            // cast straight to the request byte, and the attack type is always TurfTactics.
            MSG_REQUEST_MONSTER_ATTACK_RANK request = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_RANK>();
            request.UserId = AuthManager.Instance.UserID;
            request.MonsterAttackID = (ushort)pRankingWaveID;
            request.MonsterAttackType = (byte)HBGMode.TurfTactics;
            request.RequestType = (byte)pRankingMode;
            ZenriTiaServerConnection.Instance.SendMessage(request);
        }
        /// <summary>
        /// 获得最高纪录请求 (游戏主功能开启时)
        /// </summary>
        private void OnRequestBestRecords()
        {
            // Sent through the protector instead of the connection, so a repeat is blocked until
            // OnFinishedHBGBattle allows the next pass.
            MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD request = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD>();
            request.UserId = AuthManager.Instance.UserID;
            ZenriTiaServerConnectionProtector.Instance.SendMessage(request);
        }
        /// <summary>
        /// 战斗结束后放行下一次最高纪录请求
        /// </summary>
        private void OnFinishedHBGBattle()
        {
            // Lets the protector pass the next best-record request, so records can be fetched
            // again after a battle.
            ZenriTiaServerConnectionProtector.Instance.SetNextPass<MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD>();
        }
        /// <summary>
        /// 当玩家结束新等级时
        /// </summary>
        /// <param name="pCompletingTierID">Tier id &lt;- 1</param>
        private void OnRequestCompletingTier(int pCompletingTierID)
        {
            //如果新完结的级别 >= 要升级的级别
            if (CanUpgradeHBGBuilding(pCompletingTierID))
            {
                // Asks the building manager, without gems, to upgrade the building stored in
                // hbgBuildingIndexID.
                BuildingManagerNotification.TransactionInfo upgradeInfo;
                upgradeInfo = new BuildingManagerNotification.TransactionInfo();
                upgradeInfo.buildingId = hbgBuildingIndexID;
                upgradeInfo.useGems = false;
                NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>("JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", upgradeInfo);
            }
        }
        /// <summary>
        /// 验证是否达到升级HBG地标的条件
        /// </summary>
        private bool CanUpgradeHBGBuilding(int pCompletingTierID)
        {
            //如果已经发现HBG的地标的indexID
            if (hbgBuildingIndexID != 0)
            {
                //获取建筑数据
                PlayerBuildingData playerBuildingData = DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data;
                // The result is false when the building is missing from the player's data, as well
                // as when the index was never found.
                PlayerBuildingData.BuildingEntity currentBuilding = playerBuildingData.TryGetBuilding(hbgBuildingIndexID);
                if (currentBuilding != null)
                {
                    // Needs a completed tier at least one above the current building level. With
                    // the building at level 2, tier 3 or higher passes and tier 2 does not.
                    int currentBuildingLvl = currentBuilding.Level + 1;
                    return pCompletingTierID >= currentBuildingLvl;
                }
            }
            return false;
        }
        #endregion

        #region 消息响应函数 (response)
        /// <summary>
        /// 攻击关卡信息接收
        /// </summary>
        private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_INFO(IMessage pMessage)
        {
            // The mode byte from the response selects which mode's refresh time and remaining
            // chances are updated.
            MSG_RESP_MONSTER_ATTACK_INFO response = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_INFO>(pMessage);
            UpdateAttemptInfo(response.MonsterAttackType, response.MonsterAttackRefreshTime, response.MonsterAttackNum);
            // The update type is set before NotifyChange so listeners can tell this is an attempt
            // update.
            hbgData.SetUpdateType(HBGData.UpdateType.Attempt);
            hbgDataContainer.NotifyChange();
        }

        /// <summary>
        /// Stores the refresh time as given and the remaining chances derived from the used count.
        /// </summary>
        private void UpdateAttemptInfo(byte pModeValue, uint pMonsterAttackRefreshTime, ushort pMonsterAttackNum)
        {
            hbgData.SetRefreshTime(pModeValue, pMonsterAttackRefreshTime);
            hbgData.SetBattleChances(pModeValue, GetChallengeTime(pModeValue, pMonsterAttackNum));
        }

        /// <summary>
        /// Remaining chances are the mode's DungenNum minus pMonsterAttackNum, floored at zero.
        /// With DungenNum 5, a count of 2 gives 3 and a count of 7 gives 0.
        /// </summary>
        private ushort GetChallengeTime(byte pModeValue, ushort pMonsterAttackNum)
        {
            ushort challengeTime = 0;
            // An unknown mode value gets a new empty setting bag from GetSettingData, and the
            // result depends on that bag's DungenNum.
            HBGMode mode = HBGData.parseModeType(pModeValue);

            HereBeGangstersDataBag setting = GetSettingData(mode);
            int completeChallengeTime = setting.DungenNum;
            if (completeChallengeTime > pMonsterAttackNum)
            {
                challengeTime = (ushort)(completeChallengeTime - pMonsterAttackNum);
            }
            return challengeTime;
        }

        /// <summary>
        /// 请求排名缓存
        /// </summary>
        private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_RANK(IMessage pMessage)
        {
            MSG_RESP_MONSTER_ATTACK_RANK response = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_RANK>(pMessage);

            //建立排位信息
            byte rankingMode = response.RankType;
            // Only the list for this response's rank type is cleared and refilled, so other rank
            // types keep their entries. The wave ID is stored whatever the type.
            hbgData.ClearRankingInfo(rankingMode);
            hbgData.SetRankingWave(response.MonsterAttackID);
            //遍历数量
            for (int i = 0; i < response.DataLen; i++)
            {
                MSG_RESP_MONSTER_ATTACK_RANK_TEMP data = response.Data[i];
                // DataLen entries are added in the order the server sent them.
                hbgData.AddRankingInfo(rankingMode, data);
            }
            hbgData.SetUpdateType(HBGData.UpdateType.Ranking);
            hbgDataContainer.NotifyChange();
        }
        /// <summary>
        /// 最高纪录接收
        /// </summary>
        private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_BEST_RECORD(IMessage pMessage)
        {
            MSG_RESP_MONSTER_ATTACK_BEST_RECORD response = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_BEST_RECORD>(pMessage);
            byte lenBestRecord = response.DataLen;

            //设置各关卡的最高纪录
            hbgData.ClearWaveRecord();//clear
            // Records are appended in response order, so a record's list position is the global
            // wave index that GetTierRecord and GetLastWaveDataIndex compute from the tier tables.
            for (int i = 0; i < lenBestRecord; i++)
            {
                MSG_RESP_MONSTER_ATTACK_BEST_RECORD_TEMP bestRecord;
                bestRecord = response.Data[i];
                hbgData.AddWaveRecord(bestRecord.BestRecord);//add
            }
            // Runs after the wave records are rebuilt because the per-tier values read them.
            // MonsterAttackID becomes the TurfTactics top battle ID.
            ProcessClearanceInfo(response.MonsterAttackID);
            hbgData.SetUpdateType(HBGData.UpdateType.Clearance);
            hbgDataContainer.NotifyChange();
        }

        /// <summary>
        /// BBB信息Reponse
        /// </summary>
        private void OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO(IMessage pMessage)
        {
            MSG_RESP_BIG_BAD_BOSS_INFO response = NetMsg.Cast<MSG_RESP_BIG_BAD_BOSS_INFO>(pMessage);
            // The mode byte is passed as the literal 1 instead of a value cast from HBGMode.
            UpdateAttemptInfo(1, response.BigBadBossRefreshTime, response.BigBadBossNum);
            // Two notifications follow in a row: Attempt after the chances are updated, then
            // Clearance after the completion list is rebuilt. Each SetUpdateType must come before
            // its NotifyChange.
            hbgData.SetUpdateType(HBGData.UpdateType.Attempt);
            hbgDataContainer.NotifyChange();
            ProcessCompleteInfo(response.BigBadBossLevel);
            hbgData.SetUpdateType(HBGData.UpdateType.Clearance);
            hbgDataContainer.NotifyChange();
        }

        /// <summary>
        /// Runs when the protector blocks a repeat best-record request. Listeners get a Clearance
        /// notification over the data already held.
        /// </summary>
        private void OnRequestForbidden_MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD()
        {
            hbgData.SetUpdateType(HBGData.UpdateType.Clearance);
            hbgDataContainer.NotifyChange();
        }

        private void ProcessClearanceInfo(ushort pTopWaveLevel)
        {
            // The top battle ID must be stored first, because GetTierCompleted and GetTierRecord
            // inside the loop read it.
            hbgData.SetTopBattleID((int)HBGMode.TurfTactics, pTopWaveLevel);
            hbgData.ClearClearanceInfo();
            //遍历所有Tier
            for (int iTier = 1; iTier <= GameData.Instance.DefensiveBattleData.GetTierCount(); iTier++)
            {
                // Tiers run from 1 to GetTierCount inclusive, and one ClearanceInfo is appended
                // per tier in that order. The tier's summed record also drives the trophy image,
                // next-trophy time and next-goal lookups.
                uint bestRecord = GetTierRecord(iTier);
                //获取信息
                ClearanceInfo clearanceInfo = new ClearanceInfo();
                clearanceInfo.IsCompleted = GetTierCompleted(HBGMode.TurfTactics, iTier);
                clearanceInfo.BestRecord = bestRecord;
                clearanceInfo.FinalWaveRecord = GetFinalWaveRecord(iTier);
                clearanceInfo.CurrentTrophyIcon = GameData.Instance.DefensiveBattleData.GetTrophyImage(iTier, bestRecord);
                clearanceInfo.NextTrophyTime = GameData.Instance.DefensiveBattleData.GetNextTrophyTime(iTier, bestRecord);
                clearanceInfo.NextGoalDescriptionID = GameData.Instance.DefensiveBattleData.GetNextTrophyDescriptionID(iTier, bestRecord);
                //将返回值储存
                hbgData.AddClearanceInfo(clearanceInfo);
            }
        }

        private void ProcessCompleteInfo(ushort pTopLevel)
        {
            // Same order as ProcessClearanceInfo: the top level is stored before GetTierCompleted
            // reads it.
            hbgData.SetTopBattleID((int)HBGMode.BigBadBosses, pTopLevel);
            hbgData.ClearCompleteInfo();
            //遍历所有Tier
            for (int iTier = 1; iTier <= GameData.Instance.HeroInvadeData.GetTierCount(); iTier++)
            {
                //获取信息
                CompleteInfo completeInfo = new CompleteInfo();
                completeInfo.IsCompleted = GetTierCompleted(HBGMode.BigBadBosses, iTier);
                //将返回值储存
                hbgData.AddCompleteInfo(completeInfo);
            }
        }

        public bool GetTierCompleted(HBGMode pMode, int pTierLevel)
        {
            int topTierLevel = GetCurrentTopEnterTierLevel(pMode);
            // A tier counts as completed only when the highest enterable tier is above it. With a
            // top tier of 4, tiers 1 to 3 are completed and tier 4 is not.
            bool isCompleted = topTierLevel > pTierLevel;
            return isCompleted;
        }

        /// <summary>
        /// 获取当前可进入的最高Tier
        /// </summary>
        private int GetCurrentTopEnterTierLevel(HBGMode pMode)
        {
            ushort topBattleID = hbgData.GetTopBattleID(pMode);

            // The mode's setting bag maps the stored top battle ID to the highest tier that can be
            // entered.
            HereBeGangstersDataBag dataBag = GetSettingData(pMode);
            return dataBag.GetTopEnterTierLevel(topBattleID);
        }

        private uint GetFinalWaveRecord(int pTierLevel)
        {
            // Reads the wave record at the tier's last global wave index.
            int dataIndex = GetLastWaveDataIndex(pTierLevel);
            uint finalWaveRecord = hbgData.GetWaveRecord(dataIndex);
            return finalWaveRecord;
        }

        private int GetLastWaveDataIndex(int pTierLevel)
        {
            // Starts at -1 and adds each tier's wave count up to and including the matching tier,
            // giving that tier's last global index. With tiers of 3 and 4 waves, tier 1 gives
            // -1+3=2 and tier 2 gives -1+3+4=6. If no tier matches, the result is the last index
            // of all waves; with no tiers it stays -1.
            int result = -1;
            foreach (DefensiveBattleDataItem element in GameData.Instance.DefensiveBattleData.GetTierDatas())
            {
                result += element.GetWaveCount();
                if (element.Level == pTierLevel)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 获取第x Tier的获得Trophy最大值
        /// </summary>
        public uint GetTierRecord(int pTierLevel)
        {
            // Returns 0 unless the tier is completed in TurfTactics. Otherwise it skips past the
            // wave counts of the tiers before it and sums the records of its own waves. With tiers
            // of 3 and 4 waves, tier 2 sums indices 3 through 6.
            int recordIndex = 0;
            uint result = 0;
            if (GetTierCompleted(HBGMode.TurfTactics, pTierLevel))
            {
                foreach (DefensiveBattleDataItem element in GameData.Instance.DefensiveBattleData.GetTierDatas())
                {
                    if (element.Level == pTierLevel)
                    {
                        // The overload moves recordIndex past this tier's waves through the ref
                        // parameter, so later tiers still see a correct offset.
                        result = GetTierRecord(element, ref recordIndex);
                    }
                    else
                    {
                        recordIndex += element.GetWaveCount();
                    }
                }
            }
            return result;
        }

        private uint GetTierRecord(DefensiveBattleDataItem pDataItem, ref int pRecordIndex)
        {
            uint result = 0;
            // Adds one record per wave, starting at pRecordIndex and moving the index forward each
            // time.
            for (int i = 0; i < pDataItem.GetWaveCount(); i++)
            {
                uint record = hbgData.GetWaveRecord(pRecordIndex);
                result += record;
                pRecordIndex ++;
            }
            return result;
        }

        private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
        {
            MSG_DBSERVER_ROLEINFO infoMessage = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
            // Role info for any other user is ignored.
            if (infoMessage.UserId != AuthManager.Instance.UserID) return;

            // For each of the two modes, ParseDBServerRefreshTime turns the raw refresh time and
            // server time into remaining cooldown before it is stored.
            uint refreshTime = ParseDBServerRefreshTime(HBGMode.TurfTactics, infoMessage.MonsterAttackRefreshTime, infoMessage.ServerTime);
            UpdateAttemptInfo((byte)HBGMode.TurfTactics, refreshTime, infoMessage.MonsterAttackNum);


            uint bossRefreshTime = ParseDBServerRefreshTime(HBGMode.BigBadBosses, infoMessage.BigBadBossRefreshTime, infoMessage.ServerTime);
            byte bigBadNum = infoMessage.BigBadBossNum;
            UpdateAttemptInfo((byte)HBGMode.BigBadBosses, bossRefreshTime, bigBadNum);
            hbgData.SetUpdateType(HBGData.UpdateType.Attempt);
            hbgDataContainer.NotifyChange();

            // After the Attempt notification, the boss completion list is rebuilt from
            // BigBadBossLevel and a separate Clearance notification follows.
            ProcessCompleteInfo(infoMessage.BigBadBossLevel);
            hbgData.SetUpdateType(HBGData.UpdateType.Clearance);
            hbgDataContainer.NotifyChange();
        }

        private uint ParseDBServerRefreshTime(HBGMode pMode, uint pServerRefreshTime, long pServerTime)
        {
            HereBeGangstersDataBag setting = GetSettingData(pMode);
            int maxCooldownTime = setting.CD;
            // Remaining time is CD minus the time since the refresh, never below zero. With CD
            // 3600, server time 10000 and refresh time 9000, 3600 - 1000 gives 2600; once more
            // than 3600 has passed, the result is 0.
            long leftTime = Math.Max(0, maxCooldownTime - (pServerTime - pServerRefreshTime));
            uint clientRefreshTime = Convert.ToUInt32(leftTime);
            return clientRefreshTime;
        }

        private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
        {
            //已经发现HBG地标位置
            if (hbgBuildingIndexID != 0) return;

            // Once the index is known, later build-info messages are skipped. Messages for other
            // users are ignored, and the first matching building in the list wins.
            MSG_RESP_BUILDINFO infoMessage = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);
            if (infoMessage.UserId != AuthManager.Instance.UserID) return;

            for (int i = 0; i < infoMessage.DataLen; i++)
            {
                if (infoMessage.Data[i].BuildingId == (int)BuildingDataBag.BuildingType.HereBeGangsters)
                {
                    hbgBuildingIndexID = infoMessage.Data[i].IndexId;
                    break;
                }
            }
        }

        /// <summary>
        /// 创建地标时
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMessage)
        {
            //当自己已经找到hbg地标时
            if (hbgBuildingIndexID != 0) return;
            //当不是地标时
            MSG_RESP_CREATEBUILD response = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
            // A newly created building is recorded only if it has the HBG building type and no
            // index was stored before.
            if(response.BuildingId == (int)BuildingDataBag.BuildingType.HereBeGangsters)
            {
                hbgBuildingIndexID = response.IndexId;
            }
        }

        private static HereBeGangstersDataBag GetSettingData(HBGMode pMode)
        {
            HereBeGangstersDataBag data = null;
            // TurfTactics and BigBadBosses map to their game data tables. Any other mode gets a
            // new empty bag, so callers never receive null from here.
            switch (pMode)
            {
                case HBGMode.TurfTactics:
                    data = GameData.Instance.DefensiveBattleData;
                    break;
                case HBGMode.BigBadBosses:
                    data = GameData.Instance.HeroInvadeData;
                    break;
                default:
                    //invalid
                    data = new HereBeGangstersDataBag();
                    break;
            }
            return data;
        }
        #endregion
    }
}
