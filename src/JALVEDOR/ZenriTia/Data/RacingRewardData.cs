/*
 * Maps a rank to an integer value using threshold items read from XML. The same class serves both
 * the reward table and the rank change table.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RacingRewardData
	{
		public int Type
		{
			get;
			protected set;
		}

		public RacingRewardDataItem[] Items
		{
			get;
			protected set;
		}
		
		/// <summary>
		/// Takes the Value of the first item whose Ranking is at least rankId, relying on ascending
		/// order. Example with Rankings 1, 3 and 10 and Values 500, 300 and 100: rank 2 gives 300,
		/// and rank 11 gives 0.
		/// </summary>
		public int GetRacingAwardValue(int rankId) 
		{
			int r = 0;

			for (int i = 0; i < this.Items.Length; ++i)
			{
				if (rankId <= this.Items[i].Ranking)
				{
					r = this.Items[i].Value;
					break;
				}
			}
			return r;
		}

		public void Load(XmlElement pXmlElem) 
		{
			this.Type = XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");

			// Counts and fills every child whose name starts with "List".
			int subElemCount = XmlHelper.CountChildElements(pXmlElem, "List", XmlHelper.NameComparison.StartsWith);
			this.Items = new RacingRewardDataItem[subElemCount];

			XmlNodeList subNodes = pXmlElem.ChildNodes;
			int i = 0;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						RacingRewardDataItem item = new RacingRewardDataItem();
						item.Load(subElem);

						this.Items[i] = item;
						++i;
					}
				}
			}
		}
	}
}
