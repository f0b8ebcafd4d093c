/*
 * RankingManager is a lazily created singleton that links ranking-screen UI notifications to
 * server requests and responses. Its constructor registers response handlers on the game
 * connection, subscribes to NotificationCenter events and publishes one RankingData object through
 * the DataCenter. Request methods turn a page and a ranking type into MSG_REQUEST_* messages.
 * Response handlers refill the buffers of that shared object and call NotifyChange so listeners
 * re-read it. Paging state (nCurPage, nSumPage, DataType) is shared between the request and
 * response paths, and building responses set the arena and guild hall availability flags.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.Log;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.DC;

public class RankingManager
{
    private const string COMPONENT_NAME = "RankingtManager";
    /// <summary>
    /// Both Instance and Create construct lazily into this field, so the constructor's handler
    /// registrations run once for the instance they create.
    /// </summary>
    private static RankingManager instance = null;

    private DataContainer<RankingData> rankingDataContainer = null;//ranking data
    private DataContainer<GangSharedData> gangDataContainer = null;//gang data

    /// <summary>
    /// The single RankingData object handed to the DataCenter. Every handler mutates it in place,
    /// then publishes it with rankingDataContainer.NotifyChange.
    /// </summary>
    private RankingData pRankingData { get; set; }
    public static RankingManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RankingManager();
            }
            return instance;
        }
    }

    private JALVEDOR.Log.ILogger Logger;

    private RankingManager()
    {
        Logger = new DummyLogger(System.UInt32.MaxValue, COMPONENT_NAME, 1);

        // All server handlers below are registered against ZenriTiaServerConnection.StateGame.
        ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;

        //message response:request ranking info
        connection.RegisterOnMessageReceivedDelegate<MSG_RESP_RANKINFO>(OnMessageReceived_MSG_RESP_RANKINFO, ZenriTiaServerConnection.StateGame);
        connection.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, ZenriTiaServerConnection.StateGame);
        connection.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD, ZenriTiaServerConnection.StateGame);

        //预约界面点击排行榜按钮，访问排行服务器，更新数据。
        NotificationCenter.Instance.AddListener<RankingDataPageType, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", OnRequestRankingInfo);
        NotificationCenter.Instance.AddListener<string, RankingDataType>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", OnRequestRankingInfoPage);//根据输入信息查询具体排行
        NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_MEMBER_LIST", RequestGangMember);


        connection.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIAMEMBER>(OnMessageReceived_MSG_RESP_CONSORTIAMEMBER, ZenriTiaServerConnection.StateGame);
        NotificationCenter.Instance.AddListener<int, int, string>("JALVEDOR.NC.Manager.Ranking.GANG_REQUEST_RANK", RequestGangRank);
        connection.RegisterOnMessageReceivedDelegate<MSG_RESP_RANKCONSORTIA>(OnMessageReceived_MSG_RESP_RANKCONSORTIA, ZenriTiaServerConnection.StateGame);
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_VIEW_GANG", RequestViewGang);
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKING_GANGDATA", RequestRankingGangData);
        NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_GANG_LIST", RequestGangList);

        // The gang container is looked up rather than created, so it must already exist. The
        // OnDataChanged subscription at the end of the constructor dereferences it.
        gangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");

        pRankingData = new RankingData();
        // CreateData registers pRankingData under this key. Later NotifyChange calls publish
        // mutations of this same object.
        rankingDataContainer = DataCenter.Instance.CreateData<RankingData>("JALVEDOR.SharedData.RankingData", pRankingData);

        gangDataContainer.OnDataChanged += OnGangDataGetChanged;

    }

    /// <summary>
    /// Forces construction, and with it the message and notification registrations, without reading
    /// Instance.
    /// </summary>
    public static void Create()
    {
        if (instance == null)
        {
            instance = new RankingManager();
        }
    }

    public void Clear()
    {
        pRankingData.Clear();
        rankingDataContainer.NotifyChange();
    }

    /// <summary>
    /// Flips IsReputation, then requests the first gang ranking page. True maps to sort type 0 and
    /// false to 1; for example, false becomes true and sends type 0.
    /// </summary>
    private void RequestGangList()
    {
        pRankingData.PersonalRankData.IsReputation = !pRankingData.PersonalRankData.IsReputation;
        RequestGangRank(pRankingData.PersonalRankData.IsReputation ? 0 : 1, 0, string.Empty);
    }

    /// <summary>
    /// Mirrors only whether the player has a gang. RequestRankingGangData reads this flag to decide
    /// whether to copy PlayerGangInfo.
    /// </summary>
    private void OnGangDataGetChanged(GangSharedData pGangData)
    {
        pRankingData.PersonalRankData.IsHavingGang = pGangData.IsPlayerHaveGang;
    }

    /// <summary>
    /// Searches only the gang page currently held in GangListBuffer. If the id is not there,
    /// PersonalRankData keeps its previous values, but the member request is still sent for pId.
    /// </summary>
    public void RequestViewGang(int pId)
    {
        List<GangSharedData.GangInfo> tLists = pRankingData.GangListBuffer.GangInfos;
        for (int i = 0; i < tLists.Count; ++i)
        {
            if (tLists[i].GangID == pId)
            {
                pRankingData.PersonalRankData.ID = tLists[i].GangID;
                pRankingData.PersonalRankData.Icon = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(tLists[i].IconID).ImageIcon;
                pRankingData.PersonalRankData.BattlePower = (int)tLists[i].BattlePower;
                pRankingData.PersonalRankData.Wealth = (int)tLists[i].Wealth;
                pRankingData.PersonalRankData.Name = tLists[i].Name;
                pRankingData.PersonalRankData.RankId = tLists[i].RankID;
                // The member text is built from the current and maximum member counts by
                // TextHelper.GetDividedText.
                pRankingData.PersonalRankData.MemberInfo = TextHelper.GetDividedText(tLists[i].MemberCount, tLists[i].MaxMemberCount);
                break;
            }
        }

        // Uses the same sort mapping as RequestGangList: 0 when IsReputation is set, 1 otherwise.
        RequestGangMember(pId, 0, pRankingData.PersonalRankData.IsReputation ? 0 : 1);
    }

    /// <summary>
    /// Callers pass pType 0 for the battle-power ranking and 1 for wealth. The search name is UTF-8
    /// encoded and copied to the start of msg.SearchName; an empty string copies zero bytes.
    /// </summary>
    public void RequestGangRank(int pType, int pPageId, string pSearchName)
    {
        MSG_REQUEST_RANKCONSORTIA msg = MsgFactory.Create<MSG_REQUEST_RANKCONSORTIA>();
        msg.UserId = AuthManager.Instance.UserID;
        msg.Type = pType;
        msg.PageId = pPageId;
        byte[] tNameBytes = System.Text.Encoding.UTF8.GetBytes(pSearchName);
        System.Buffer.BlockCopy(tNameBytes, 0, msg.SearchName, 0, tNameBytes.Length);

        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

    /// <summary>
    /// Chooses GuildBattlePower when IsReputation is set and GuildWealth otherwise. When the player
    /// has a gang, it overwrites PersonalRankData with the player's own gang. It notifies listeners
    /// in either case.
    /// </summary>
    private void RequestRankingGangData()
    {
        pRankingData.DataType = pRankingData.PersonalRankData.IsReputation ? RankingDataType.GuildBattlePower : RankingDataType.GuildWealth;
        if (pRankingData.PersonalRankData.IsHavingGang)
        {
            var pInfo = gangDataContainer.Data.PlayerGangInfo;
            pRankingData.PersonalRankData.ID = pInfo.GangID;
            pRankingData.PersonalRankData.Icon = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(pInfo.IconID).ImageIcon;
            pRankingData.PersonalRankData.BattlePower = (int)pInfo.BattlePower;
            pRankingData.PersonalRankData.Wealth = (int)pInfo.Wealth;
            pRankingData.PersonalRankData.Name = pInfo.Name;
            pRankingData.PersonalRankData.RankId = pInfo.RankID;
            pRankingData.PersonalRankData.MemberInfo = TextHelper.GetDividedText(pInfo.MemberCount, pInfo.MaxMemberCount);
        }

        rankingDataContainer.NotifyChange();
    }

    #region 番号列表消息处理
    public void OnMessageReceived_MSG_RESP_RANKCONSORTIA(IMessage pMessage)
    {
        MSG_RESP_RANKCONSORTIA tMsg = NetMsg.Cast<MSG_RESP_RANKCONSORTIA>(pMessage);
        // Responses are ignored unless the cast succeeds and the UserId matches the logged-in
        // user.
        if (tMsg != null && tMsg.UserId == AuthManager.Instance.UserID)
        {
            // The buffer is cleared first, so it holds only the latest page.
            pRankingData.GangListBuffer.Clear();
            pRankingData.GangListBuffer.GangCount = tMsg.ConsortiaCount;
            pRankingData.GangListBuffer.PageId = tMsg.PageId;
            pRankingData.GangListBuffer.SortType = tMsg.Type;

            pRankingData.nCurPage = pRankingData.GangListBuffer.PageId;
            // Ten gangs per page, rounded up: 25 gangs gives (25+9)/10 = 3 pages, and 0 gangs
            // gives 0 pages.
            pRankingData.nSumPage = (pRankingData.GangListBuffer.GangCount + 9) / 10;

            // When DataLen is 0 the buffer is left empty and paging is updated, but
            // RequestRankingGangData is not called, so this handler sends no NotifyChange.
            if (tMsg.DataLen > 0)
            {
                for (int i = 0; i < tMsg.DataLen; i++)
                {
                    GangSharedData.GangInfo tGangInfo = new GangSharedData.GangInfo();
                    MSG_RESP_RANKCONSORTIA_TEMP tMsgTemp = tMsg.Data[i];
                    // Names arrive as fixed byte arrays. Only the bytes up to the C-string length
                    // from JALVEDOR.Text.GetCStringSize are decoded as UTF-8.
                    tGangInfo.Name = System.Text.Encoding.UTF8.GetString(tMsgTemp.ConsortiaName, 0, JALVEDOR.Text.GetCStringSize(tMsgTemp.ConsortiaName));
                    tGangInfo.LeaderName = System.Text.Encoding.UTF8.GetString(tMsgTemp.Name, 0, JALVEDOR.Text.GetCStringSize(tMsgTemp.Name));
                    tGangInfo.GangID = tMsgTemp.ConsortiaId;
                    tGangInfo.RankID = tMsgTemp.ConsortiaRankId;
                    tGangInfo.Wealth = tMsgTemp.Wealth;
                    tGangInfo.BattlePower = tMsgTemp.BattlePower;
                    tGangInfo.MinBattlePowerRequirement = tMsgTemp.LimitBattlePower;
                    tGangInfo.Level = tMsgTemp.Level;
                    tGangInfo.MemberCount = tMsgTemp.Member;
                    tGangInfo.MaxMemberCount = tMsgTemp.MaxMember;
                    tGangInfo.IconID = tMsgTemp.HeadId;

                    pRankingData.GangListBuffer.GangInfos.Add(tGangInfo);
                }

                // Recomputes DataType and the player's own gang entry from the fresh list, then
                // notifies listeners.
                RequestRankingGangData();
            }
        }
    }
    #endregion 番号列表消息处理

    #region 成员列表消息处理
    public void RequestGangMember(int pGangId, int pPageId, int pType)
    {
        // DataType switches to GuildMember as soon as the request is sent, before any response
        // arrives.
        pRankingData.DataType = RankingDataType.GuildMember;

        MSG_REQUEST_CONSORTIAMEMBER msg = MsgFactory.Create<MSG_REQUEST_CONSORTIAMEMBER>();
        msg.UserId = AuthManager.Instance.UserID;
        msg.PageId = pPageId;
        msg.ConsortiaId = pGangId;
        msg.Type = pType;
        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

    public void OnMessageReceived_MSG_RESP_CONSORTIAMEMBER(IMessage pMessage)
    {
        MSG_RESP_CONSORTIAMEMBER tMsg = NetMsg.Cast<MSG_RESP_CONSORTIAMEMBER>(pMessage);
        if (tMsg != null && tMsg.UserId == AuthManager.Instance.UserID)
        {
            // An empty response leaves the previous MemberListBuffer contents in place, yet
            // listeners are still notified below.
            if (tMsg.DataLen > 0)
            {
                pRankingData.MemberListBuffer.Clear();
                pRankingData.MemberListBuffer.GangId = tMsg.ConsortiaId;
                pRankingData.MemberListBuffer.MemberCount = tMsg.MemberCount;
                pRankingData.MemberListBuffer.PageId = tMsg.PageId;
                pRankingData.MemberListBuffer.SortType = tMsg.Type;

                for (int i = 0; i < tMsg.DataLen; i++)
                {
                    GangSharedData.GangMemberInfo tMemberInfo = new GangSharedData.GangMemberInfo();
                    MSG_RESP_CONSORTIAMEMBER_TEMP tMsgTemp = tMsg.Data[i];
                    tMemberInfo.UserID = tMsgTemp.UserId;
                    tMemberInfo.Name = System.Text.Encoding.UTF8.GetString(tMsgTemp.Name, 0, JALVEDOR.Text.GetCStringSize(tMsgTemp.Name));
                    tMemberInfo.BattlePower = tMsgTemp.BattlePower;
                    tMemberInfo.HeroChipDonation = tMsgTemp.ThrowHeroChip;
                    tMemberInfo.CreditDonation = tMsgTemp.ThrowCredit;
                    tMemberInfo.LogoutDay = tMsgTemp.LogoutDay;
                    tMemberInfo.SortGameServerId = tMsgTemp.SortGameServerId;
                    tMemberInfo.GameServerId = tMsgTemp.GameServerId;
                    tMemberInfo.Job = tMsgTemp.Job;

                    pRankingData.MemberListBuffer.MemberInfos.Add(tMemberInfo);
                }
            }
            rankingDataContainer.NotifyChange();
        }
    }
    #endregion 成员列表消息处理

    /// <summary>
    /// 监听通知，当建筑创建完毕时。
    /// </summary>
    private void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMessage)
    {
        //如果斗技场可用，不用再想上下查找了。
        if (!this.pRankingData.IsFightClubBuildingAvailable ||
            !this.pRankingData.IsGangBuildingAvailable)
        {
            // Reached only while at least one of the two availability flags is still unset. Once
            // both are set, these messages are not inspected.
            MSG_RESP_CREATEBUILD msg = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
            System.Int32 buildingId = msg.BuildingId;

            // Only Arena and GuildHall building types matter. Each sets its flag and notifies
            // listeners.
            BuildingDataBag.BuildingType pType = BuildingDataBag.GetBuildingType(buildingId);

            if (BuildingDataBag.BuildingType.Arena == pType)
            {
                this.pRankingData.SetFightClubBuildingAvailable();

                rankingDataContainer.NotifyChange();
            }

            if (BuildingDataBag.BuildingType.GuildHall == pType)
            {
                pRankingData.SetGangBuildingAvailable();

                rankingDataContainer.NotifyChange();
            }
        }
    }

    /// <summary>
    /// 监听通知，在进入游戏后获取建筑信息
    /// </summary>
    private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
    {
        // 如果斗技场可用，不用再想上下查找了。
        if (!this.pRankingData.IsFightClubBuildingAvailable ||
            !this.pRankingData.IsGangBuildingAvailable)
        {
            MSG_RESP_BUILDINFO msg = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

            int tCount = msg.DataLen;
            int tBuildingId = -1;//建筑ID

            // Building lists for other users are skipped.
            if (msg.UserId == AuthManager.Instance.UserID)
            {
                for (int i = 0; i < tCount; ++i)
                {
                    tBuildingId = msg.Data[i].BuildingId;
                    if (BuildingDataBag.GetBuildingType(tBuildingId) == BuildingDataBag.BuildingType.Arena)
                    {
                        this.pRankingData.SetFightClubBuildingAvailable();

                        rankingDataContainer.NotifyChange();

                        // The scan stops once both flags are set. Otherwise it continues, and
                        // every further arena or guild hall match notifies again.
                        if (this.pRankingData.IsGangBuildingAvailable)
                        {
                            break;
                        }
                    }

                    if (BuildingDataBag.GetBuildingType(tBuildingId) == BuildingDataBag.BuildingType.GuildHall)
                    {
                        pRankingData.SetGangBuildingAvailable();

                        rankingDataContainer.NotifyChange();

                        if (this.pRankingData.IsFightClubBuildingAvailable)
                        {
                            break;
                        }
                    }

                }
            }
        }
    }

    /// <summary>
    /// Unlike the gang handlers, this one compares no user id; interpretation of the message is
    /// left to RankingData.UpdateData.
    /// </summary>
    private void OnMessageReceived_MSG_RESP_RANKINFO(IMessage pMessage)
    {
        MSG_RESP_RANKINFO msgResp = NetMsg.Cast<MSG_RESP_RANKINFO>(pMessage);

        pRankingData.UpdateData(msgResp);
        rankingDataContainer.NotifyChange();
    }

    //输入文本页查询具体排行
    private void OnRequestRankingInfoPage(string strPage, RankingDataType pType)
    {
        // Collects digits up to the first '/', so "3/12" yields "3". Any other character shows
        // error text 153 and aborts.
        string nPage = string.Empty;
        for (int i = 0; i < strPage.Length; ++i)
        {
            if (string.Equals(strPage[i].ToString(), "/")) { break; }

            if (!Char.IsNumber(strPage[i]))
            {
                string tInputUidText = TextHelper.GetText(153);
                OverScreenText.Push(tInputUidText, OverScreenText.Intention.Error);
                return; //不是数字
            }

            nPage += strPage[i].ToString();
        }

        // Covers empty input and input that starts with '/'.
        if (string.IsNullOrEmpty(nPage))
        {
            string tInputUidText = TextHelper.GetText(153);
            OverScreenText.Push(tInputUidText, OverScreenText.Intention.Error);
            return;
        }

        SopDebugLog.Log("on button search get click");

        int typeTemp = 0;

        //进入排行榜个人查询
        int tPageTemp = -1;
        // Char.IsNumber also accepts non-ASCII numeric characters that int.TryParse rejects.
        // Values too large for an int also fail here.
        if (!int.TryParse(nPage, out tPageTemp))
        {
            OverScreenText.Push(TextHelper.GetText(153), OverScreenText.Intention.Error);
            return;
        }
        // The typed page is one-based and the request page zero-based, so "3" becomes 2.
        tPageTemp--;//服务器的页码比其次多1

        // Arena maps to 1, any type at or after GuildBattlePower in enum order maps to 2, and
        // every other type maps to 0.
        if (pType == RankingDataType.Arena)
        {
            typeTemp = 1;
        }
        else if (pType >= RankingDataType.GuildBattlePower)
        {
            typeTemp = 2;
        }

        // Clamps to the known range. With nSumPage 3, input 7 becomes 6 and is clamped to 2. With
        // nSumPage 0, the value clamps to -1 and then to 0.
        if (tPageTemp > pRankingData.nSumPage - 1) { tPageTemp = pRankingData.nSumPage - 1; }
        if (tPageTemp < 0) { tPageTemp = 0; }

        // Nothing is sent when this page and type are already shown. Unlike OnRequestRankingInfo,
        // this path does not store nCurPage or DataType; for gang rankings, the response sets
        // nCurPage.
        if (tPageTemp == pRankingData.nCurPage && pType == pRankingData.DataType) { return; }

        Logger.Log(new string[]{
						"######## _RankingRequestRankInfo:page:" + tPageTemp +
						"type;" + typeTemp
					});

        if (pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth)
        {
            RequestGangRank(pType == RankingDataType.GuildBattlePower ? 0 : 1, tPageTemp, string.Empty);
        }
        else
        {
            RankingRequestRankInfo(tPageTemp, typeTemp);
        }
    }

    /// <summary>
    /// Here typeTemp is 2 only for GuildBattlePower. GuildWealth does not need it because it goes
    /// through RequestGangRank.
    /// </summary>
    private void OnRequestRankingInfo(RankingDataPageType pPage, RankingDataType pType)
    {
        int typeTemp = 0;
        int pageTemp = -1;

        if (pType == RankingDataType.Arena)
        {
            typeTemp = 1;
        }
        else if (pType == RankingDataType.GuildBattlePower)
        {
            typeTemp = 2;
        }



        //page只存储这一页。
        switch (pPage)
        {
            // Player rankings request page -1, while gang rankings re-request the stored current
            // page.
            case RankingDataPageType.Current:
                pageTemp = -1;

                if (pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth)
                {
                    pageTemp = pRankingData.nCurPage;
                }
                break;
            case RankingDataPageType.First:
                pageTemp = 0;
                break;
            // Past the last page nothing is sent, but listeners are notified so the view refreshes
            // with unchanged data. For example, nCurPage 2 with nSumPage 3 gives 3 > 2, so the
            // method returns.
            case RankingDataPageType.Next:
                pageTemp = pRankingData.nCurPage + 1;
                if (pageTemp > pRankingData.nSumPage - 1)
                {
                    rankingDataContainer.NotifyChange();
                    return;
                }
                break;
            case RankingDataPageType.Previous:
                // Before the first page the same thing happens: nothing is sent and listeners are
                // notified.
                pageTemp = pRankingData.nCurPage - 1;
                if (pageTemp < 0)
                {
                    rankingDataContainer.NotifyChange();
                    return;
                }
                break;
            case RankingDataPageType.Last:
                pageTemp = pRankingData.nSumPage - 1;
                break;
            default:
                pageTemp = -1;
                break;
        }

        // Skips the request when both page and type match the stored state.
        if (pageTemp == pRankingData.nCurPage && pType == pRankingData.DataType) { return; }

        // The stored type and page are updated before the response arrives.
        pRankingData.DataType = pType;
        pRankingData.nCurPage = pageTemp;

        if (pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth)
        {
            RequestGangRank(pType == RankingDataType.GuildBattlePower ? 0 : 1, pageTemp, string.Empty);
        }
        else
        {
            RankingRequestRankInfo(pageTemp, typeTemp);
        }
    }

    /// <summary>
    /// Callers pass type 1 for the arena ranking, 2 for guild battle power and 0 otherwise, with a
    /// zero-based page, or -1 from the Current case.
    /// </summary>
    private void RankingRequestRankInfo(int pPage, int pType)
    {
        MSG_REQUEST_RANKINFO msg = MsgFactory.Create<MSG_REQUEST_RANKINFO>();
        msg.Type = pType;
        msg.PageId = pPage;   // 查找第X页的结果
        msg.UserId = AuthManager.Instance.UserID;

        ZenriTiaServerConnection.Instance.SendMessage(msg);
    }

}
