/*
 * Keeps the battle report mail list in a shared DataCenter container and talks to the game server
 * for it. The manager is a lazily created singleton. Its constructor registers handlers for three
 * server responses, valid in the game state, and two NotificationCenter listeners. UI requests
 * arrive as int notifications and are turned into server messages. Responses either update the
 * shared BattleReportData and call NotifyChange, or are forwarded unchanged as another
 * notification.
 */
using JALVEDOR.NC;
using JALVEDOR.DC;
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.Log;

public class BattleReportManager
{
    private const string COMPONENT_NAME = "BattleReportManager"; 
    /// <summary>
    /// Created with uint.MaxValue as its first argument and this component's name.
    /// </summary>
    private JALVEDOR.Log.DummyLogger Logger;
    /// <summary>
    /// The container is published under a fixed key, so other code can observe battleReportData and
    /// be told when NotifyChange runs.
    /// </summary>
    private JALVEDOR.DC.DataContainer<BattleReportData> battleReportDataContainer;
    private BattleReportData battleReportData { get; set; }

    /// <summary>
    /// Private, so the only way to create the manager is through Instance or Init. Both create it
    /// at most once.
    /// </summary>
    private BattleReportManager()
    {
        Logger = new JALVEDOR.Log.DummyLogger(uint.MaxValue, COMPONENT_NAME, 1);
        var ZenriTiaConnection = JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance;
        ZenriTiaConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_EMAILINFO>(OnMessageReceived_MSG_RESP_EMAILINFO, JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.StateGame);
        ZenriTiaConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_NEWEMAILNOTICE>(OnMessageReceived_MSG_RESP_NEWEMAILNOTICE, JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.StateGame);
        ZenriTiaConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_READEMAIL>(OnMessageReceived_MSG_RESP_READEMAIL, JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.StateGame);

        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_EMAILINFO", RequestEmailInfo);
        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_READEMAIL", RequestReadEmail);
        battleReportData = new BattleReportData();
        // The data object must exist before the container wraps it. Any response handler that
        // fires after registration then finds it in place.
        battleReportDataContainer = DataCenter.Instance.CreateData<BattleReportData>("JALVEDOR.SharedData.BattleReportData", battleReportData);
    }

    private static BattleReportManager instance;
    public static BattleReportManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new BattleReportManager();
            }
                
            return instance;
        }
    }

    /// <summary>
    /// Same lazy creation as Instance, without returning it. Calling it early registers the network
    /// and notification handlers before any request is made.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            instance = new BattleReportManager();
        }
    }

    /// <summary>
    /// Empties the cached mail data and tells container observers about it.
    /// </summary>
    public void Clear()
    {
        battleReportData.Clear();
        battleReportDataContainer.NotifyChange();
    }

    /// <summary>
    /// Sends a read request for one mail, keyed by AutoId. The reply is handled in
    /// OnMessageReceived_MSG_RESP_READEMAIL.
    /// </summary>
    private void RequestReadEmail(int EmailID)
    {
        Logger.Log(" --------------------------RequestReadEmail-----------EmailID:" + EmailID.ToString());
        var ZenriTiaServerConnection = JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance;
        var msg = MsgFactory.Create<MSG_REQUEST_READEMAIL>();
        msg.AutoId = EmailID;
        ZenriTiaServerConnection.SendMessage(msg);
    }

    /// <summary>
    /// Records the requested page before sending. The EMAILINFO handler compares each reply's
    /// PageId against this value. For example, if page 1 and then page 2 are requested, a late
    /// page-1 reply is discarded.
    /// </summary>
    private void RequestEmailInfo(int nPageId)
    {
        Logger.Log(" --------------------------RequestEmailInfo-----------pageid:"+nPageId.ToString());
        var ZenriTiaServerConnection = JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance;
        var msg = MsgFactory.Create<MSG_REQUEST_EMAILINFO>();
        msg.PageId = nPageId;
        battleReportData.SetCurrentEmailPageID(nPageId);
        ZenriTiaServerConnection.SendMessage(msg);
    }

    private void OnMessageReceived_MSG_RESP_READEMAIL(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_READEMAIL resp = NetMsg.Cast<MSG_RESP_READEMAIL>(pMessage);
        Logger.Log(("######## MSG_RESP_READEMAIL Received in BattleReportManager! msg current EmailCount:" + resp.AutoId.ToString()));
        // Nothing is stored here. The cast response goes straight to listeners of the READEMAIL
        // response notification.
        NotificationCenter.Instance.Notify<MSG_RESP_READEMAIL>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", resp); 
    }


    private void OnMessageReceived_MSG_RESP_NEWEMAILNOTICE(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_NEWEMAILNOTICE resp = NetMsg.Cast<MSG_RESP_NEWEMAILNOTICE>(pMessage);
        Logger.Log(("######## MSG_RESP_NEWEMAILNOTICE Received in BattleReportManager! msg current EmailCount:" + resp.NewEmailCount.ToString()));
        // Stores the count from the server and pushes it to container observers.
        battleReportData.SetNewMailCount(resp.NewEmailCount);
        battleReportDataContainer.NotifyChange();
    }

    private void OnMessageReceived_MSG_RESP_EMAILINFO(JALVEDOR.Network.IMessage pMessage)
    {
        MSG_RESP_EMAILINFO resp = NetMsg.Cast<MSG_RESP_EMAILINFO>(pMessage);
        Logger.Log("######## _MSG_RESP_EMAILINFO Received in BattleReportManager! msg current EmailCount:" 
            + resp.EmailCount.ToString() + "PageId:" + resp.PageId.ToString());
        // Replies for any page other than the last one requested are dropped. Nothing is added and
        // observers are not notified.
        if (battleReportData.GetCurrentEmailPage() != resp.PageId)
        {
            return;
        }
        // Appends the first DataLen entries of resp.Data in order. DataLen, not the array length,
        // decides how many are read.
        for (int i = 0; i < resp.DataLen; i++)
        {
            battleReportData.AddEmailData(resp.Data[i]);
        }

        battleReportDataContainer.NotifyChange();
    }

}
