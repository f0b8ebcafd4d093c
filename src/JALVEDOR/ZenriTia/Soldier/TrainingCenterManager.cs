/*
 * Keeps the local player's soldier levels, unlock state and current soldier upgrade in one
 * TrainingCenterSharedData, exposed through two DataCenter containers that wrap the same object.
 * Upgrade and speed-up requests arrive as notifications and are sent to the server. Server
 * responses update the shared data, unlock soldiers whose dependency is met, and notify the
 * containers. Level changes notify both containers, while a started upgrade notifies only the main
 * one. Instance returns null until Create has run.
 */
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Soldier
{
	public class TrainingCenterManager
	{
		private static TrainingCenterManager instance;
		private JALVEDOR.DC.DataContainer<TrainingCenterSharedData> sharedDataContainer;
		private JALVEDOR.DC.DataContainer<TrainingCenterSharedData> soldiersUpgradedSharedDataContainer;

		private TrainingCenterSharedData sharedData;
		
		private const int INITIAL_SOLDIER_LEVEL = 0;

		private TrainingCenterManager()
		{
			sharedData = new TrainingCenterSharedData();
			sharedDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<TrainingCenterSharedData>(DataNames.TrainingCenterData, sharedData);
			soldiersUpgradedSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<TrainingCenterSharedData>(DataNames.TrainingCenterSoldierUpgradedData, sharedData);
			
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(OnMessageReceived_MSG_RESP_SOLDIERLEVEL, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADESOLDIER>(OnMessageReceived_MSG_RESP_UPGRADESOLDIER, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADESOLDIERCOMPLETE>(OnMessageReceived_MSG_RESP_UPGRADESOLDIERCOMPLETE, ZenriTiaServerConnection.StateGame);
			
			NotificationCenter.Instance.AddListener<int>(NotificationNames.NamesTrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER, UpgradeSoldierNotificationHandler);
			NotificationCenter.Instance.AddListener(NotificationNames.NamesTrainingCenter.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER, SpeedUpgradeSoldierNotificationHandler);
		}

		public static TrainingCenterManager Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Calling Create again keeps the existing instance, so the handlers and containers are
		/// registered only once.
		/// </summary>
		public static void Create()
		{
			if (instance == null)
			{
				instance = new TrainingCenterManager();
			}
		}
        
        public void Clear()
		{
			sharedData.Clear();
			soldiersUpgradedSharedDataContainer.NotifyChange();
			sharedDataContainer.NotifyChange();
						
		}

		public bool CanBuildSoldier(int pSoldierId)
		{
			return sharedData.IsSoldierAvailable(pSoldierId);
		}

		public int GetSoldierLevel(int pSoldierId)
		{
			return sharedData.GetLevelForSoldier(pSoldierId);
		}

		private void UpgradeSoldierNotificationHandler(int pSoldierId)
		{
			MSG_REQUEST_UPGRADESOLDIER request = MsgFactory.Create<MSG_REQUEST_UPGRADESOLDIER>();
			request.SoldierId = pSoldierId;
			ZenriTiaServerConnection.Instance.SendMessage(request);
		}

		private void SpeedUpgradeSoldierNotificationHandler()
		{
			MSG_REQUEST_SPEEDUPGRADESOLDIER request = MsgFactory.Create<MSG_REQUEST_SPEEDUPGRADESOLDIER>();
			ZenriTiaServerConnection.Instance.SendMessage(request);
		}

		public bool IsSoldierAvailable(int pSoldierId)
		{
			return sharedData.IsSoldierAvailable(pSoldierId);
		}

		/// <summary>
		/// Indexes LevelData by the current level, so a soldier at level 0 gets the first entry.
		/// </summary>
		public SoldierLevelData GetSoldierLevelData(int pSoldierId)
		{
			SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			int soldierLevel = sharedData.GetLevelForSoldier(pSoldierId);
			return soldierData.LevelData[soldierLevel];
		}

		public string GetCreatingDebugString()
		{
			return sharedData.GetDebugString();
		}

		private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMsg)
		{
			MSG_RESP_SOLDIERLEVEL receivedMsg = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMsg);
			// Responses for any other user id are ignored entirely.
			if (receivedMsg.UserId == AuthManager.Instance.UserID)
			{
				if (receivedMsg.UpgradeSoldierId >= 0)
				{
					// NeedTime is a remaining duration, and adding the current timestamp gives an
					// absolute end time: NeedTime 600 at timestamp 1000 stores 1600. A negative
					// soldier id means no upgrade is running and is stored as -1 with an end of 0.
					sharedData.SetSoldierUpgradingInfo(receivedMsg.UpgradeSoldierId, (int)receivedMsg.NeedTime + JALVEDOR.Time.GetCurrentTimeStampSec());
				}
				else
				{
					sharedData.SetSoldierUpgradingInfo(-1, 0);
				}
				
				// Availability is rebuilt from scratch. Soldier 1 is set to level 0, the listed
				// levels are applied, and UpdateSharedData then unlocks dependents.
				sharedData.ResetAvailableSoldiersData();

				sharedData.SetSoldierLevel(1, 0); //Always initialize the soldiers 1 to 0

				for (int i = 0; i < receivedMsg.DataLen; i++)
				{
					sharedData.SetSoldierLevel(receivedMsg.Data[i].SoldierId, receivedMsg.Data[i].Level);
				}
				UpdateSharedData();
				sharedDataContainer.NotifyChange();
				soldiersUpgradedSharedDataContainer.NotifyChange();
			}
		}

		/// <summary>
		/// Unlocks at level 0 every unavailable soldier whose dependency soldier is available at a
		/// level no more than one below the required level. Example: a required level of 3 unlocks
		/// once the dependency reaches level 2. The list is walked once in GameData order, so a
		/// soldier unlocked here can only unlock soldiers that come after it.
		/// </summary>
		private void UpdateSharedData()
		{
			SoldierData[] soldierDataList = JALVEDOR.ZenriTia.Data.GameData.Instance.SoldierData.SoldierData;

			foreach (JALVEDOR.ZenriTia.Data.SoldierData soldierData in soldierDataList)
			{
				if (!sharedData.IsSoldierAvailable(soldierData.Id))
				{
					SoldierData.Dependency soldierDependency = soldierData.SoldierDependency;

					if (sharedData.IsSoldierAvailable(soldierDependency.SoldierId))
					{
						int soldierDependencySoldierLevel = sharedData.GetLevelForSoldier(soldierDependency.SoldierId);

						if (soldierDependencySoldierLevel >= soldierDependency.SoldierLevel - 1)
						{
							sharedData.SetSoldierLevel(soldierData.Id, INITIAL_SOLDIER_LEVEL);
						}
					}
				}
			}
		}

		private void OnMessageReceived_MSG_RESP_UPGRADESOLDIER(IMessage pMsg)
		{
			MSG_RESP_UPGRADESOLDIER receivedMsg = NetMsg.Cast<MSG_RESP_UPGRADESOLDIER>(pMsg);
			
			sharedData.SetSoldierUpgradingInfo(receivedMsg.SoldierId, (int)receivedMsg.NeedTime + JALVEDOR.Time.GetCurrentTimeStampSec());
			sharedDataContainer.NotifyChange();
		}

		private void OnMessageReceived_MSG_RESP_UPGRADESOLDIERCOMPLETE(IMessage pMsg)
		{
			MSG_RESP_UPGRADESOLDIERCOMPLETE receivedMsg = NetMsg.Cast<MSG_RESP_UPGRADESOLDIERCOMPLETE>(pMsg);			
			
			// Clears the upgrade timer and raises the soldier's stored level by one. It then
			// recomputes unlocks, since the new level may satisfy another soldier's dependency.
			sharedData.SetSoldierUpgradingInfo(-1, 0);

			int soldierLevel = sharedData.GetLevelForSoldier(receivedMsg.SoldierId);
			sharedData.SetSoldierLevel(receivedMsg.SoldierId, soldierLevel + 1);
			UpdateSharedData();
			sharedDataContainer.NotifyChange();
			soldiersUpgradedSharedDataContainer.NotifyChange();
		}
	}
}
