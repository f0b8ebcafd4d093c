/*
 * Holds the fields every achievement shares, read from attributes of its List element. Subclasses
 * call this Load first and then add their levels.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class BaseAchievementData
	{
		public enum AchievementType
		{
			BUILDING = 0,
			VALUE = 1
		}

		public int KindId { get; protected set; }

		public string Name { get; protected set; }

		public int NameId { get; protected set; }

		public string ImageIcon { get; protected set; }

		/// <summary>
		/// The bag compares this with "1" to leave hidden achievements out of its visible list.
		/// </summary>
		public string Hide { get; protected set; }

		public int OrderId { get; protected set; }

		/// <summary>
		/// Load does not read Type; the bag sets it when it creates the instance.
		/// </summary>
		public AchievementType Type;

		public virtual void Load(XmlElement pXmlElem)
		{
			KindId = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
			Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
			NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameID");
			ImageIcon = XmlHelper.ReadStringAttribute(pXmlElem, "ImageIcon");
			Hide = XmlHelper.ReadStringAttribute(pXmlElem, "Hide");
			OrderId = XmlHelper.ReadIntegerAttribute(pXmlElem, "OrderID", -1);
		}
	}
}
