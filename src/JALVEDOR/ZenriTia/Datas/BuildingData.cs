using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Datas
{
	/// <summary>
	/// A building placed in a mission by the mission editor, with the soldiers or hero it holds.
	/// </summary>
	public class BuildingData
	{
		/// <summary>
		/// Position among the mission's child elements.
		/// </summary>
		public int IndexId { get; set; }
		public int BuildingId { get; set; }
		public int Level { get; set; }
		public ushort PosX { get; set; }
		public ushort PosY { get; set; }
		public int Storage;
		/// <summary>
		/// Null when the building holds no soldiers.
		/// </summary>
		public List<SoldierData> SoldierDatas { get; set; }
		/// <summary>
		/// Null when the building holds no hero.
		/// </summary>
		public HeroData HeroData { get; set; }

		/// <summary>
		/// The Soldier attribute: groups "Id,Level,Amount" joined by ';'.
		/// </summary>
		public string GetSoldierDataString()
		{
			return string.Join(";", SoldierDatas.ConvertAll(s => s.ToString()));
		}

		/// <summary>
		/// The Hero attribute: the hero's Id.
		/// </summary>
		public string GetHeroDataString()
		{
			return HeroData.Id.ToString();
		}
	}
}
