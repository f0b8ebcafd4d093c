/*
 * Reads one purchase offer: its ids, its icon, and a buy kind taken from whichever Buy_ attribute
 * is present, along with that kind's amount and cost.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class PurchaseShopDataItem
	{
		public int Id {
			get; 
			protected set;
		}
		public int NameId2 {
			get; 
			protected set;
		}
		public int TextId {
			get; 
			protected set;
		}
		public BuyType buyType {
			get; 
			protected set;
		}
		public float Amount {
			get; 
			protected set;
		}
		public float Cost {
			get; 
			protected set;
		}
		public string Icon {
			get; 
			protected set;
		}
		public int PC_ID {
			get; 
			protected set;
		}
		/// <summary>
		/// Load never sets this, so it stays null until assigned through its public setter.
		/// </summary>
		public string Value {
			get; 
			set;
		}
		public enum BuyType
		{
			Gems,
			Gold,
			Mana,
			Shield,
			Builder
		}
		public void Load(XmlElement pXmlElem)
		{
			// Id and pc_id pass -1 as their fallback argument; the other integer reads pass none.
			this.Id = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id", -1);
			this.NameId2 = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId2");
			this.TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
			this.Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
			this.PC_ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "pc_id", -1);
			// The checks run in a fixed order, so an element with several Buy_ attributes takes
			// the first of Buy_Gem, Buy_Gold, Buy_Crystal, Buy_Protect and Buy_Builder. With none
			// of them, buyType keeps its enum default Gems, and Amount and Cost stay 0.
			if (pXmlElem.HasAttribute("Buy_Gem")) {
				this.buyType = BuyType.Gems;
				// The pair is cost first, amount second: an array read as {100, 500} gives Cost
				// 100 and Amount 500.
				float[] arr = XmlHelper.ReadFloatArrayAttribute(pXmlElem, "Buy_Gem");
				this.Amount = arr[1];
				this.Cost = arr[0];
			}else if (pXmlElem.HasAttribute("Buy_Gold")) {
				this.buyType = BuyType.Gold;
				this.Amount = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Gold");
				// The three single-value kinds carry only an amount, and their Cost is set to -1.
				this.Cost = -1;
			}else if (pXmlElem.HasAttribute("Buy_Crystal")) {
				this.buyType = BuyType.Mana;
				this.Amount = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Crystal");
				this.Cost = -1;
			}else if (pXmlElem.HasAttribute("Buy_Protect")) {
				this.buyType = BuyType.Shield;
				float[] arr = XmlHelper.ReadFloatArrayAttribute(pXmlElem, "Buy_Protect");
				this.Amount = arr[1];
				this.Cost = arr[0];
			}else if (pXmlElem.HasAttribute("Buy_Builder")) {
				this.buyType = BuyType.Builder;
				this.Amount = XmlHelper.ReadFloatAttribute(pXmlElem, "Buy_Builder");
				this.Cost = -1;
			}

		}
		/// <summary>
		/// Leaves out Id, PC_ID and Value.
		/// </summary>
		public override string ToString ()
		{
			
			string r = " { ";
			{
				r += "[ NameId2 = " + this.NameId2 + " ], ";
				r += "[ TextId = " + this.TextId + " ], ";
				r += "[ buyType = " + this.buyType + " ], ";
				r += "[ Amount = " + this.Amount + " ], ";
				r += "[ Cost = " + this.Cost + " ], ";
				r += "[ Icon = " + this.Icon + " ] }";
			}
			return r;
		}		
	}
}
