/*
 * Level entry that adds a building ID and building level to the shared fields. A BuildID on the
 * first level makes the bag pick this type.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class BuildingAchievementLevelData : GeneralAchievementLevelData
	{
		public int BuildId { get; protected set; }

		public int BuildLevel { get; protected set; }

		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);
			BuildId = XmlHelper.ReadIntegerAttribute(pElem, "BuildID");
			BuildLevel = XmlHelper.ReadIntegerAttribute(pElem, "BuildLevel");
		}
	}
}
