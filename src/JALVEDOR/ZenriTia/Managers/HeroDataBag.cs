/*
 * Parses a hero table from an XML string into a map keyed by hero Id and answers lookups on it.
 * LoadFromXML first reads MaxChargeHeroNum from the root element. It then builds a fresh map from
 * each child element whose name starts with "List", so each load replaces all earlier entries.
 * When two elements share an Id, the later element wins.
 */
using System.Collections.Generic;
using System.Xml;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Managers
{
	/// <summary>
	/// Every hero kind by Id. The root carries MaxChargeHeroNum, the most hero slots a player can
	/// buy.
	/// </summary>
	public class HeroDataBag
	{
		private Dictionary<int, HeroData> heroDataMap = new Dictionary<int, HeroData>();

		public int MaxChargeHeroNum { get; protected set; }

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			XmlElement lRoot = lDoc.DocumentElement;

			MaxChargeHeroNum = XmlHelper.ReadIntegerAttribute(lRoot, "MaxChargeHeroNum");
			// The map is replaced rather than cleared, so heroes from an earlier load never mix
			// with the new table.
			heroDataMap = new Dictionary<int, HeroData>();
			foreach (XmlNode lNode in lRoot.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name.StartsWith("List"))
				{
					HeroData lHero = new HeroData();
					lHero.Load(lElem);
					heroDataMap[lHero.Id] = lHero;
				}
			}
		}

		/// <summary>
		/// Null for an unknown id.
		/// </summary>
		public HeroData GetHeroData(int pHeroId)
		{
			HeroData lHero;
			heroDataMap.TryGetValue(pHeroId, out lHero);
			return lHero;
		}

		public IEnumerable<HeroData> GetHeroData()
		{
			// This is a view of the map that exists now. A later LoadFromXML swaps in a new
			// dictionary, so a view taken earlier goes on showing the old heroes.
			return heroDataMap.Values;
		}

		public IEnumerable<KeyValuePair<int, HeroData>> GetHeroDataIdMap()
		{
			return heroDataMap;
		}

		public bool HeroExists(int pHeroId)
		{
			return heroDataMap.ContainsKey(pHeroId);
		}
	}
}
