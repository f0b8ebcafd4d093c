/*
 * Level entry for value-based achievements that adds a target value and optional skill and
 * building rewards.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class ValueAchievementLevelData : GeneralAchievementLevelData
	{
		public int AchievedValue { get; protected set; }

		public int SkillId { get; protected set; }

		public int RewardBuildingID { get; protected set; }

		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);
			// SkillID and RewardBuilding are optional and stay 0 when absent.
			SkillId = 0;
			if (pElem.HasAttribute("SkillID"))
			{
				SkillId = XmlHelper.ReadIntegerAttribute(pElem, "SkillID");
			}
			RewardBuildingID = 0;
			if (pElem.HasAttribute("RewardBuilding"))
			{
				RewardBuildingID = XmlHelper.ReadIntegerAttribute(pElem, "RewardBuilding");
			}
			// Num is also the attribute whose presence makes the bag pick this type.
			AchievedValue = XmlHelper.ReadIntegerAttribute(pElem, "Num");
		}
	}
}
