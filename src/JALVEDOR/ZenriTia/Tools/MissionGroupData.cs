using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Tools
{
	/// <summary>
	/// A mission group (an Ectype element) of the mission editor.
	/// </summary>
	public class MissionGroupData
	{
		public int KindID { get; set; }
		public string Name { get; set; }
		public int NameID { get; set; }
		public string Icon { get; set; }
		public List<MissionData> missionDatas { get; set; }
	}
}
