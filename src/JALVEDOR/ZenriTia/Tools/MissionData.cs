using System.Collections.Generic;
using JALVEDOR.ZenriTia.Datas;

namespace JALVEDOR.ZenriTia.Tools
{
	/// <summary>
	/// One mission battle of the mission editor, with its rewards and placed buildings.
	/// </summary>
	public class MissionData
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public string LimitID { get; set; }
		public string LimitID1 { get; set; }
		public int Fighting_PowerNum;
		public int Honor;
		public int HeroChip;
		public float ProbabilityChip;
		public int Gold;
		public int Crystal;
		public List<BuildingData> buildingDatas { get; set; }

		/// <summary>
		/// Adds a building of this id and level at (0,0), indexed after the existing ones.
		/// </summary>
		public BuildingData CreateBuildingData(int pBuildingId, int pLevel)
		{
			BuildingData lBuilding = new BuildingData();
			lBuilding.IndexId = buildingDatas.Count;
			lBuilding.BuildingId = pBuildingId;
			lBuilding.Level = pLevel;
			buildingDatas.Add(lBuilding);
			return lBuilding;
		}
	}
}
