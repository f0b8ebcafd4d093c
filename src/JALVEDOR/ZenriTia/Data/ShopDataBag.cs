/*
 * Loads all shop tables from one XML document, sorting each "List" child by Type: 4 and 5 become
 * the two purchase shops, and any other Type becomes a regular shop keyed by that Type. A
 * category's building IDs are then filtered by the season each item names.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	using Helpers = JALVEDOR.Helpers;
	public class ShopDataBag
	{	
		private Dictionary<int, ShopData> shopDataMap;
		private PurchaseShopData purchaseGemsAndResourceShopData;
		private PurchaseShopData purchaseShieldShopData;

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(pXmlString);
			
			XmlElement elem = doc.DocumentElement;
			
			this.shopDataMap = new Dictionary<int, ShopData>();
			
			XmlNodeList subNodes = elem.ChildNodes;
			foreach(XmlNode subNode in subNodes)
			{
				if (subNode is XmlElement)
				{
					XmlElement subElem = (XmlElement)subNode;
					if (subElem.Name.StartsWith("List"))
					{
						int type = XmlHelper.ReadIntegerAttribute(subElem, "Type");
						if (type == 4) {//购买资源和宝石界面
							this.purchaseGemsAndResourceShopData = new PurchaseShopData();
							this.purchaseGemsAndResourceShopData.Load(subElem);
						}else if (type == 5) {//购买护盾界面
							this.purchaseShieldShopData = new PurchaseShopData();
							this.purchaseShieldShopData.Load(subElem);
						}else{
							ShopData RegularShopData = new ShopData();
							RegularShopData.Load(subElem);
							
							// A repeated Type replaces the earlier shop.
							this.shopDataMap[RegularShopData.Type] = RegularShopData;
						}
						
					}
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a Type that was never loaded. Otherwise it keeps, in XML
		/// order, the Id of each item whose HolidayId, cast to AnnualSeason, passes
		/// Helpers.IsSeason.
		/// </summary>
		public int[] getBuildingCategoryBuildingIDs(int pID)
		{
			ShopData regularShopData = this.shopDataMap[pID];
			List<int> shopItems = new List<int>();
			for (int i = 0; i < regularShopData.ShopItems.Length; i++)
			{
				if (Helpers.IsSeason((Helpers.AnnualSeason)regularShopData.ShopItems[i].HolidayId))
				{
					shopItems.Add(regularShopData.ShopItems[i].Id);
				}
			}
			return shopItems.ToArray();
		}
		
		/// <summary>
		/// Null until an XML with a Type 4 list has been loaded.
		/// </summary>
		public PurchaseShopData getPurchaseGemAndResourcesShopData()
		{
			return this.purchaseGemsAndResourceShopData;
		}
			
		public PurchaseShopData getPurchaseShieldShopData()
		{
			return this.purchaseShieldShopData;
		}
	}
}
