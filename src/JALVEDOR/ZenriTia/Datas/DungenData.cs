using System.Collections.Generic;
using JALVEDOR.ZenriTia.Tools;

namespace JALVEDOR.ZenriTia.Datas
{
	/// <summary>
	/// The mission editor's copy of the dungeon file: the Dungen root and its mission groups.
	/// </summary>
	public class DungenData
	{
		public string Name { get; set; }
		public int DungenNum { get; set; }
		public int CD { get; set; }
		public int Cash { get; set; }
		public List<MissionGroupData> groupDatas { get; set; }

		/// <summary>
		/// The group with this KindID, or null.
		/// </summary>
		public MissionGroupData GetMissionGroupDataById(int pKindId)
		{
			return groupDatas.Find(g => g.KindID == pKindId);
		}
	}
}
