using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Settings shared by the Here Be Gangsters modes: the root's DungenNum (attempts a day) and
	/// CD (cooldown in seconds). The base has no tiers: a mode without data reads no tiers, no
	/// names (-1), no images and no stories (-1).
	/// </summary>
	public class HereBeGangstersDataBag
	{
		public int CD { get; protected set; }
		public int DungenNum { get; protected set; }

		public HereBeGangstersDataBag()
		{
		}

		public virtual void Load(XmlElement pRoot)
		{
			CD = XmlHelper.ReadIntegerAttribute(pRoot, "CD");
			DungenNum = XmlHelper.ReadIntegerAttribute(pRoot, "DungenNum");
		}

		public virtual int GetTierCount()
		{
			return 0;
		}

		public virtual int GetTopEnterTierLevel(int pTopWaveLevel)
		{
			return 1;
		}

		public virtual int GetTierNameID(int pBattleLevel)
		{
			return -1;
		}

		public virtual string GetTierImage(int pBattleLevel)
		{
			return string.Empty;
		}

		public virtual int GetStoryID(int pBattleLevel)
		{
			return -1;
		}
	}
}
