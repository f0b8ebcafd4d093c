/*
 * Keeps the client's copy of the player's consortium in step with game-server replies, and sends
 * consortium requests to that server. A single instance is created lazily. Its constructor loads
 * ConsortiaAllData, publishes a ConsortiaData object through DataCenter and registers one handler
 * per reply type on the game-server connection. Each handler casts the incoming message and may
 * update the shared consortiaMyself record or the buy-buffer fields on consortiaData. It then
 * posts a NotificationCenter event, usually with the reply as payload, so that listeners can
 * react. The Request methods each build one message through MsgFactory, copy their arguments into
 * it and send it, and any answer arrives later through a handler.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.Log;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using System.Text;
namespace JALVEDOR.ZenriTia.Consortia
{
    /// <summary>
    /// Can only be built through Instance or Create, because the constructor is private, so the
    /// reply handlers are registered on the connection once for the instance.
    /// </summary>
    public class ConsortiaManager
    {
        private const string COMPONENT_NAME = "ConsortiaManager";
        /// <summary>
        /// Assigned only when null by Instance or Create, and never cleared, so the constructor's
        /// registrations run at most once.
        /// </summary>
        private static ConsortiaManager instance = null;
        private DummyLogger Logger;

        /// <summary>
        /// Container returned by DataCenter for consortiaData; consortiaMyself is read from its
        /// Data, so other readers of that container see the same record the handlers change.
        /// </summary>
        JALVEDOR.DC.DataContainer<ConsortiaData> consortiaDataContainer;
        /// <summary>
        /// Handlers write m_ConsortiaBuyBufferInfo, m_ConsortiaBufNum and consortiaWealth on this
        /// object directly.
        /// </summary>
        private ConsortiaData consortiaData { get; set; }

        /// <summary>
        /// Emptied, along with battleBuffs, when the local player is removed from the consortium.
        /// </summary>
        private Dictionary<int, int> consortiaBuff = new Dictionary<int, int>();

        private Dictionary<int, int> battleBuffs = new Dictionary<int, int>();

        /// <summary>
        /// Record of the player's own consortium that every handler updates in place. It is a
        /// reference type taken from the container once, so changes stay visible through the
        /// container only while that field is not replaced elsewhere.
        /// </summary>
        public MSG_RESP_CONSORTIAMYSELF consortiaMyself = null;

        #region Construction
        /// <summary>
        /// Order matters here: ConsortiaAllData must exist before any handler runs, because buffer
        /// handlers index ConsortiaAllData.Instance.consortiaBuffInfoMap, and the container must
        /// exist before consortiaMyself is read from it.
        /// </summary>
        private ConsortiaManager() 
        {
            Logger = new DummyLogger(uint.MaxValue, COMPONENT_NAME, 1);

            ConsortiaAllData.Create();
            consortiaBuff = new Dictionary<int, int>();
            battleBuffs = new Dictionary<int, int>();
            consortiaData = new ConsortiaData();
            consortiaDataContainer = DataCenter.Instance.CreateData<ConsortiaData>("JALVEDOR.SharedData.ConsortiaData", consortiaData);
            // Taken from the container's Data rather than the local consortiaData, so it is
            // whatever record the container holds after CreateData.
            consortiaMyself = consortiaDataContainer.Data.consortiaMySelf;

            // Handlers are registered without any matching removal, so they stay attached for as
            // long as the connection dispatches these reply types.
            ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
            connection.RegisterOnGameServer<MSG_RESP_CREATECONSORTIA>(OnMessageReceived_MSG_RESP_CREATECONSORTIA);
            connection.RegisterOnGameServer<MSG_RESP_JOINCONSORTIA>(OnMessageReceived_MSG_RESP_JOINCONSORTIA);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIACHATBRO>(OnMessageReceived_MSG_RESP_CONSORTIACHATBRO);
            connection.RegisterOnGameServer<MSG_RESP_RANKCONSORTIA>(OnMessageReceived_MSG_RESP_RANKCONSORTIA);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIAPROCLAIM>(OnMessageReceived_MSG_RESP_CONSORTIAPROCLAIM);
            connection.RegisterOnGameServer<MSG_RESP_EDITCONSORTIA>(OnMessageReceived_MSG_RESP_EDITCONSORTIA);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIAMEMBER>(OnMessageReceived_MSG_RESP_CONSORTIAMEMBER);

            connection.RegisterOnGameServer<MSG_RESP_CONSORTIABUYBUFFERINFO>(OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFERINFO);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIABUYBUFFER>(OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFER);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIAVOTE>(OnMessageReceived_MSG_RESP_CONSORTIAVOTE);
            connection.RegisterOnGameServer<MSG_RESP_CONSORTIAVOTEINFO>(OnMessageReceived_MSG_RESP_CONSORTIAVOTEINFO);

            connection.RegisterOnGameServer<MSG_RESP_CONSORTIABOSSINFO>(OnMessageReceived_MSG_RESP_CONSORTIABOSSINFO);
            connection.RegisterOnGameServer<MSG_RESP_ENTERCONSORTIABOSS>(OnMessageReceived_MSG_RESP_ENTERCONSORTIABOSS);

        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the manager on first read, which also registers all reply handlers; later reads
        /// return the same object.
        /// </summary>
        public static ConsortiaManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ConsortiaManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Same lazy construction as Instance without returning it, so start-up code can force
        /// handler registration before any reply can arrive.
        /// </summary>
        public static void Create() 
        {
            if (instance == null)
            {
                instance = new ConsortiaManager();
            }
        }

        /// <summary>
        /// Looks up the row for a consortium level in the Corps group of the game's corps tables.
        /// It returns null when that group is missing, and otherwise whatever GetCorpLevelData
        /// gives, so callers check for null.
        /// </summary>
        private CorpsDataItem getCorpsItemData(int pLevel)
        {
            CorpsDataItem corpsDataItem = null;
            CorpsData corpsData = GameData.Instance.CorpsData.GetCorpData((int)CorpsDataItem.GroupID.Corps);
            if (corpsData != null)
            {
                corpsDataItem = corpsData.GetCorpLevelData(pLevel);
            }
            return corpsDataItem;
        }

        #region incoming messages
        #region incoming messages handling function
        /// <summary>
        /// On success, resets consortiaMyself to a new level-1 consortium that has one member, no
        /// wealth, no buffers and no vote or boss flags, and is led by the logged-in user. The
        /// notification is posted whatever the error code and carries no payload, so listeners must
        /// read consortiaMyself themselves.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CREATECONSORTIA(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CREATECONSORTIA Received in Consortia Manager!");

            MSG_RESP_CREATECONSORTIA message = (MSG_RESP_CREATECONSORTIA)NetMsg.Cast<MSG_RESP_CREATECONSORTIA>(pMessage);

            if (message.ErrorCode == 0)
            {
                consortiaMyself.ConsortiaUserId = AuthManager.Instance.UserID;
                consortiaMyself.ConsortiaId = message.ConsortiaId;
                consortiaMyself.LimitBattlePower = message.LimitBattlePower;
                consortiaMyself.ShowVoteFlag = 0;
                consortiaMyself.OpenConsortiaBoss = 0;
                consortiaMyself.HeadId = message.HeadId;
                consortiaMyself.Wealth = 0;
                consortiaMyself.BufferLen = 0;
                consortiaMyself.SortId = message.WealthRankId;
                consortiaMyself.BattlePowerSortId = message.BattlePowerRankId;
                consortiaMyself.Level = 1;

                consortiaMyself.Name = message.Name;
                consortiaMyself.Proclaim = message.Proclaim;
                consortiaMyself.MemberCount = 1;
                // The member cap comes from the level-1 row's LeaguerNum. If the row or attribute
                // is missing, MaxMemberCount keeps its previous value, and the Int16 cast
                // truncates values above 32767.
                CorpsDataItem corpsItemData = getCorpsItemData(1);
                if (corpsItemData != null && corpsItemData.HasAttribute(CorpsDataItem.Attribute.LeaguerNum))
                {
                    consortiaMyself.MaxMemberCount = (Int16)corpsItemData.GetAttribute(CorpsDataItem.Attribute.LeaguerNum);
                }
            }

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_CREATECONSORTIA");
        }

        /// <summary>
        /// Changes no local state and posts the join notification without a payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_JOINCONSORTIA(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CREATECONSORTIA Received in Consortia Manager!");

            MSG_RESP_JOINCONSORTIA message = (MSG_RESP_JOINCONSORTIA)NetMsg.Cast<MSG_RESP_JOINCONSORTIA>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_JOINCONSORTIA");
        }

        /// <summary>
        /// Applies a consortium-wide event chosen by message.Type to consortiaMyself, then always
        /// posts one notification with no payload, including for types the switch ignores.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIACHATBRO(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CREATECONSORTIA Received in Consortia Manager!");

            MSG_RESP_CONSORTIACHATBRO message = (MSG_RESP_CONSORTIACHATBRO)NetMsg.Cast<MSG_RESP_CONSORTIACHATBRO>(pMessage);

            switch (message.Type)
            {
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_ADDMENBER:
                    // Counts up with no check against MaxMemberCount; the server is relied on to
                    // enforce the cap.
                    consortiaMyself.MemberCount++;
                    break;
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_DELMEMBER:
                    // A removal naming the local user means this player has left. Id -1 marks no
                    // consortium, and level, buffers, wealth and both buff dictionaries are
                    // cleared, while name, proclaim and member counts keep their old values.
                    if (message.UserId == AuthManager.Instance.UserID)
                    {
                        
                        consortiaMyself.ConsortiaId = -1;
                        consortiaMyself.BufferLen = 0;
                        consortiaMyself.Level = 0;
                        consortiaData.consortiaWealth = 0;
                        consortiaBuff.Clear();
                        battleBuffs.Clear();
                    }
                    else
                    {
                        consortiaMyself.MemberCount--;
                    }
                    break;
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_BATTLEPOWER_CHANGE:
                    // Only the wealth figure is refreshed for this event.
                    consortiaMyself.Wealth = message.Wealth;

                    break;
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_ATTRIBUTE:
                    consortiaMyself.Wealth = message.Wealth;
                    consortiaMyself.LimitBattlePower = (int)message.LimitBattlePower;
                    consortiaMyself.HeadId = message.HeadId;
                    consortiaMyself.Proclaim = message.Proclaim;

                    break;
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_ANNOUCHANGE:
                    // Leadership transfer: both the leader's user id and the leader field are
                    // replaced from the message.
                    consortiaMyself.ConsortiaUserId = message.ConsortiaLeaderId;
                    consortiaMyself.ConsortiaLead = message.ConsortiaLeader;
                    break;
                // The new level's row gives both the charge and the new member cap. For example,
                // with Wealth 500 and UpgradeMoney 300 the wealth becomes 200, while with Wealth
                // 100 the difference is -200 and the wealth is clamped to 0.
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_LEVLECHANGE://the league level update
                    consortiaMyself.Level = message.Level;
                    consortiaMyself.ConsortiaLead = message.ConsortiaLeader;
                    CorpsDataItem corpsItemData = getCorpsItemData(consortiaMyself.Level);

                    if (corpsItemData != null)
                    {
                        // The charge is only applied when the row has UpgradeMoney, but the member
                        // cap below is refreshed for any row that was found.
                        if (corpsItemData.HasAttribute(CorpsDataItem.Attribute.UpgradeMoney))//upgrade
                        {
                            int tmpWealth = consortiaMyself.Wealth - corpsItemData.GetAttribute(CorpsDataItem.Attribute.UpgradeMoney);
                            if (tmpWealth > 0)
                            {
                                consortiaMyself.Wealth = tmpWealth;
                            }
                            else
                            {
                                consortiaMyself.Wealth = 0;
                            }
                        }
                        consortiaMyself.MaxMemberCount = (Int16)corpsItemData.GetAttribute(CorpsDataItem.Attribute.LeaguerNum);
                    }
                    break;
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_BUFFER_UPDATE://buffer update

                    // Definition of the buff the server reports; its BuffID and GroupID drive the
                    // slot replacement and purchase remapping below.
                    T_ConsortiaBuffInfo tConsortiaBuffInfo = ConsortiaAllData.Instance.consortiaBuffInfoMap[message.BufferId];

                    consortiaMyself.ConsortiaUserId = message.ConsortiaLeaderId;
                    consortiaMyself.ConsortiaLead = message.ConsortiaLeader;

                    CorpsData tCorpsData = GameData.Instance.CorpsData.GetCorpData((int)CorpsDataItem.GroupID.Buff);

                    if (tCorpsData != null)
                    {
                        CorpsDataItem tCorpsDataItem = tCorpsData.GetCorpIDData(message.BufferId);

                        if (tCorpsDataItem != null)
                        {
                            // The charge is the UpgradeMoney of the row one level below the new
                            // buff in the same group. For example, a new buff at level 3 of group
                            // 7 charges the amount stored on row (7, 2).
                            int levelGroupId = tCorpsDataItem.GetAttribute(CorpsDataItem.Attribute.GroupID);
                            int level = tCorpsDataItem.GetAttribute(CorpsDataItem.Attribute.Level) - 1;

                            CorpsDataItem levelData = tCorpsData.GetCorpIDData(levelGroupId, level);

                            int cost = levelData.GetAttribute(CorpsDataItem.Attribute.UpgradeMoney);

                            // Wealth equal to the cost falls to the else branch, which still
                            // yields 0, so wealth never goes negative.
                            if (consortiaMyself.Wealth > cost)
                            {
                                consortiaMyself.Wealth -= cost;
                            }
                            else
                            {
                                consortiaMyself.Wealth = 0;
                            }
                        }
                    }

                    bool isUpdate = false;

                    // Buffs of one group share a slot: the first active buff with the same group
                    // but a different id is overwritten by the new id, which keeps one entry per
                    // group.
                    for (int i = 0; i < consortiaMyself.BufferLen; i++)
                    {
                        T_ConsortiaBuffInfo data = ConsortiaAllData.Instance.consortiaBuffInfoMap[consortiaMyself.BufferInfo[i]];

                        if (data != null)
                        {
                            if (data.BuffID != tConsortiaBuffInfo.BuffID && data.GroupID == tConsortiaBuffInfo.GroupID)
                            {
                                consortiaMyself.BufferInfo[i] = (byte)tConsortiaBuffInfo.BuffID;
                                isUpdate = true;
                                break;
                            }
                        }
                    }

                    // With no slot of that group, the id is appended at index BufferLen. The two
                    // branches give the same result when BufferLen is 0, and the byte cast keeps
                    // only the low 8 bits of ids above 255.
                    if (!isUpdate)
                    {
                        if (consortiaMyself.BufferLen > 0)
                        {
                            consortiaMyself.BufferInfo[consortiaMyself.BufferLen] = (byte)tConsortiaBuffInfo.BuffID;
                            consortiaMyself.BufferLen++;
                        }
                        else
                        {
                            consortiaMyself.BufferInfo[0] = (byte)tConsortiaBuffInfo.BuffID;
                            consortiaMyself.BufferLen = 1;
                        }
                    }

                    // A BufferId of 0 means no pending purchase. Otherwise the pending purchase is
                    // moved to the new buff when it pointed at another buff of the same group.
                    if (consortiaData.m_ConsortiaBuyBufferInfo.BufferId != 0)
                    {
                        T_ConsortiaBuffInfo data = ConsortiaAllData.Instance.consortiaBuffInfoMap[consortiaData.m_ConsortiaBuyBufferInfo.BufferId];
                        if (data != null)
                        {
                            if (data.BuffID != tConsortiaBuffInfo.BuffID && data.GroupID == tConsortiaBuffInfo.GroupID)
                            {
                                consortiaData.m_ConsortiaBuyBufferInfo.BufferId = tConsortiaBuffInfo.BuffID;
                            }
                        }
                    }


                    Dictionary<int, int> tmpBufferInfo = new Dictionary<int, int>();

                    foreach (var v in consortiaData.m_ConsortiaBufNum)
                    {
                        T_ConsortiaBuffInfo data = ConsortiaAllData.Instance.consortiaBuffInfoMap[v.Key];

                        for (int i = 0; i < consortiaMyself.BufferLen; i++)
                        {
                            T_ConsortiaBuffInfo tmpdata = ConsortiaAllData.Instance.consortiaBuffInfoMap[consortiaMyself.BufferInfo[i]];
                            if (data != null && data.BuffID != tmpdata.BuffID && data.GroupID == tmpdata.GroupID)
                            {
                                tmpBufferInfo[tmpdata.BuffID] = data.BuffID;
                                break;
                            }
                        }
                    }
                    break;

                // Job and authorisation changes leave local state alone; only the shared
                // notification below is posted.
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_SET_JOB:
                case (int)MessageDefine.eCCConsortiaMdyTypeDefs.CCCONSORTIASYSTEM_DEL_AUTH:
                    break;
                default:
                    break;
            }

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSE_CONSORTIACHATBRO");
        }

        /// <summary>
        /// Changes no state. Listeners must subscribe to the exact name string, including the
        /// RESPONSEP spelling that every later handler also uses.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_RANKCONSORTIA(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CONSORTIADELMEMBER Received in Consortia Manager!");

            MSG_RESP_RANKCONSORTIA message = (MSG_RESP_RANKCONSORTIA)NetMsg.Cast<MSG_RESP_RANKCONSORTIA>(pMessage);

            // The reply object is passed as the payload, as the other replies are.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_RANKCONSORTIA",message);
        }

        /// <summary>
        /// Changes no state and forwards the proclaim reply as the notification payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIAPROCLAIM(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIAPROCLAIM Received in Consortia Manager!");

            MSG_RESP_CONSORTIAPROCLAIM message = (MSG_RESP_CONSORTIAPROCLAIM)NetMsg.Cast<MSG_RESP_CONSORTIAPROCLAIM>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAPROCLAIM",message);
        }

        /// <summary>
        /// Changes no state. Edits made to consortiaMyself arrive through the broadcast handler's
        /// attribute case, not here.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_EDITCONSORTIA(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_EDITCONSORTIA Received in Consortia Manager!");

            MSG_RESP_EDITCONSORTIA message = (MSG_RESP_EDITCONSORTIA)NetMsg.Cast<MSG_RESP_EDITCONSORTIA>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_EDITCONSORTIA",message);
        }

        /// <summary>
        /// Changes no state and forwards the member-list reply as payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIAMEMBER(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIAMEMBER Received in Consortia Manager!");

            MSG_RESP_CONSORTIAMEMBER message = (MSG_RESP_CONSORTIAMEMBER)NetMsg.Cast<MSG_RESP_CONSORTIAMEMBER>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAMEMBER",message);
        }

        /// <summary>
        /// Stores the server's buy-buffer id and count, then replaces the id with an active buff of
        /// the same group but a different id. The loop does not stop at a match, so the last
        /// matching slot in BufferInfo wins.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFERINFO(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIABUYBUFFERINFO Received in Consortia Manager!");

            MSG_RESP_CONSORTIABUYBUFFERINFO message = (MSG_RESP_CONSORTIABUYBUFFERINFO)NetMsg.Cast<MSG_RESP_CONSORTIABUYBUFFERINFO>(pMessage);

            consortiaData.m_ConsortiaBuyBufferInfo.BufferId = message.BufferId;
            consortiaData.m_ConsortiaBuyBufferInfo.Num = message.Num;

            if (consortiaData.m_ConsortiaBuyBufferInfo.BufferId != 0)
            {
                T_ConsortiaBuffInfo tmpT_ConsortiaBuffInfo = ConsortiaAllData.Instance.consortiaBuffInfoMap[consortiaData.m_ConsortiaBuyBufferInfo.BufferId];

                for (int i = 0; i < consortiaMyself.BufferLen; i++)
                {
                    T_ConsortiaBuffInfo tmpdata = ConsortiaAllData.Instance.consortiaBuffInfoMap[consortiaMyself.BufferInfo[i]];
                    if (tmpT_ConsortiaBuffInfo != null && tmpT_ConsortiaBuffInfo.BuffID != tmpdata.BuffID && tmpT_ConsortiaBuffInfo.GroupID == tmpdata.GroupID)
                    {
                        consortiaData.m_ConsortiaBuyBufferInfo.BufferId = tmpdata.BuffID;
                    }
                }
            }

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABUYBUFFERINFO",message);
        }

        /// <summary>
        /// The buy-buffer record is overwritten from the reply before ErrorCode is checked, so a
        /// failed reply also replaces it.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFER(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIAMEMBER Received in Consortia Manager!");

            MSG_RESP_CONSORTIABUYBUFFER message = (MSG_RESP_CONSORTIABUYBUFFER)NetMsg.Cast<MSG_RESP_CONSORTIABUYBUFFER>(pMessage);

            consortiaData.m_ConsortiaBuyBufferInfo.BufferId = message.BufferId;
            consortiaData.m_ConsortiaBuyBufferInfo.Num = message.ConsortiaBufferNum;

            if (message.ErrorCode == 0)
            {
                // Type 0 charges the buff's CostMoney against wealth, clamped at 0, just like the
                // level and buffer charges above.
                if (message.Type == 0)
                {
                    T_ConsortiaBuffInfo tmpT_ConsortiaBuffInfo = ConsortiaAllData.Instance.consortiaBuffInfoMap[message.BufferId];
                    if (consortiaMyself.Wealth > tmpT_ConsortiaBuffInfo.CostMoney)
                    {
                        consortiaMyself.Wealth -= tmpT_ConsortiaBuffInfo.CostMoney;
                    }
                    else
                    {
                        consortiaMyself.Wealth = 0;
                    }
                }
                else if (message.Type == 1)
                {
                    // Type 1 records the buffer id as both key and value, and only if it is not
                    // already present, so repeats do not change the entry.
                    if (!consortiaData.m_ConsortiaBufNum.ContainsKey(message.BufferId))
                    {
                        consortiaData.m_ConsortiaBufNum[message.BufferId] = message.BufferId;
                    }
                }

            }

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABUYBUFFER",message);
        }

        /// <summary>
        /// Changes no state and forwards the vote result as payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIAVOTE(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIAVOTE Received in Consortia Manager!");

            MSG_RESP_CONSORTIAVOTE message = (MSG_RESP_CONSORTIAVOTE)NetMsg.Cast<MSG_RESP_CONSORTIAVOTE>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAVOTE",message);
        }

        /// <summary>
        /// Changes no state and forwards the vote listing as payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIAVOTEINFO(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIAVOTEINFO Received in Consortia Manager!");

            MSG_RESP_CONSORTIAVOTEINFO message = (MSG_RESP_CONSORTIAVOTEINFO)NetMsg.Cast<MSG_RESP_CONSORTIAVOTEINFO>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIAVOTEINFO",message);
        }

        /// <summary>
        /// Changes no state and forwards the boss details as payload.
        /// </summary>
        public void OnMessageReceived_MSG_RESP_CONSORTIABOSSINFO(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_CONSORTIABOSSINFO Received in Consortia Manager!");

            MSG_RESP_CONSORTIABOSSINFO message = (MSG_RESP_CONSORTIABOSSINFO)NetMsg.Cast<MSG_RESP_CONSORTIABOSSINFO>(pMessage);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_CONSORTIABOSSINFO",message);
        }

        public void OnMessageReceived_MSG_RESP_ENTERCONSORTIABOSS(JALVEDOR.Network.IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_ENTERCONSORTIABOSS Received in Consortia Manager!");

            MSG_RESP_ENTERCONSORTIABOSS message = (MSG_RESP_ENTERCONSORTIABOSS)NetMsg.Cast<MSG_RESP_ENTERCONSORTIABOSS>(pMessage);
            // A reported boss HP of 0 clears the open-boss flag; any other value leaves the flag
            // as it was.
            if (message.BossHP == 0)
            {
                consortiaMyself.OpenConsortiaBoss = 0;
            }

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Consortia.CONSORTIA_RESPONSEP_ENTERCONSORTIABOSS",message);
        }

        private void EnterConsortiaBoss()
        {
        }

        #endregion
        #endregion

        #region outcoming messages
        /// <summary>
        /// String arguments are converted with Encoding.Default, so the bytes sent depend on the
        /// platform's default encoding, and a null string makes GetBytes throw. HeadId is cut to
        /// its low byte, so 300 is sent as 44.
        /// </summary>
        public void RequestCreateConsortia(long pUserId, string pName, string pProclaim, int pLimitBattlePower ,int pHeadId)
        {
            MSG_REQUEST_CREATECONSORTIA message = MsgFactory.Create<MSG_REQUEST_CREATECONSORTIA>();

            message.UserId = pUserId;
            
            message.Name = Encoding.Default.GetBytes(pName);

            message.Proclaim = Encoding.Default.GetBytes(pProclaim);

            message.LimitBattlePower = pLimitBattlePower;

            message.HeadId = (byte)pHeadId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Sends the first of two join requests; the second differs only in message type.
        /// </summary>
        public void RequestJoinConsortia(long pUserId, int pConsortiaId)
        {
            MSG_REQUEST_JOINCONSORTIA message = MsgFactory.Create<MSG_REQUEST_JOINCONSORTIA>();

            message.UserId = pUserId;

            message.ConsortiaId = pConsortiaId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Same fields as RequestJoinConsortia but sent as the JOINCONSORTIA2 message type.
        /// </summary>
        public void RequestJoinConsortia2(long pUserId, int pConsortiaId)
        {
            MSG_REQUEST_JOINCONSORTIA2 message = MsgFactory.Create<MSG_REQUEST_JOINCONSORTIA2>();

            message.UserId = pUserId;

            message.ConsortiaId = pConsortiaId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// The user to remove goes in DelUserId. The result shows up, if at all, through the
        /// broadcast handler's member-removal case.
        /// </summary>
        public void RequestConsortiaDelMember(long pUserId, int pDelUserId)
        {
            MSG_REQUEST_CONSORTIADELMEMBER message = MsgFactory.Create<MSG_REQUEST_CONSORTIADELMEMBER>();

            message.UserId = pUserId;

            message.DelUserId = pDelUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// The search name is encoded with Encoding.Default like the other text fields; passing
        /// null throws before anything is sent.
        /// </summary>
        public void RequestConsortiaRank(long pUserId, int pType , int pPageId, string pSearchName)
        {
            MSG_REQUEST_RANKCONSORTIA message = MsgFactory.Create<MSG_REQUEST_RANKCONSORTIA>();

            message.UserId = pUserId;

            message.Type = pType;

            message.PageId = pPageId;

            message.SearchName = Encoding.Default.GetBytes(pSearchName);


            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Asks for one consortium's proclaim by id; the reply is forwarded by the proclaim
        /// handler.
        /// </summary>
        public void RequestConsortiaProclaim(long pUserId, int pConsortiaId)
        {
            MSG_REQUEST_CONSORTIAPROCLAIM message = MsgFactory.Create<MSG_REQUEST_CONSORTIAPROCLAIM>();

            message.UserId = pUserId;

            message.ConsortiaId = pConsortiaId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// The limit is cast to uint, so a negative value wraps in the default unchecked context;
        /// for example, -1 is sent as 4294967295. HeadId keeps only its low byte.
        /// </summary>
        public void RequestEditConsortia(long pUserId, int pLimitBattlePower, int pHeadId, string pProclaim)
        {
            MSG_REQUEST_EDITCONSORTIA message = MsgFactory.Create<MSG_REQUEST_EDITCONSORTIA>();

            message.UserId = pUserId;

            message.LimitBattlePower = (uint)pLimitBattlePower;

            message.HeadId = (byte)pHeadId;

            message.Proclaim = Encoding.Default.GetBytes(pProclaim);

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Asks for the player's own consortium record, the data that consortiaMyself holds.
        /// </summary>
        public void RequestConsortiaMyself(long pUserId)
        {
            MSG_REQUEST_CONSORTIAMYSELF message = MsgFactory.Create<MSG_REQUEST_CONSORTIAMYSELF>();

            message.UserId = pUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Pages through member lists. The reply reaches listeners through the member handler's
        /// notification without changing local state.
        /// </summary>
        public void RequestConsortiaMember(long pUserId, int pPageId, int pConsortiaId, int pType)
        {
            MSG_REQUEST_CONSORTIAMEMBER message = MsgFactory.Create<MSG_REQUEST_CONSORTIAMEMBER>();

            message.UserId = pUserId;

            message.PageId = pPageId;

            message.ConsortiaId = pConsortiaId;

            message.Type = pType;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Type and Value are passed through unchanged; no local wealth is adjusted when this is
        /// sent.
        /// </summary>
        public void RequestConsortiaPresent(long pUserId, int pType, int pValue)
        {
            MSG_REQUEST_CONSORTIAPRESENT message = MsgFactory.Create<MSG_REQUEST_CONSORTIAPRESENT>();

            message.UserId = pUserId;

            message.Value = pValue;

            message.Type = pType;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Carries both the sender and the target user id; no local state changes on sending.
        /// </summary>
        public void RequestConsortiaGiven(long pUserId, long pObjUserId)
        {
            MSG_REQUEST_CONSORTIAGIVEN message = MsgFactory.Create<MSG_REQUEST_CONSORTIAGIVEN>();

            message.UserId = pUserId;

            message.ObjUserId = pObjUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Sends the upgrade request. Any level or buff change it causes is applied locally only
        /// when the matching broadcast arrives.
        /// </summary>
        public void RequestConsortiaUpgrade(long pUserId, int pType, int pBufferId)
        {
            MSG_REQUEST_CONSORTIAUPGRADE message = MsgFactory.Create<MSG_REQUEST_CONSORTIAUPGRADE>();

            message.UserId = pUserId;

            message.BufferId = pBufferId;

            message.Type = pType;

            ZenriTiaServerConnection.Instance.SendMessage(message);

        }

        /// <summary>
        /// Wealth and buy-buffer records are not touched here; they change only when the buy-buffer
        /// reply is handled.
        /// </summary>
        public void RequestConsortiaBuyBuffer(long pUserId, int pType, int pBufferId, int pNum)
        {
            MSG_REQUEST_CONSORTIABUYBUFFER message = MsgFactory.Create<MSG_REQUEST_CONSORTIABUYBUFFER>();

            message.UserId = pUserId;

            message.BufferId = pBufferId;

            message.Type = pType;

            message.Num = pNum;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }
        /// <summary>
        /// Sends the request that yields a buy-buffer info reply; that reply overwrites the
        /// buy-buffer record and remaps its id.
        /// </summary>
        public void RequestConsortiaBuyBufferInfo(long pUserId)
        {
            MSG_REQUEST_CONSORTIABUYBUFFERINFO message = MsgFactory.Create<MSG_REQUEST_CONSORTIABUYBUFFERINFO>();

            message.UserId = pUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Vote target is a user id.
        /// </summary>
        public void RequestConsortiaVote(long pUserId, long pVoteUserId)
        {
            MSG_REQUEST_CONSORTIAVOTE message = MsgFactory.Create<MSG_REQUEST_CONSORTIAVOTE>();

            message.UserId = pUserId;

            message.VoteUserId = pVoteUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Requests one page of vote information; results arrive as notification payload.
        /// </summary>
        public void RequestConsortiaVoteInfo(long pUserId, int pPageId)
        {
            MSG_REQUEST_CONSORTIAVOTEINFO message = MsgFactory.Create<MSG_REQUEST_CONSORTIAVOTEINFO>();

            message.UserId = pUserId;

            message.PageId = pPageId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Sends an OPENCONSORTIABOSS message for the given boss id; the open-boss flag is not
        /// changed here.
        /// </summary>
        public void RequestConsortiaBoss(long pUserId, int pBossId)
        {
            MSG_REQUEST_OPENCONSORTIABOSS message = MsgFactory.Create<MSG_REQUEST_OPENCONSORTIABOSS>();

            message.UserId = pUserId;

            message.BossId = pBossId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }
        /// <summary>
        /// Requests boss details, which the boss-info handler forwards as payload.
        /// </summary>
        public void RequestConsortiaBossInfo(long pUserId)
        {
            MSG_REQUEST_CONSORTIABOSSINFO message = MsgFactory.Create<MSG_REQUEST_CONSORTIABOSSINFO>();

            message.UserId = pUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Asks to enter the boss fight. The reply's BossHP decides whether the open-boss flag is
        /// cleared.
        /// </summary>
        public void RequestEnterConsortiaBossFighting(long pUserId)
        {
            MSG_REQUEST_ENTERCONSORTIABOSS message = MsgFactory.Create<MSG_REQUEST_ENTERCONSORTIABOSS>();

            message.UserId = pUserId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Reports a boss HP value and boss id supplied by the caller, sent as given.
        /// </summary>
        public void RequestAttackConsortiaBossHP(long pUserId, int pBossHP, int pBossId)
        {
            MSG_REQUEST_ATTACKCONSORTIABOSSHP message = MsgFactory.Create<MSG_REQUEST_ATTACKCONSORTIABOSSHP>();

            message.UserId = pUserId;

            message.BossHP = pBossHP;

            message.BossId = pBossId;
            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Job and Type are both cut to their low byte before sending.
        /// </summary>
        public void RequestSetConsortiaJob(long pUserId, long pObjUserId, int pJob, int pType)
        {
            MSG_REQUEST_CONSORTIASETJOB message = MsgFactory.Create<MSG_REQUEST_CONSORTIASETJOB>();

            message.UserId = pUserId;

            message.ObjUserId = pObjUserId;

            message.Job = (byte)pJob;

            message.Type = (byte)pType;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Requests one page of users awaiting authorisation.
        /// </summary>
        public void RequestConsortiaAuthUser(long pUserId, int pPageId)
        {
            MSG_REQUEST_CONSORTIAAUTHUSER message = MsgFactory.Create<MSG_REQUEST_CONSORTIAAUTHUSER>();

            message.UserId = pUserId;

            message.PageId = pPageId;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }

        /// <summary>
        /// Sends the caller's decision in Agree unchanged, with the target user in ObjUserId.
        /// </summary>
        public void RequestDelConsortiaAuthUser(long pUserId, long pObjUserId, int pAgree)
        {
            MSG_REQUEST_DEALCONSORTIAAUTHUSER message = MsgFactory.Create<MSG_REQUEST_DEALCONSORTIAAUTHUSER>();

            message.UserId = pUserId;

            message.ObjUserId = pObjUserId;

            message.Agree = pAgree;

            ZenriTiaServerConnection.Instance.SendMessage(message);
        }
        #endregion
        #endregion
    }
}
