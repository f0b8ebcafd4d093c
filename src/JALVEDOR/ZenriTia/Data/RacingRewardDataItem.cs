/*
 * Holds one rank threshold and its integer value. The value comes from Reward when that attribute
 * exists and from Number otherwise, so one class fits both reward rows and rank change rows.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RacingRewardDataItem
	{
		public int Ranking {
			get;
			protected set;
		}

		public int Value
		{
			get;
			protected set;
		}

		public void Load(XmlElement pXmlElem)
		{
			this.Ranking = XmlHelper.ReadIntegerAttribute(pXmlElem, "Ranking");
			if (pXmlElem.HasAttribute("Reward"))
			{
				this.Value = XmlHelper.ReadIntegerAttribute(pXmlElem, "Reward");
			}
			else
			{
				this.Value = XmlHelper.ReadIntegerAttribute(pXmlElem, "Number");
			}
		}
	}
}
