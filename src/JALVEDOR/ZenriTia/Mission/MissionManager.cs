using JALVEDOR;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.UI;
using Network;

namespace JALVEDOR.ZenriTia.Mission
{
	/// <summary>
	/// Mission manager.
	/// </summary>
	public class MissionManager
	{
		/// <summary>
		/// Null until Create is called; Instance returns null before that, so callers must call
		/// Create first.
		/// </summary>
		private static MissionManager instance;
	
		private MissionSharedData sharedData;
		private DataContainer<MissionSharedData> sharedDataContainer;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="JALVEDOR.ZenriTia.Mission.MissionManager"/> class.
		/// </summary>
		private MissionManager()
		{
			// Initialize data source.
			sharedData = new MissionSharedData();
			
			// Crate binding data for passed missions info.
			sharedDataContainer = DataCenter.Instance.CreateData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data", sharedData);

			// Register network handler.
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_PASS_MISSIONSTAGE>(
				OnMessageReceived_MSG_RESP_PASS_MISSIONSTAGE, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ADD_MISSIONSTAGE_NUM>(
				OnMessageReceived_MSG_RESP_ADD_MISSIONSTAGE_NUM, ZenriTiaServerConnection.StateGame);

			// Register when player's own role info is received from the server.
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(
				OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
			
			// Register reset mission counter notification.
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MissionManager.MISSION_MANAGER_RESET_MISSION_COUNT", OnRequestToResetMissionCounterReceived);
		}
		
		/// <summary>
		/// Create this instance.
		/// </summary>
		public static void Create()
		{
			// Only the first call builds the manager, so the network handlers and the reset
			// listener are registered once.
			if (instance == null)
			{
				instance = new MissionManager();
			}	
		}
		
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		public static MissionManager Instance
		{
			get
			{
				return instance;	
			}
		}
		
		/// <summary>
		/// Clear cache data.
		/// </summary>
		public void Clear()
		{
			// Clears cached data and resets passed mission info, then notifies so bound views
			// redraw with empty progress.
			sharedData.Clear();
			sharedData.ResetPassedMissionInfo();
			sharedDataContainer.NotifyChange();
		}
		
		private void OnRequestToResetMissionCounterReceived()
		{
			MSG_REQUEST_ADD_MISSIONSTAGE_NUM msg = MsgFactory.Create<MSG_REQUEST_ADD_MISSIONSTAGE_NUM>();
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}
		
		/// <summary>
		/// raised when [message received MS g_ RESP_ PAS s_ MISSIONSTAGE].
		/// </summary>
		/// <param name='pMesssage'>
		/// P messsage.
		/// </param>
		private void OnMessageReceived_MSG_RESP_PASS_MISSIONSTAGE(IMessage pMesssage)
		{
			MSG_RESP_PASS_MISSIONSTAGE msg = NetMsg.Cast<MSG_RESP_PASS_MISSIONSTAGE>(pMesssage);

			// Loops over DataLen, not Data's length, so only the first DataLen entries are
			// applied.
			for (int i = 0; i < msg.DataLen; ++i)
			{
				sharedData.SetPassedMissionInfo(msg.Data[i].MissionStageId, msg.Data[i].Rating);
			}

			sharedDataContainer.NotifyChange();
		}	

		/// <summary>
		/// update mission progress.
		/// </summary>
		/// <param name='pMissionID'>
		/// mission's id
		/// </param>
		/// <param name='pWinFlag'>
		/// flag number for star count.
		/// </param>		
		public void UpdateMissionProgress(int pMissionID, byte pWinFlag)
		{
			// A result only replaces the stored rating when it earns more stars, so replaying a
			// mission never lowers the best rating.
			int starCount = JALVEDOR.UI.UIUtil.GetFlameCount(pWinFlag);
			// if new star count is bigger than orig one.
			if( starCount > sharedData.GetStarCount(pMissionID)){ 

				// update and notify
				sharedData.SetPassedMissionInfo(pMissionID, starCount);
				sharedDataContainer.NotifyChange();
			}
		}

		/// <summary>
		/// Raised when [message received MS g_ RESP_ AD d_ MISSIONSTAGE_ NUM].
		/// </summary>
		/// <param name='pMesssage'>
		/// P messsage.
		/// </param>
		private void OnMessageReceived_MSG_RESP_ADD_MISSIONSTAGE_NUM(IMessage pMesssage)
		{
			MSG_RESP_ADD_MISSIONSTAGE_NUM msg = NetMsg.Cast<MSG_RESP_ADD_MISSIONSTAGE_NUM>(pMesssage);
			
			// The server sends the refresh delay as a relative time; it is stored as an absolute
			// timestamp. Example: now 1000, refresh 300 gives 1300.
			sharedData.SetMissionCountInfo(msg.MissionStageNum, Time.GetCurrentTimeStampSec() + (int)msg.MissionStageRefreshTime);
			sharedDataContainer.NotifyChange();
		}


		/// <summary>
		/// Raised when [message received MS g_ DBSERVE r_ ROLEINFO when login].
		/// </summary>
		/// <param name='pMesssage'>
		/// P messsage.
		/// </param>
		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMesssage)
		{			
			MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMesssage);
			// Role info can arrive for other users; only the logged-in player's own record updates
			// the mission count.
			if (msg.UserId != AuthManager.Instance.UserID)
			{
				return;
			}
		
			sharedData.SetMissionCountInfo(msg.MissionStageNum, Time.GetCurrentTimeStampSec() + (int)msg.MissionStageRefreshTime);
			sharedDataContainer.NotifyChange();
		}
	}
}
