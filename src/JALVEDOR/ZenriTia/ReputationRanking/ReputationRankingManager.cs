/*
 * Keeps the reputation ranking title's level and status in a DataCenter container. That state is
 * refreshed from the role info and reward response messages. The three reputation notifications
 * turn into status, level-up or reward requests to the server. The singleton is created lazily
 * through Instance or Create, and its constructor registers the message handlers for the game
 * state. Every change to level or status ends with NotifyChange so container listeners see both
 * fields together.
 */
using JALVEDOR;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.ReputationRanking
{
	public class ReputationRankingManager
	{
		private DataContainer<RepRankingTitleData> dataContainer;
		private RepRankingTitleData data;

		private ReputationRankingManager ()
		{
			data = new RepRankingTitleData();
			// The container wraps this same object, so later changes to data are what NotifyChange
			// publishes.
			dataContainer = DataCenter.Instance.CreateData<RepRankingTitleData>("JALVEDOR.SharedData.RepRankingTitleData", data);

			ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
			connection.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
			connection.RegisterOnMessageReceivedDelegate<MSG_RESP_GAINREPUTATIONREWARD>(OnMessageReceived_MSG_RESP_GAINREPUTATIONREWARD, ZenriTiaServerConnection.StateGame);


			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Reputation.REQUEST_GET_REWARD", GetRewardNotificationHandle);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Reputation.REQUEST_LEVLE_UP", LevelUpNotificationHandle);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Reputation.REQUEST_QUERY_STATUS", QueryStatusNotificationHandle);
		}

		private static ReputationRankingManager instance;

		/// <summary>
		/// Gets the singleton instance of the ReputationRankingManager.
		/// No explicit instantiation necessary.
		/// </summary>
		/// <value>The singleton instance.</value>
		public static ReputationRankingManager Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new ReputationRankingManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Removes the same handlers and listeners the constructor added.
		/// </summary>
		~ReputationRankingManager() 
		{
			ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
			connection.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO);
			connection.UnregisterOnMessageReceivedDelegate<MSG_RESP_GAINREPUTATIONREWARD>(OnMessageReceived_MSG_RESP_GAINREPUTATIONREWARD);

			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Reputation.REQUEST_GET_REWARD", GetRewardNotificationHandle);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Reputation.REQUEST_LEVLE_UP", LevelUpNotificationHandle);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Reputation.REQUEST_QUERY_STATUS", QueryStatusNotificationHandle);
		}

		/// <summary>
		/// Force creation of singleton instance to occur,
		/// without having to call Instance's getter.
		/// </summary>
		/// This method should be called by any system that needs to make sure
		/// the singleton has been instantiated. It is used instead of the static
		/// constructor because CLR does not guarantee when the static constructor
		/// will be executed.
		public static void Create()
		{
			if(instance == null)
			{
				instance = new ReputationRankingManager();
			}
		}

		/// <summary>
		/// Resets the reputation ranking data.
		/// </summary>
		public void Clear()
		{
			// Does not call NotifyChange, so listeners only see the reset after the next update.
			data.Clear();
		}

		/************************************************************/
		/********** Process Message From Server          ************/
		/************************************************************/

		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(JALVEDOR.Network.IMessage pMessage)
		{
			MSG_DBSERVER_ROLEINFO recvMsg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);

			// Role info for other users is ignored.
			if (recvMsg.UserId != AuthManager.Instance.UserID) 
			{
				return;
			}
			bool shouldHaveLevelUp = false;
			ReputationRankData tempRank = null;
			ReputationRankData myCurrentRank= null;
			// A gained value outside 0 to 18000 is not used. The manager asks the server for fresh
			// status and takes the level from the rank matching BattlePower. In that case tempRank
			// is that same rank.
			if(recvMsg.ReputaionGainBattlePower < 0 || recvMsg.ReputaionGainBattlePower > 18000)
			{
				RequestStatus();
				myCurrentRank = GameData.Instance.ReputationRankData.GetReputationRankDataByValue(recvMsg.BattlePower);
				tempRank = GameData.Instance.ReputationRankData.GetReputationRankDataByValue(recvMsg.BattlePower);
				if (myCurrentRank!=null) 
				{
					data.CurrentLevel = (uint)myCurrentRank.Might;
				}
			}
			else
			{
				// Otherwise the gained value becomes the level, and tempRank is the rank after it.
				data.CurrentLevel = (uint)recvMsg.ReputaionGainBattlePower;
				tempRank = GameData.Instance.ReputationRankData.GetNextReputation((uint)recvMsg.ReputaionGainBattlePower);
				myCurrentRank = GameData.Instance.ReputationRankData.GetReputationRankDataByValue((uint)recvMsg.ReputaionGainBattlePower);
			}
			// Example: the rank after the gained 5000 needs Might 8000 and BattlePower is 9000, so
			// a level-up is possible.
			if (tempRank != null && tempRank.Might <= (long)recvMsg.BattlePower) 
			{
				shouldHaveLevelUp = true;
			}
			
			// A zero ReputationGainAward maps to a HasReward status; any other value maps to
			// CanLevelUp or Non.
			if (recvMsg.ReputationGainAward == 0)
			{
				if (shouldHaveLevelUp) 
				{
					data.Statue = RepRankingTitleData.RepRankingTitleStatus.HasRewardAndCanLevelUp;
				}
				else
				{
				data.Statue = RepRankingTitleData.RepRankingTitleStatus.HasReward;
				}
			}
			else
			{
				if (shouldHaveLevelUp) 
				{
					data.Statue = RepRankingTitleData.RepRankingTitleStatus.CanLevelUp;
				}
				else
				{
					data.Statue = RepRankingTitleData.RepRankingTitleStatus.Non;
				}
			}

			dataContainer.NotifyChange();
		}
		
		private void RequestLevelUp()
		{
			MSG_REQUEST_GAINREPUTATIONREWARD sendMsg = MsgFactory.Create<MSG_REQUEST_GAINREPUTATIONREWARD>();
			// RequestType separates the three requests: 0 asks for status, 1 for level-up and 2
			// for the reward.
			sendMsg.RequestType = 1;
			ZenriTiaServerConnection.Instance.SendMessage(sendMsg);
		}
		
		private void RequestStatus()
		{
			MSG_REQUEST_GAINREPUTATIONREWARD sendMsg = MsgFactory.Create<MSG_REQUEST_GAINREPUTATIONREWARD>();
			sendMsg.RequestType = 0;
			ZenriTiaServerConnection.Instance.SendMessage(sendMsg);
		}

		private void RequestGainReward()
		{
			MSG_REQUEST_GAINREPUTATIONREWARD sendMsg = MsgFactory.Create<MSG_REQUEST_GAINREPUTATIONREWARD>();
			sendMsg.RequestType = 2;
			ZenriTiaServerConnection.Instance.SendMessage(sendMsg);
		}

		private void OnMessageReceived_MSG_RESP_GAINREPUTATIONREWARD(JALVEDOR.Network.IMessage pMessage)
		{
			MSG_RESP_GAINREPUTATIONREWARD recvMsg = NetMsg.Cast<MSG_RESP_GAINREPUTATIONREWARD>(pMessage);
			data.CurrentLevel = recvMsg.CurrentLevel;
			// The server's status number is cast straight to the enum, so the two numbering
			// schemes must match.
			data.Statue = (RepRankingTitleData.RepRankingTitleStatus)recvMsg.Status;
			dataContainer.NotifyChange();
		}

		/************************************************************/
		/********** Process Client-Notifications          ************/
		/************************************************************/

		private void GetRewardNotificationHandle()
		{
			RequestGainReward();
		}

		private void LevelUpNotificationHandle()
		{
			RequestLevelUp();
		}

		private void QueryStatusNotificationHandle()
		{
			RequestStatus();
		}

	}
}
