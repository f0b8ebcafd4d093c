/*
 * Holds the friend list, keyed by FriendData.Id. AddFriend ignores an id already present, keeping
 * the first record, and RemoveFriend on an unknown id does nothing. ToString writes each id
 * followed by a comma, so friends 7 and 9 give "Friends: 7,9," in key enumeration order.
 */
using System.Collections.Generic;
using System.Text;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.SharedData {
	public class ChatFriendSharedData
	{
	    public const string SHARED_DATA = "JALVEDOR.SharedData.ChatFriendSharedData.Data";

		public ChatFriendSharedData()
		{
			Friends = new Dictionary<long, FriendData>();
		}

		public Dictionary<long, FriendData> Friends
		{ get; private set; }

		public void Clear()
		{
			Friends.Clear();	
		}

		public bool IsFriend(long id)
		{
			return Friends.ContainsKey(id);
		}

		public void AddFriend(FriendData fd)
		{
			if(Friends.ContainsKey(fd.Id)) {
				return;
			}
			Friends.Add(fd.Id, fd);
		}

		public void RemoveFriend(long id)
		{
			Friends.Remove(id);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Friends: ");
			foreach(long id in Friends.Keys) {
				sb.Append(id);
				sb.Append(",");
			}
			return sb.ToString();
		}
	}
}
