/*
 * Loads soldier definitions from XML into an array indexed by Id minus one and a map keyed by Id,
 * then serves per-soldier and per-level lookups.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Data
{
	public class SoldierDataBag
	{
		public SoldierData[] SoldierData {
			get;
			protected set;
		}

		private Dictionary<int, SoldierData> soldierDataMap;

		public SoldierData GetSoldierData(int pSoldierId)
		{
			SoldierData result;
			if (this.soldierDataMap.TryGetValue(pSoldierId, out result))
			{
				return result;
			}
			return null;
		}

		public SoldierLevelData GetSoldierLevelData(int pSoldierId, int pLevel)
		{
			SoldierData result;
			if (this.soldierDataMap.TryGetValue(pSoldierId, out result))
			{
				// Clamps the level into the stored range: with 10 levels, 15 becomes 9 and -1
				// becomes 0. A soldier needs at least one level entry.
				pLevel = Mathf.Clamp(pLevel, 0, this.soldierDataMap[pSoldierId].LevelData.Length-1);
				return result.LevelData[pLevel];
			}
			return null;
		}

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			
			XmlElement elem = doc.DocumentElement;
			
			int subElemCount = XmlHelper.CountChildElements(elem, "List", XmlHelper.NameComparison.StartsWith);
			this.SoldierData = new SoldierData[subElemCount];
			this.soldierDataMap = new Dictionary<int, SoldierData>(subElemCount);
			
			XmlNodeList subNodes = elem.ChildNodes;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						SoldierData data = new SoldierData();
						data.Load(subElem);
						// Ids must run from 1 to the count of "List" children, and a repeated Id
						// overwrites both the array slot and the map entry.
						this.SoldierData[data.Id - 1] = data;
						this.soldierDataMap[data.Id] = data;
					}
				}
			}
		}
	}
}
