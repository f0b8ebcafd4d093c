/*
 * Keeps reputation ranks in document order and finds the rank for a value by scanning for the last
 * row whose Might the value reaches. The index and next-rank lookups build on that scan, which
 * assumes the rows are sorted by ascending Might.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data
{
	public class ReputationRankDataBag
	{
		private List<ReputationRankData> reputationRankDataMap;


		public int GetCount()
		{
			return this.reputationRankDataMap.Count;
		}

		/// <summary>
		/// Returns null for an out-of-range index instead of throwing, which is what makes
		/// GetNextReputation return null at the top rank.
		/// </summary>
		public ReputationRankData GetReputationRankData(int pIndex)
		{
			ReputationRankData result = null;
			if (pIndex >= 0 && pIndex < this.GetCount())
			{
				result = this.reputationRankDataMap[pIndex];
			}
			return result;
		}

		public ReputationRankData GetNextReputation(uint pReputationNum)
		{
			ReputationRankData result = null;
			int index = this.GetReputationIndex(pReputationNum);

			if (index != -1)
			{
				result = this.GetReputationRankData(index + 1);
			}

			return result;
		}

		public int GetReputationIndex(uint pReputationNum) 
		{
			int result = -1;
			ReputationRankData y = this.GetReputationRankDataByValue(pReputationNum);
			if (y != null)
			{
				result = this.reputationRankDataMap.IndexOf(y);
			}
			return result;
		}

		public ReputationRankData GetReputationRankDataByValue(uint pReputationNum)
		{
			ReputationRankData result = null;
			// Example with Might 0, 100 and 500: value 250 stops at 500 and returns the 100 row. A
			// value below the first Might returns null, which makes the index -1.
			foreach (ReputationRankData current in this.reputationRankDataMap)
			{
				// The cast makes the comparison use long, so a uint above int.MaxValue still
				// compares correctly against the int Might.
				if ((long)pReputationNum >= current.Might)
				{
					result = current;
				}
				else
				{
					break;
				}
			}
			return result;
		}

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			
			XmlElement elem = doc.DocumentElement;
			
			this.reputationRankDataMap = new List<ReputationRankData>();
			XmlNodeList subNodes = elem.ChildNodes;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					// Matches the exact name "List", unlike the prefix match in the other bags.
					if (subElem.Name.Equals("List"))
					{
						ReputationRankData data = new ReputationRankData();
						data.Load(subElem);
						this.reputationRankDataMap.Add(data);
					}
				}
			}
		}
	}
}
