/*
 * Holds the single GangManager, its shared gang state, and the wiring that connects the manager to
 * the rest of the game. Create must run before Instance is used, because Instance returns whatever
 * Create last stored. The private constructor builds one GangSharedData and registers it with
 * DataCenter. It then subscribes the request methods to NotificationCenter keys and the response
 * handlers to server message types. Other code thus starts requests by posting notifications and
 * reads results from the container or from notification callbacks.
 */
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Gang
{
    public partial class GangManager
    {
        /// <summary>
        /// This field stays null until Create runs; nothing here creates it lazily.
        /// </summary>
        static GangManager instance = null;

        public static GangManager Instance
        {
            get
            {
                // The branch is empty, so a call made before Create returns null.
                if(object.ReferenceEquals(null, instance))
                {}
                return instance;
            }
        }

        /// <summary>
        /// Each call builds a new manager and replaces the stored one. The constructor registers
        /// every listener and handler, so each call registers them again.
        /// </summary>
        public static void Create()
        {
            instance = new GangManager();
        }


        /// <summary>
        /// Wraps gangSharedData for DataCenter. Handlers call its NotifyChange after changing the
        /// data, so subscribers see the update.
        /// </summary>
        DataContainer<GangSharedData> gangSharedDataContainer;

        private GangManager()
        {
            // The shared data must exist before CreateData, which receives this same instance; the
            // handlers later change it in place.
            gangSharedData = new GangSharedData();
            gangSharedDataContainer = DataCenter.Instance.CreateData<GangSharedData>("JALVEDOR.SharedData.GangSharedData", gangSharedData);

            #region NC Listeners
            //!< 监听工会创建请求
            NotificationCenter.Instance.AddListener<GangSharedData.GangInfo>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_CREATE", RequestCreateGang);

            //!< 工会创建回应
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATECONSORTIA>(OnMessageReceived_MSG_RESP_CREATECONSORTIA, ZenriTiaServerConnection.StateGame);

            //!< 请求工会公告
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_NOTICE", RequestGangNotice);

            //!< 请求工会公告回应
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIAPROCLAIM>(OnMessageReceived_MSG_RESP_CONSORTIAPROCLAIM, ZenriTiaServerConnection.StateGame);


            //!< 请求玩家自己的补充工会属性
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIAMYSELF>(OnMessageReceived_MSG_RESP_CONSORTIAMYSELF, ZenriTiaServerConnection.StateGame);


            //!< 工会Buffer (EnterGam时返回)
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);

            //!< 工会聊天（MSG_RESP_CONSORTIACHATBRO）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIACHATBRO>(OnMessageReceived_MSG_RESP_CONSORTIACHATBRO, ZenriTiaServerConnection.StateGame);

            //!< 请求工会成员列表 （GANG_REQ_CONSORTIAMEMBER）
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", RequestGangMember);

            //!< 回应请求工会成员列表（GANG_RESP_CONSORTIAMEMBER） 
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIAMEMBER>(OnMessageReceived_MSG_RESP_CONSORTIAMEMBER, ZenriTiaServerConnection.StateGame);

            //!< 请求工会申请者列表（GANG_REQ_CONSORTIAAUTHUSER）
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", RequestGangApplicant);

            //!< 请求处理工会申请者（GANG_REQ_DEALCONSORTIAAUTHUSER）
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_ACCEPT", AcceptGangApplicant);
            // Accept and reject use separate keys, and both carry only the applicant ID. The Agree
            // value depends on which method receives it.
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_REJECT", RejectGangApplicant);

            //!< 回应请求工会申请者列表（GANG_RESP_CONSORTIAAUTHUSER）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIAAUTHUSER>(OnMessageReceived_MSG_RESP_CONSORTIAAUTHUSER, ZenriTiaServerConnection.StateGame);

            //!< 回应请求处理工会申请者（GANG_RESP_DEALCONSORTIAAUTHUSER）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_DEALCONSORTIAAUTHUSER>(OnMessageReceived_MSG_RESP_DEALCONSORTIAAUTHUSER, ZenriTiaServerConnection.StateGame);

            //!< 工会编辑请求（GANG_REQ_EDITCONSORTIA）
            NotificationCenter.Instance.AddListener<int, int, string>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_EDIT", RequestEditGang);

            //!< 工会编辑回复（GANG_RESP_EDITCONSORTIA）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_EDITCONSORTIA>(OnMessageReceived_MSG_RESP_EDITCONSORTIA, ZenriTiaServerConnection.StateGame);

            //!< 捐献
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DONATION", RequestDonation);


            //!< 请求删除工会成员（GANG_REQ_CONSORTIADELMEMBER）
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", RequestDeleteMember);

            //!< 回应删除工会成员数据（GANG_REQ_CONSORTIADELMEMBER）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIADELMEMBER>(OnMessageReceived_MSG_RESP_CONSORTIADELMEMBER, ZenriTiaServerConnection.StateGame);

            //!< 请求加入工会（GANG_REQ_JOINCONSORTIA2）
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_JOIN2", RequestJoinGang2);

            //!< 回应请求加入工会（GANG_RESP_JOINCONSORTIA2）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_JOINCONSORTIA2>(OnMessageReceived_MSG_RESP_JOINCONSORTIA2, ZenriTiaServerConnection.StateGame);

            //!< 请求公会升级或旗帜升级（GANG_REQ_CONSORTIAUPGRADE）
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_UPGRADE", RequestGangUpgrade);

            //!< 设置成员职位属性或解雇生效（GANG_REQ_CONSORTIASETJOB）
            NotificationCenter.Instance.AddListener<long, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_SET_JOB", RequestSetJob);

            //!< 回应设置职位属性或解雇生效（GANG_RESP_CONSORTIASETJOB）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIASETJOB>(OnMessageReceived_MSG_RESP_CONSORTIASETJOB, ZenriTiaServerConnection.StateGame);

            //!< 会长禅让
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_GIVEN", RequestGangGiven);

            //!< 请求工会Buffer值（GANG_REQ_CONSORTIABUYBUFFERINFO）
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG_INFO", RequestGangBuyFlagInfo);

            //!< 回应请求工会Buffer值（GANG_RESP_CONSORTIABUYBUFFERINFO）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIABUYBUFFERINFO>(OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFERINFO, null);


            //!< 请求购买工会Buffer（GANG_REQ_CONSORTIABUYBUFFER）
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG", RequestGangBuyFlag);

            //!< 回应购买工会Buffer（GANG_RESP_CONSORTIABUYBUFFER）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CONSORTIABUYBUFFER>(OnMessageReceived_MSG_RESP_CONSORTIABUYBUFFER, null);

            //!< 请求工会排序（GANG_REQ_RANKCONSORTIA）
            NotificationCenter.Instance.AddListener<int, int, string>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_RANK", RequestGangRank);

            //!< 回应工会排序请求（GANG_RESP_RANKCONSORTIA）
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_RANKCONSORTIA>(OnMessageReceived_MSG_RESP_RANKCONSORTIA, ZenriTiaServerConnection.StateGame);

            #endregion
        }

        /// <summary>
        /// Resets all gang state and notifies listeners. The broadcast handler performs the same
        /// reset when the player is removed from the gang.
        /// </summary>
        public void Clear()
        {
            gangSharedData.Clear();
            gangSharedDataContainer.NotifyChange();
        }

        /// <summary>
        /// Private auto-property shared by both parts of the partial class. In the code here it is
        /// set only in the constructor.
        /// </summary>
        private GangSharedData gangSharedData
        {
            set;
            get;
        }

        /// <summary>
        /// Uses one flag, looked up by its MagicID, and notifies listeners; ConsumeFlagByMagicID
        /// does the count bookkeeping.
        /// </summary>
        public void ConsumeFlagInBattle(int pMagicId)
        {
            gangSharedData.PlayerGangFlagInfo.ConsumeFlagByMagicID(pMagicId);
            gangSharedDataContainer.NotifyChange();
        }
    }
}
