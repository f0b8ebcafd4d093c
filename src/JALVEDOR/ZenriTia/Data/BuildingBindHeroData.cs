/*
 * Holds the per-level data of one pairing of building and hero quality. The levels are read from
 * the List children of its XML element and looked up by 1-based rank.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class BuildingBindHeroData
	{
		private BuildingBindHeroLevelData[] LevelData;

		public int ID { get; protected set; }

		public int BuildingID { get; protected set; }

		public int QualityType { get; protected set; }

		public BuildingBindHeroLevelData GetDataForGarrisonRank(int rank)
		{
			// Converts a 1-based rank to an index. Rank 0 gives -1 and returns null, as does any
			// rank above the level count.
			int num = rank - 1;
			if (num < 0 || num >= LevelData.Length)
			{
				return null;
			}
			return LevelData[num];
		}

		public virtual void Load(XmlElement pXmlElem)
		{
			ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "EntryID");
			BuildingID = XmlHelper.ReadIntegerAttribute(pXmlElem, "BuildingID");
			QualityType = XmlHelper.ReadIntegerAttribute(pXmlElem, "QualityType");
			XmlNodeList childNodes = pXmlElem.ChildNodes;
			int num = XmlHelper.CountChildElements(pXmlElem, "List");
			LevelData = new BuildingBindHeroLevelData[num];
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					BuildingBindHeroLevelData buildingBindHeroLevelData = new BuildingBindHeroLevelData();
					buildingBindHeroLevelData.Load(xmlElement);
					// Each level is placed by its Level attribute, so XML order does not matter,
					// but levels must run from 1 to the number of List children.
					LevelData[buildingBindHeroLevelData.Level - 1] = buildingBindHeroLevelData;
				}
			}
		}
	}
}
