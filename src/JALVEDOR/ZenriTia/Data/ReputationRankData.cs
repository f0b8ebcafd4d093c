/*
 * Holds one reputation rank row read from XML. Its Might acts as the row's lower bound of
 * reputation when ReputationRankDataBag looks a value up.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class ReputationRankData {

		public int Might {
			get;
			protected set;
		}

		public int RankId {
			get;
			protected set;
		}

		public int Num {
			get;
			protected set;
		}

		public int Cash{
			get;
			protected set;
		}

		public int Honor{
			get;
			protected set;
		}

		public int Shard{
			get;
			protected set;
		}

		public string Icon{
			get;
			protected set;
		}

		/// <summary>
		/// Honor and Shard are read only when present. Without them a new instance keeps 0, while a
		/// reused instance keeps its earlier value.
		/// </summary>
		public virtual void Load(XmlElement pXmlElem)
		{
			this.Might = XmlHelper.ReadIntegerAttribute(pXmlElem, "Might");
			this.RankId = XmlHelper.ReadIntegerAttribute(pXmlElem, "RankId");
			this.Num = XmlHelper.ReadIntegerAttribute(pXmlElem, "Num");
			this.Cash = XmlHelper.ReadIntegerAttribute(pXmlElem, "Cash");
			if (pXmlElem.HasAttribute("Honor"))
			{
				this.Honor = XmlHelper.ReadIntegerAttribute(pXmlElem, "Honor");
			}
			if (pXmlElem.HasAttribute("Shard"))
			{
				this.Shard = XmlHelper.ReadIntegerAttribute(pXmlElem, "Shard");
			}
			this.Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
		}
	}
}
