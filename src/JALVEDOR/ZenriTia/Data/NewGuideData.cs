/*
 * Reads one guide group from XML: a Type number plus the items from "List"-prefixed children,
 * keyed by their ID.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data
{
	
	public class NewGuideData {


		public int Type {

			get;
			protected set;
		}

		private Dictionary<int, NewGuideDataItem> newGuideDataItemMap;

		public void Load(XmlElement pXmlElem)
		{
			this.Type = XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");
			XmlNodeList subNodes = pXmlElem.ChildNodes;

			// Built fresh on each Load. A repeated ID overwrites the earlier item, so the last one
			// in document order wins.
			this.newGuideDataItemMap = new Dictionary<int, NewGuideDataItem>();
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						NewGuideDataItem NewGuideDataItem = new NewGuideDataItem();
						NewGuideDataItem.Load(subElem);
						
						this.newGuideDataItemMap[NewGuideDataItem.ID] = NewGuideDataItem;
					}
				}
			}
		}
		
		/// <summary>
		/// Null until Load runs, and the items come back in the dictionary's order, not sorted by
		/// ID.
		/// </summary>
		public ICollection<NewGuideDataItem> GetItems()
		{
			return this.newGuideDataItemMap.Values;
		}
	}
	
}
