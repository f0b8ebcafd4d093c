/*
 * Reads one purchase shop from XML: its Type and NameId attributes, then an array of items in
 * document order built from the children whose names begin with lowercase "list". It also prints
 * the shop and its items for logging.
 */
using System;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data{
	public class PurchaseShopData
	{
		public int Type{
			get; 
			protected set;
		}
		
		public int NameId{
			get; 
			protected set;
		}
		
		public PurchaseShopDataItem[] ShopItems{
			get; 
			protected set;
		}
		
		public void Load(XmlElement pElem){
			this.Type = XmlHelper.ReadIntegerAttribute(pElem, "Type");
			this.NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId");
			
			XmlNodeList subNodes = pElem.ChildNodes;
			
			// Counts and fills by the same prefix match, as ShopData does.
			int subElemCount = XmlHelper.CountChildElements(pElem, "list", XmlHelper.NameComparison.StartsWith);
			this.ShopItems = new PurchaseShopDataItem[subElemCount];
			
			int i = 0;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					// StartsWith here is case-sensitive, so children named "List..." are skipped.
					// i advances only on a match, which leaves no gaps in ShopItems.
					if (subElem.Name.StartsWith("list"))
					{
						PurchaseShopDataItem item = new PurchaseShopDataItem();
						item.Load(subElem);
						
						this.ShopItems[i] = item;
						
						++i;
					}
				}
			}
		}
		
		public override string ToString ()
		{
			
			string r = " { ";
			{
				r += "[ Type = " + this.Type + " ], ";
				r += "[ NameId = " + this.NameId + " ], { ";
				{
					// ShopItems is null before Load, so calling ToString first throws.
					foreach (PurchaseShopDataItem item in this.ShopItems)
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
