/*
 * Holds one chat channel's state, with separate keys for the world, private and gang logs. Each
 * has a bounded CircularLog of messages, a set of muted user ids and an unread counter. Clear
 * empties the log and the mute set but leaves UnreadMessageCount as it is.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.SharedData {
	public class ChatLogSharedData
	{
	    public const string SHARED_DATA_WORLD = "JALVEDOR.SharedData.ChatLogSharedData.DataWorld";
	    public const string SHARED_DATA_PRIVATE = "JALVEDOR.SharedData.ChatLogSharedData.DataPrivate";
		public const string SHARED_DATA_GANG = "JALVEDOR.SharedData.ChatLogSharedData.DataGang";

		public ChatLogSharedData(int maxLength)
		{
			ChatLog = new CircularLog<ChatData>(maxLength);
			MuteList = new HashSet<long>();
		}

		public CircularLog<ChatData> ChatLog
		{ get; private set; }

		public int UnreadMessageCount
		{ get; set; }

		public HashSet<long> MuteList
		{ get; private set; }

		public void Clear()
		{
			MuteList.Clear();
			ChatLog.Clear();
		}

		public void ToggleMute(long id)
		{
			if(MuteList.Contains(id)) {
				MuteList.Remove(id);
			} else {
				MuteList.Add(id);
			}
		}

		public bool IsMuted(long id)
		{
			return MuteList.Contains(id);
		}

		public void Append(long id, string playerName, string message)
		{
			var chatData = new ChatData();
			chatData.UserId = id;
			chatData.PlayerName = playerName;
			chatData.Message = message;
			Append(chatData);
		}

		/// <summary>
		/// Mute is checked only when a message arrives. A muted sender's message is dropped and not
		/// counted, but messages already logged stay after muting.
		/// </summary>
		public void Append(ChatData chatData)
		{
			if(!MuteList.Contains(chatData.UserId)) {
				ChatLog.Append(chatData);
				UnreadMessageCount++;
			}
		}
	}
}
