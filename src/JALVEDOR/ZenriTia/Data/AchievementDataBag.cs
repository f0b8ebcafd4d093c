/*
 * Parses an achievement XML string into a map from kind ID to achievement record and answers
 * lookups on it. LoadFromXML walks the root's List elements and lets CreateAchievementInstance
 * choose the record type from the first List0 descendant. It then loads each record and stores it
 * by KindId. The level getters cast a record back to its generic type to reach Levels, so they
 * depend on the type chosen at load time. LoadFromXML must run before any getter.
 */
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class AchievementDataBag
	{
		private Dictionary<int, BaseAchievementData> achievementDataMap;

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the string are not
			// fetched during parsing.
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(pXmlString);
			XmlElement documentElement = xmlDocument.DocumentElement;
			XmlNodeList childNodes = documentElement.ChildNodes;
			// A reload empties the same dictionary instance, so a map already returned by
			// GetAchievementDataMap shows the new contents.
			if (achievementDataMap != null)
			{
				achievementDataMap.Clear();
			}
			else
			{
				achievementDataMap = new Dictionary<int, BaseAchievementData>();
			}
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					BaseAchievementData baseAchievementData = CreateAchievementInstance(xmlElement);
					// An element whose first List0 has neither BuildID nor Num yields null and is
					// skipped.
					if (baseAchievementData != null)
					{
						baseAchievementData.Load(xmlElement);
						// Indexer assignment means a later entry with a repeated KindID replaces
						// the earlier one instead of throwing.
						achievementDataMap[baseAchievementData.KindId] = baseAchievementData;
					}
				}
			}
		}

		public Dictionary<int, BaseAchievementData> GetAchievementDataMap()
		{
			return achievementDataMap;
		}

		public List<int> GetVisibleList()
		{
			List<int> list = new List<int>();
			foreach (KeyValuePair<int, BaseAchievementData> achievementData in achievementDataMap)
			{
				// Any value other than exactly "1" counts as visible.
				if (achievementData.Value.Hide != "1")
				{
					list.Add(achievementData.Key);
				}
			}
			return list;
		}

		public BaseAchievementData GetAchievementData(int pAchievementID)
		{
			// Throws KeyNotFoundException for an ID that was not loaded.
			return achievementDataMap[pAchievementID];
		}

		public BuildingAchievementLevelData GetBuildingAchievementLevelData(BaseAchievementData pBaseData, int pLevel)
		{
			AchievementData<BuildingAchievementLevelData> achievementData = pBaseData as AchievementData<BuildingAchievementLevelData>;
			// pLevel is 1-based, so level 1 reads Levels[0].
			return achievementData.Levels[pLevel - 1];
		}

		public ValueAchievementLevelData GetValueAchievementLevelData(BaseAchievementData pBaseData, int pLevel)
		{
			AchievementData<ValueAchievementLevelData> achievementData = pBaseData as AchievementData<ValueAchievementLevelData>;
			return achievementData.Levels[pLevel - 1];
		}

		public List<BuildingAchievementLevelData> GetBuildingAchievementLevelDataList(BaseAchievementData pBaseData)
		{
			List<BuildingAchievementLevelData> list = new List<BuildingAchievementLevelData>();
			AchievementData<BuildingAchievementLevelData> achievementData = pBaseData as AchievementData<BuildingAchievementLevelData>;
			// A record of the other level type fails the as cast and gives an empty list.
			if (achievementData == null)
			{
				return list;
			}
			for (int i = 0; i < achievementData.Levels.Length; i++)
			{
				list.Add(achievementData.Levels[i]);
			}
			return list;
		}

		public List<ValueAchievementLevelData> GetValueAchievementLevelDataList(BaseAchievementData pBaseData)
		{
			List<ValueAchievementLevelData> list = new List<ValueAchievementLevelData>();
			AchievementData<ValueAchievementLevelData> achievementData = pBaseData as AchievementData<ValueAchievementLevelData>;
			if (achievementData == null)
			{
				return list;
			}
			for (int i = 0; i < achievementData.Levels.Length; i++)
			{
				list.Add(achievementData.Levels[i]);
			}
			return list;
		}

		private BaseAchievementData CreateAchievementInstance(XmlElement pXmlElem)
		{
			// GetElementsByTagName searches all descendants, so the first List0 at any depth
			// decides the type. With none, the indexer gives null and HasAttribute throws.
			XmlNodeList elementsByTagName = pXmlElem.GetElementsByTagName("List0");
			XmlElement xmlElement = (XmlElement)elementsByTagName[0];
			BaseAchievementData baseAchievementData = null;
			// BuildID is checked first, so a List0 carrying both BuildID and Num becomes a
			// building achievement.
			if (xmlElement.HasAttribute("BuildID"))
			{
				baseAchievementData = new AchievementData<BuildingAchievementLevelData>();
				baseAchievementData.Type = BaseAchievementData.AchievementType.BUILDING;
			}
			else if (xmlElement.HasAttribute("Num"))
			{
				baseAchievementData = new AchievementData<ValueAchievementLevelData>();
				baseAchievementData.Type = BaseAchievementData.AchievementType.VALUE;
			}
			return baseAchievementData;
		}
	}
}
