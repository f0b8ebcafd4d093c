/*
 * A plain chat message record holding the sender's user id, the sender's name and the message
 * text.
 */
namespace JALVEDOR.ZenriTia.SharedData {
	public class ChatData
	{
		public ChatData()
		{
		}

		public long UserId
		{ get; set; }

		public string PlayerName
		{ get; set; }

		public string Message
		{ get; set; }
	}
}
