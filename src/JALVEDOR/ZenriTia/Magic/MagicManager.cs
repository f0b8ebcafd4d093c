/*
 * Keeps the player's magic levels, bought magic slots and the one upgrade in progress in a
 * MagicSharedData object published through the DataCenter, and turns UI notifications into server
 * requests. The upgrade, speed-upgrade and buy listeners each send a request message. The matching
 * server responses, registered for the game connection state, write into the shared data and then
 * call NotifyChange so observers of the container refresh. A MSG_RESP_MAGICINFO for the logged-in
 * user resets and rebuilds everything, while the other responses make small edits. Create must run
 * before Instance is used, since the constructor does all the registration.
 */
using JALVEDOR.ZenriTia.Gang;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.ZenriTia.Magic
{
	///	<summary>
	///	Responsible for managing Magic information.
	///	</summary>
	public class MagicManager
	{
		/// <summary>
		/// Stays null until Create runs, so Instance returns null before then.
		/// </summary>
		private static MagicManager instance;
		public static MagicManager Instance { get { return instance; } }
		
		//	Manager storage
		private MagicSharedData sharedData;
		private DataContainer<MagicSharedData> sharedDataContainer;

		//	Constructor
		private MagicManager()
		{
			sharedData = new MagicSharedData();
			// The container wraps this same sharedData object, so handlers change sharedData
			// directly and then only need NotifyChange on the container.
			sharedDataContainer = DataCenter.Instance.CreateData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data", sharedData);
			
			//Event hooks
			Network.ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MAGICINFO>(OnMessageReceived_MSG_RESP_MAGICINFO, Network.ZenriTiaServerConnection.StateGame);
			Network.ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEMAGIC>(OnMessageReceived_MSG_RESP_UPGRADEMAGIC, Network.ZenriTiaServerConnection.StateGame);
			Network.ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEMAGICCOMPLETE>(OnMessageReceived_MSG_RESP_UPGRADEMAGICCOMPLETE, Network.ZenriTiaServerConnection.StateGame);
			Network.ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUYMAGICPROPS>(OnMessageReceived_MSG_RESP_BUYMAGICPROPS, Network.ZenriTiaServerConnection.StateGame);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC", UpgradeMagicNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Magic.MAGIC_SPEED_UPGRADE_MAGIC", SpeedUpgradeMagicNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", BuyMagicNotificationHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", BuildingCompletedHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Magic.MAGIC_DEPLOYED_MAGIC", MagicDeployedEventHandler);
		}

		///	<summary>
		///	Builds the MagicManager singleton.
		///	</summary>
		public static void Create()
		{
			// The guard keeps a second Create from building another manager, which would register
			// every network and notification handler a second time.
			if (instance == null)
			{
				instance = new MagicManager();
			}
		}

		private void MagicDeployedEventHandler(int pMagicId)
		{
			ConsumeMagic(pMagicId);
		}

		public void ConsumeMagic(int pMagicID)
		{
			// When the shared data reports it did not consume the id, the id goes to GangManager
			// as a battle flag instead, and no change notification is sent.
			if (sharedData.ConsumeMagic(pMagicID))
			{
				sharedDataContainer.NotifyChange();
			}
			else
			{
				GangManager.Instance.ConsumeFlagInBattle(pMagicID);
			}
		}

		///	<summary>
		///	Clears all locally stored data.
		///	</summary>
		public void Clear()
		{
			sharedData.Clear();
			sharedDataContainer.NotifyChange();
		}

		private void UpgradeMagicNotificationHandler(int pMagicId)
		{
			MSG_REQUEST_UPGRADEMAGIC msg = MsgFactory.Create<MSG_REQUEST_UPGRADEMAGIC>();
			msg.magicID = pMagicId;
			Network.ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		private void SpeedUpgradeMagicNotificationHandler()
		{
			MSG_REQUEST_SPEEDUPGRADEMAGIC msg = MsgFactory.Create<MSG_REQUEST_SPEEDUPGRADEMAGIC>();
			Network.ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		private void BuyMagicNotificationHandler(int pMagicId)
		{
			MSG_REQUEST_BUYMAGICPROPS msg = MsgFactory.Create<MSG_REQUEST_BUYMAGICPROPS>();
			msg.magicID = pMagicId;
			Network.ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		private void BuildingCompletedHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Only a completed building whose data ID is 12 changes magic state; its new level is
			// passed to UpdateToBlackMarketLevel.
			if(pInfo.data.ID == 12)
			{
				sharedData.UpdateToBlackMarketLevel(pInfo.level);
				sharedDataContainer.NotifyChange();
			}
		}

		public int GetMagicLevel(int pMagicID)
		{
			return sharedData.GetMagicLevel(pMagicID);
		}

		private void OnMessageReceived_MSG_RESP_MAGICINFO(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_MAGICINFO msg = NetMsg.Cast<MSG_RESP_MAGICINFO>(pMsg);
			// Messages whose UserId differs from the logged-in user are ignored entirely, leaving
			// local data untouched.
			if (msg.UserId == Authentication.AuthManager.Instance.UserID)
			{
				// ResetData runs before the loops so levels and slots from an earlier snapshot do
				// not survive; the completed magic list then fills slots in order from index 0.
				sharedData.ResetData();

				for (int i = 0; i < msg.DataLen; i++)
				{
					sharedData.SetMagicLevel(msg.Data[i].MagicId, msg.Data[i].LevelId);
				}

				for (int i = 0; i < msg.CompleteMagicLen; i++)
				{
					sharedData.SetMagicSlot(i, msg.CompleteMagic[i]);
				}

				// A negative UpgradeMagicId means no upgrade is running and is stored as id -1
				// with time 0. Otherwise the relative NeedTime becomes an absolute finish
				// timestamp: NeedTime 300 received at second 1000 stores 1300.
				if (msg.UpgradeMagicId >= 0)
				{
					sharedData.SetMagicUpgradingInfo(msg.UpgradeMagicId, msg.NeedTime + Time.GetCurrentTimeStampSec());
				}
				else
				{
					sharedData.SetMagicUpgradingInfo(-1, 0);
				}
				sharedDataContainer.NotifyChange();
			}
		}

		private void OnMessageReceived_MSG_RESP_BUYMAGICPROPS(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_BUYMAGICPROPS msg = NetMsg.Cast<MSG_RESP_BUYMAGICPROPS>(pMsg);

			// The bought magic id is placed into whatever slot GetNextEmptySlotID returns.
			int slotID = sharedData.GetNextEmptySlotID();
			sharedData.SetMagicSlot(slotID, msg.magicID);
			sharedDataContainer.NotifyChange();
		}

		private void OnMessageReceived_MSG_RESP_UPGRADEMAGIC(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_UPGRADEMAGIC msg = NetMsg.Cast<MSG_RESP_UPGRADEMAGIC>(pMsg);
			// Marks the upgrade as in progress, using the same relative-to-absolute time
			// conversion as the info response.
			sharedData.SetMagicUpgradingInfo(msg.magicID, msg.needTime + Time.GetCurrentTimeStampSec());
			sharedDataContainer.NotifyChange();
		}

		private void OnMessageReceived_MSG_RESP_UPGRADEMAGICCOMPLETE(JALVEDOR.Network.IMessage pMsg)
		{
			MSG_RESP_UPGRADEMAGICCOMPLETE msg = NetMsg.Cast<MSG_RESP_UPGRADEMAGICCOMPLETE>(pMsg);
			// Completion clears the in-progress marker and raises the stored level by one, so
			// level 3 becomes 4. The level is read from local data, so it depends on an earlier
			// info response having set it.
			sharedData.SetMagicUpgradingInfo(-1, 0);

			int level = sharedData.GetMagicLevel(msg.magicID);
			sharedData.SetMagicLevel(msg.magicID, level + 1);

			sharedDataContainer.NotifyChange();
		}
	}
}
