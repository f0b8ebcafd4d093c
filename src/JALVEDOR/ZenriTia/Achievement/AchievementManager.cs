/*
 * Keeps the player's achievement state in a shared data container and in step with the server.
 * Create builds the single instance, whose constructor registers two game-state message handlers
 * and two notification listeners; Instance stays null until Create has run. Server replies and the
 * local game-session counter write into sharedData, and each change ends with NotifyChange so that
 * readers of the container see it.
 */
namespace JALVEDOR.ZenriTia.Achievement
{
	using System.IO;
	using NetworkLayer;
	using JALVEDOR.ZenriTia.Authentication;
	using UnityEngine;
	using JALVEDOR.NC;
	using JALVEDOR.DC;
	using JALVEDOR.ZenriTia.Network;
	using JALVEDOR.ZenriTia.SharedData;

	public class AchievementManager
	{
		public const string GAME_SESSION_COUNT_PLAYER_PREF_ID = "GAME_SESSION_COUNT";

		private static AchievementManager instance;

		private AchievementSharedData				sharedData;
		private DataContainer<AchievementSharedData> sharedDataContainer;

		private AchievementManager()
		{
			sharedData = new AchievementSharedData();
			sharedDataContainer = DataCenter.Instance.CreateData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data", sharedData);
	
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ACHIEVEMENTINFO>(OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPDATEACHIEVEMENT>(OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT, ZenriTiaServerConnection.StateGame);

			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", GainRewardNotificationHandler);
			NotificationCenter.Instance.AddListener("GAME_LOAD_SCREEN_UNLOADED", GameLoaded);
		}

		public static AchievementManager Instance
		{
			get
			{
				return instance;
			}
		}

		public static void Create()
		{
			// Repeat calls are ignored, so the handlers and listeners are registered only once.
			if (instance == null)
				instance = new AchievementManager();
		}

		public void Clear()
		{
			sharedData.Clear();
			sharedDataContainer.NotifyChange();
		}

		private void GainRewardNotificationHandler(int pAchievementID)
		{
			MSG_REQUEST_GAINACHIEVEMENTAWARD msg = MsgFactory.Create<MSG_REQUEST_GAINACHIEVEMENTAWARD>();
			msg.TaskId = pAchievementID;

			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		private void GameLoaded()
		{
			IncrementGameSessionCount();
		}

		private void IncrementGameSessionCount()
		{
			// The count lives in PlayerPrefs so it survives restarts; with no stored value it
			// starts from 0, so the first loaded game records 1. Save writes it out before the
			// shared data is told of the change.
			int sessionCount = PlayerPrefs.GetInt(GAME_SESSION_COUNT_PLAYER_PREF_ID, 0);
			int newSessionCount = sessionCount + 1;

			PlayerPrefs.SetInt(GAME_SESSION_COUNT_PLAYER_PREF_ID, newSessionCount);
			PlayerPrefs.Save();

			sharedData.gameSessionCount = newSessionCount;
			sharedDataContainer.NotifyChange();
		}

		private void OnMessageReceived_MSG_RESP_ACHIEVEMENTINFO(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_ACHIEVEMENTINFO msg = NetMsg.Cast<MSG_RESP_ACHIEVEMENTINFO>(pMsg);

			long userId = AuthManager.Instance.UserID;

			// Info for any user other than the authenticated one is ignored; a match replaces the
			// whole set, since ResetData empties it before the DataLen entries are stored by
			// TaskId.
			if (msg.UserId == userId)
			{
				sharedData.ResetData();
				for (int i = 0; i < msg.DataLen; i++)
					sharedData.SetAchievementInfo(msg.Data[i].TaskId, msg.Data[i]);
				sharedDataContainer.NotifyChange();
			}
		}

		private void OnMessageReceived_MSG_RESP_UPDATEACHIEVEMENT(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_UPDATEACHIEVEMENT msg = NetMsg.Cast<MSG_RESP_UPDATEACHIEVEMENT>(pMsg);

			// Single updates are merged in by TaskId, with no user check and no reset.
			sharedData.SetAchievementInfo(msg.Data.TaskId, msg.Data);
			sharedDataContainer.NotifyChange();
		}
	}
}
