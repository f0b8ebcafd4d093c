/*
 * Maps a rank to an icon name using threshold items read from XML in document order. GetRacingIcon
 * assumes those items are sorted by ascending Ranking.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RacingIconData
	{
		public int Type
		{
			get;
			protected set;
		}
		
		public RacingIconDataItem[] Items
		{
			get;
			protected set;
		}
		
		public string GetRacingIcon(int rankId) 
		{
			string r = string.Empty;
			
			// Picks the first item whose Ranking is at least rankId. Example with Rankings 10, 50
			// and 100: rank 30 gives the second icon, rank 150 gives the empty string, and a
			// matched item without an Icon gives null.
			for (int i = 0; i < this.Items.Length; ++i)
			{
				if (rankId <= this.Items[i].Ranking)
				{
					r = this.Items[i].IconName;
					break;
				}
			}
			return r;
		}
		
		public void Load(XmlElement pXmlElem) 
		{
			this.Type = XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");
			
			// Count and fill use the same prefix match, so every slot is filled.
			int subElemCount = XmlHelper.CountChildElements(pXmlElem, "List", XmlHelper.NameComparison.StartsWith);
			this.Items = new RacingIconDataItem[subElemCount];
			
			XmlNodeList subNodes = pXmlElem.ChildNodes;
			int i = 0;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						RacingIconDataItem item = new RacingIconDataItem();
						item.Load(subElem);
						
						this.Items[i] = item;
						++i;
					}
				}
			}
		}

	}
}
