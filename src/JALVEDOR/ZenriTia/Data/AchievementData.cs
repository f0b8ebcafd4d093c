/*
 * Generic achievement record that loads the shared base fields, then one level object per child
 * element into a Levels array of the chosen level type.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	public class AchievementData<AchieLevelInfo> : BaseAchievementData where AchieLevelInfo : GeneralAchievementLevelData, new()
	{
		public AchieLevelInfo[] Levels { get; protected set; }

		public override void Load(XmlElement pElem)
		{
			base.Load(pElem);
			XmlNodeList childNodes = pElem.ChildNodes;
			Levels = new AchieLevelInfo[childNodes.Count];
			int num = 0;
			foreach (XmlNode item in childNodes)
			{
				if (item is XmlElement)
				{
					XmlElement pElem2 = (XmlElement)item;
					GeneralAchievementLevelData generalAchievementLevelData = new AchieLevelInfo();
					generalAchievementLevelData.Load(pElem2);
					// Each level goes to index Level minus one, so Level 1 fills slot 0. A Level
					// outside 1 to the child-node count throws.
					Levels[generalAchievementLevelData.Level - 1] = (AchieLevelInfo)generalAchievementLevelData;
				}
				num++;
			}
		}
	}
}
