/*
 * Reads the fields every achievement level shares and turns whichever reward attribute is present
 * into a single AchievementReward.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class GeneralAchievementLevelData
	{
		public int Level { get; protected set; }

		public string Comment { get; protected set; }

		public AchievementReward Reward { get; protected set; }

		public int TextId { get; protected set; }

		public virtual void Load(XmlElement pElem)
		{
			Level = XmlHelper.ReadIntegerAttribute(pElem, "Level");
			Comment = XmlHelper.ReadStringAttribute(pElem, "Comment");
			TextId = XmlHelper.ReadIntegerAttribute(pElem, "TextId");
			ProcessReward(pElem);
		}

		private void ProcessReward(XmlElement pElem)
		{
			AchievementReward reward = default(AchievementReward);
			// Only one currency is kept, checked in the order cash, honor, shard. An element with
			// both RewardCash and RewardHonor pays cash only.
			if (pElem.HasAttribute("RewardCash"))
			{
				reward.Amount = XmlHelper.ReadIntegerAttribute(pElem, "RewardCash");
				reward.Currency = AchievementReward.CurrencyType.Cash;
			}
			else if (pElem.HasAttribute("RewardHonor"))
			{
				reward.Amount = XmlHelper.ReadIntegerAttribute(pElem, "RewardHonor");
				reward.Currency = AchievementReward.CurrencyType.Honor;
			}
			else if (pElem.HasAttribute("RewardShard"))
			{
				reward.Amount = XmlHelper.ReadIntegerAttribute(pElem, "RewardShard");
				reward.Currency = AchievementReward.CurrencyType.Shard;
			}
			else
			{
				// With no reward attribute the level gets a None reward of 0.
				reward.Amount = 0;
				reward.Currency = AchievementReward.CurrencyType.None;
			}
			Reward = reward;
		}
	}
}
