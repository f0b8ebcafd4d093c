/*
 * Friend record with an id, which ChatFriendSharedData uses as its key, a name and an online flag.
 */
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.SharedData {
	public class FriendData
	{
		public FriendData()
		{ }

		public long Id
		{ get; set; }

		public string Name
		{ get; set; }

		public bool Online
		{ get; set; }
	}
}
