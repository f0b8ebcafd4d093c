/*
 * Reads one regular shop from XML: its Type and NameId, then an array of items in document order
 * built from the children whose names begin with lowercase "list". It also prints the shop and its
 * items for logging.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data{
	public class ShopData
	{
		public int Type{
			get; 
			protected set;
		}

		public int NameId{
			get; 
			protected set;
		}

		public RegularShopDataItem[] ShopItems{
			get; 
			protected set;
		}

		public void Load(XmlElement pElem){
			this.Type = XmlHelper.ReadIntegerAttribute(pElem, "Type");
			this.NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId");

			XmlNodeList subNodes = pElem.ChildNodes;
			
			// Counts the names starting with "list", as the loop accepts them.
			int subElemCount = XmlHelper.CountChildElements(pElem, "list", XmlHelper.NameComparison.StartsWith);
			this.ShopItems = new RegularShopDataItem[subElemCount];

			int i = 0;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					// The match is case-sensitive, and i grows only on a match, so each slot of
					// ShopItems is filled in order.
					if (subElem.Name.StartsWith("list"))
					{
						RegularShopDataItem item = new RegularShopDataItem();
						item.Load(subElem);
						
						this.ShopItems[i] = item;
						
						++i;
					}
				}
			}
		}

		/// <summary>
		/// Throws if called before Load, while ShopItems is still null.
		/// </summary>
		public override string ToString ()
		{
			
			string r = " { ";
			{
				r += "[ Type = " + this.Type + " ], ";
				r += "[ NameId = " + this.NameId + " ], { ";
				{
					foreach (RegularShopDataItem item in this.ShopItems)
					{
						r += "[ " + item + " ], ";
						
					}
				}
				r += " } }";
			}
			return r;
		}	
	}
}
