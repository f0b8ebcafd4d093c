using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR.ZenriTia.Tutorial
{
	/// <summary>
	/// The tutorial's server side: the Guide flags come with the role info (507) and are stored with
	/// 1021 UPDATEGUIDE; the answers to the starting unit set's queue requests (1404) end HIRE2.
	/// </summary>
	public partial class TutorialManager
	{
		partial void RegisterServerMessages()
		{
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(OnCreateSoldier, ZenriTiaServerConnection.StateGame);
		}

		partial void UnregisterServerMessages()
		{
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(OnCreateSoldier);
		}

		private void OnRoleInfo(IMessage pMessage)
		{
			MSG_DBSERVER_ROLEINFO received = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
			if (received.UserId != AuthManager.Instance.UserID)
			{
				return;
			}
			SetGuideFlags(received.Guide);
		}

		/// <summary>The server's answer to a queue request: the starting unit set's last one ends HIRE2.</summary>
		private void OnCreateSoldier(IMessage pMessage)
		{
			if (startingSetAnswersLeft > 0 && --startingSetAnswersLeft == 0)
			{
				NotificationCenter.Instance.Notify<GameTutorial>(TUTORIAL_COMPLETE_STEP, GameTutorial.HIRE2);
			}
		}

		partial void SendGuideFlags(int pFlags)
		{
			MSG_REQUEST_UPDATEGUIDE msg = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
			msg.UserId = AuthManager.Instance.JalvedorId;
			msg.Guide = pFlags;
			ZenriTiaServerConnection.Instance.SendMessage((BaseRequestMsg)msg);
		}
	}
}
