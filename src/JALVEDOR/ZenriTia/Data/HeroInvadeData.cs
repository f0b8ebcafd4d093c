using System.Collections.Generic;
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// One Big Bad Bosses tier: one boss fight, unlocked at NeedPower might.
	/// </summary>
	public class HeroInvadeData
	{
		public int Level { get; protected set; }
		public int NameID { get; protected set; }
		public string Image { get; protected set; }
		public int StoryID { get; protected set; }
		public long NeedPower { get; protected set; }

		public void Load(XmlElement pElem)
		{
			Level = XmlHelper.ReadIntegerAttribute(pElem, "Level");
			NameID = XmlHelper.ReadIntegerAttribute(pElem, "NameID", -1);
			Image = XmlHelper.ReadStringAttribute(pElem, "Image");
			StoryID = XmlHelper.ReadIntegerAttribute(pElem, "StoryID", -1);
			NeedPower = XmlHelper.ReadIntegerAttribute(pElem, "NeedPower");
		}
	}

	/// <summary>
	/// The Big Bad Bosses tiers: List children with Level 1..N, in order.
	/// </summary>
	public class HeroInvadeDataBag : HereBeGangstersDataBag
	{
		private List<HeroInvadeData> tiers = new List<HeroInvadeData>();

		public void LoadFromXML(string pXmlString)
		{
			XmlDocument lDoc = new XmlDocument();
			lDoc.LoadXml(pXmlString);
			XmlElement lRoot = lDoc.DocumentElement;
			Load(lRoot);
			tiers = new List<HeroInvadeData>();
			foreach (XmlNode lNode in lRoot.ChildNodes)
			{
				XmlElement lElem = lNode as XmlElement;
				if (lElem != null && lElem.Name.StartsWith("List"))
				{
					HeroInvadeData lTier = new HeroInvadeData();
					lTier.Load(lElem);
					tiers.Add(lTier);
				}
			}
			tiers.Sort((a, b) => a.Level.CompareTo(b.Level));
		}

		public HeroInvadeData GetFirstTierData()
		{
			return tiers[0];
		}

		/// <summary>
		/// Null for an unknown level.
		/// </summary>
		public HeroInvadeData GetTierData(int pLevel)
		{
			return tiers.Find(t => t.Level == pLevel);
		}

		public override int GetTierCount()
		{
			return tiers.Count;
		}

		/// <summary>
		/// The tier after the last boss beaten, never past the last tier.
		/// </summary>
		public override int GetTopEnterTierLevel(int pTopWaveLevel)
		{
			return System.Math.Max(1, System.Math.Min(pTopWaveLevel + 1, tiers.Count));
		}

		public override int GetTierNameID(int pBattleLevel)
		{
			HeroInvadeData lTier = GetTierData(pBattleLevel);
			return lTier == null ? -1 : lTier.NameID;
		}

		public override string GetTierImage(int pBattleLevel)
		{
			HeroInvadeData lTier = GetTierData(pBattleLevel);
			return lTier == null ? string.Empty : lTier.Image;
		}

		public override int GetStoryID(int pBattleLevel)
		{
			HeroInvadeData lTier = GetTierData(pBattleLevel);
			return lTier == null ? -1 : lTier.StoryID;
		}
	}
}
