/*
 * Loads the racing tables from one XML document, sorting each "List" child by its Type: 0 is the
 * reward table, 1 the rank change table and 2 the icon table. Other Type values are skipped, and a
 * repeated Type replaces the earlier table.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RacingRewardDataBag
	{
		protected RacingRewardData RewardData;
		protected RacingRewardData RankChangeData;
		protected RacingIconData IconData;

		/// <summary>
		/// Type 2 returns null here, because the icon table is a different class.
		/// </summary>
		public RacingRewardData GetRacingRewardDataByType(int pType)
		{
			switch (pType)
			{
			case 0: // RacingAwardData
				return this.RewardData;
			case 1: // RacingRankChangeData
				return this.RankChangeData;
			default:
				return null;
			}
		}

		/// <summary>
		/// Needs the reward and icon tables loaded; the rank change table may be missing.
		/// </summary>
		public RacingRankProperties GetRankProperties(int pRank)
		{
			return new RacingRankProperties(pRank, this.RewardData, this.RankChangeData, this.IconData);
		}
		
		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			
			XmlElement elem = doc.DocumentElement;
			
			XmlNodeList subNodes = elem.ChildNodes;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						int type = XmlHelper.ReadIntegerAttribute(subElem, "Type");
						switch (type)
						{
						case 0:
							this.RewardData = new RacingRewardData();
							this.RewardData.Load(subElem);
							break;
						case 1:
							this.RankChangeData = new RacingRewardData();
							this.RankChangeData.Load(subElem);
							break;
						case 2:
							this.IconData = new RacingIconData();
							this.IconData.Load(subElem);
							break;
						}
					}
				}
			}
		}
	}
}
