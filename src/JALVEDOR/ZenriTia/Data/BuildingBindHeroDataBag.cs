/*
 * Loads hero binding effects for buildings and a table of cumulative experience thresholds. It
 * maps experience to an effect level, and an effect level to level data. List elements become
 * BuildingBindHeroData entries, and the Levels element fills effectLevelTable. The lookups chain
 * GetEffectLevelFromEXP into GetTowerBindHeroEffectByLevel.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class BuildingBindHeroDataBag
	{
		private List<BuildingBindHeroData> bindHeroDataList;

		/// <summary>
		/// Index i holds the total experience needed to reach effect level i + 1.
		/// </summary>
		private int[] effectLevelTable;

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.XmlResolver = null;
			xmlDocument.LoadXml(pXmlString);
			XmlElement documentElement = xmlDocument.DocumentElement;
			// A fresh list is made on each load, so reloading drops earlier entries.
			bindHeroDataList = new List<BuildingBindHeroData>();
			XmlNodeList childNodes = documentElement.ChildNodes;
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					BuildingBindHeroData buildingBindHeroData = new BuildingBindHeroData();
					buildingBindHeroData.Load(xmlElement);
					bindHeroDataList.Add(buildingBindHeroData);
				}
				else if (xmlElement.Name.Equals("Levels"))
				{
					LoadLevels(xmlElement);
				}
			}
		}

		private void LoadLevels(XmlElement pXmlElem)
		{
			XmlNodeList childNodes = pXmlElem.ChildNodes;
			int levelCount = XmlHelper.CountChildElements(pXmlElem, "List");
			effectLevelTable = new int[levelCount];
			foreach (XmlNode item in childNodes)
			{
				if (!(item is XmlElement))
				{
					continue;
				}
				XmlElement xmlElement = (XmlElement)item;
				if (xmlElement.Name.Equals("List"))
				{
					int level = XmlHelper.ReadIntegerAttribute(xmlElement, "Level");
					int totalExp = XmlHelper.ReadIntegerAttribute(xmlElement, "TotalExp");
					effectLevelTable[level - 1] = totalExp;
				}
			}
		}

		public BuildingBindHeroData GetTowerBindHeroEffectsGroupByQuality(int pBuildingType, HeroQuality pQuality)
		{
			// List.Find returns null when no entry matches both building and quality.
			return bindHeroDataList.Find((BuildingBindHeroData x) => x.BuildingID == pBuildingType && x.QualityType == (int)pQuality);
		}

		public BuildingBindHeroLevelData GetTowerBindHeroEffectByExp(int pBuildingType, int pQuality, int pExperience)
		{
			return GetTowerBindHeroEffectByLevel(pBuildingType, pQuality, GetEffectLevelFromEXP(pExperience));
		}

		public BuildingBindHeroLevelData GetTowerBindHeroEffectByLevel(int pBuildingType, int pQuality, int pEffectLevel)
		{
			BuildingBindHeroData buildingBindHeroData = bindHeroDataList.Find((BuildingBindHeroData x) => x.BuildingID == pBuildingType && x.QualityType == pQuality);
			// Effect level 0 becomes rank 0, which GetDataForGarrisonRank answers with null, so
			// experience below the first threshold yields no data.
			return buildingBindHeroData.GetDataForGarrisonRank(pEffectLevel);
		}

		public int GetEffectLevelFromEXP(int pExperience)
		{
			int effectLevel = 0;
			// Counts thresholds met from the start and stops at the first unmet one. With
			// thresholds 100, 300 and 600, experience 350 gives 2, 50 gives 0 and 1000 gives 3.
			for (int i = 0; i < effectLevelTable.Length && pExperience >= effectLevelTable[i]; i++)
			{
				effectLevel++;
			}
			return effectLevel;
		}

		public int GetExpNeedForEffectLevel(int pEffectLevel)
		{
			if (pEffectLevel <= 0)
			{
				return 0;
			}
			// Inverse lookup on the same table: with the thresholds above, level 2 needs 300.
			return effectLevelTable[pEffectLevel - 1];
		}
	}
}
