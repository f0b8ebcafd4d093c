/*
 * Holds one rank threshold and its icon name; IconName stays null when the element has no Icon
 * attribute.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class RacingIconDataItem
	{
		public int Ranking {
			get;
			protected set;
		}
		
		public string IconName
		{
			get;
			protected set;
		}
		
		public void Load(XmlElement pXmlElem)
		{
			this.Ranking = XmlHelper.ReadIntegerAttribute(pXmlElem, "Ranking");
			if (pXmlElem.HasAttribute("Icon"))
			{
				this.IconName = XmlHelper.ReadStringAttribute(pXmlElem, "Icon");
			}
		}
	}
}
