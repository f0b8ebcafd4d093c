using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR.ZenriTia.Tutorial
{
	/// <summary>
	/// The tutorial's server side: the Guide flags come with the role info (507) and are stored with
	/// 1021 UPDATEGUIDE.
	/// </summary>
	public partial class TutorialManager
	{
		partial void RegisterServerMessages()
		{
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo, ZenriTiaServerConnection.StateGame);
		}

		partial void UnregisterServerMessages()
		{
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnRoleInfo);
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

		partial void SendGuideFlags(int pFlags)
		{
			MSG_REQUEST_UPDATEGUIDE msg = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
			msg.UserId = AuthManager.Instance.JalvedorId;
			msg.Guide = pFlags;
			ZenriTiaServerConnection.Instance.SendMessage((BaseRequestMsg)msg);
		}
	}
}
