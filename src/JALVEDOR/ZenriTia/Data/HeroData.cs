/*
 * Holds the stats of one hero entry read from an XML element, plus a way to derive the same hero
 * at a higher level. Load fills every property from attributes and casts integer codes to the
 * quality, unit, attack, defense and weapon types. AtLevel clones an entry and grows only HP and
 * Attack. The string constructor builds a bare entry with only Id set and every other property at
 * its default.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// One hero kind at level 1; AtLevel gives the stats at another level. Each star of a hero is
	/// its own entry, linked by NextId (-1 for none).
	/// </summary>
	public class HeroData
	{
		public int Id { get; protected set; }
		public string Name { get; protected set; }
		public int NameId { get; protected set; }
		public string AssetName { get; protected set; }
		public string IconA { get; protected set; }
		public string IconS { get; protected set; }
		public HeroQuality Quality { get; protected set; }
		public int Star { get; protected set; }
		public int Mark { get; protected set; }
		public int Career { get; protected set; }
		public int MaxLvl { get; protected set; }
		public int NextId { get; protected set; }
		public int Exp { get; protected set; }
		public int HP { get; protected set; }
		/// <summary>
		/// HP gained per level above 1. AtLevel multiplies it as a float and truncates the
		/// resulting HP.
		/// </summary>
		public float HPGrow { get; protected set; }
		public float Attack { get; protected set; }
		public float AttackGrow { get; protected set; }
		public float AttackSpeed { get; protected set; }
		public float MoveSpeed { get; protected set; }
		public UnitType MoveType { get; protected set; }
		public UnitType AttackTarget { get; protected set; }
		public AttackType AttackType { get; protected set; }
		public DefenseType DefenseType { get; protected set; }
		public float Range { get; protected set; }
		public int MPGain { get; protected set; }
		public string ProjectileAsset { get; protected set; }
		public WeaponFireSync WeaponSynchronization { get; protected set; }
		public int Skill1 { get; protected set; }
		public int DungeonStar { get; protected set; }
		public int NeedGold { get; protected set; }
		public int NeedHonor { get; protected set; }
		public int NeedLvl { get; protected set; }
		public int UnFight { get; protected set; }
		public bool IsConsumable { get; protected set; }

		public HeroData()
		{
		}

		/// <summary>
		/// A hero placed by the mission editor, written as its Id (the Hero attribute).
		/// </summary>
		public HeroData(string pPlacement)
		{
			// int.Parse throws FormatException on text that is not a whole number and
			// ArgumentNullException on null. Nothing else is set, so numeric stats stay 0 and
			// strings stay null until Load is called.
			Id = int.Parse(pPlacement);
		}

		/// <summary>
		/// A copy whose HP and Attack have grown linearly from level 1: HP 100 with HPGrow 10 gives
		/// 120 at level 3.
		/// </summary>
		public static HeroData AtLevel(HeroData pData, int pLevel)
		{
			// MemberwiseClone copies every property, so the result differs from pData only in the
			// two stats set next, and pData itself is left unchanged.
			HeroData lCopy = (HeroData)pData.MemberwiseClone();
			// The product is a float, and the int cast truncates toward zero: HP 100 with HPGrow
			// 2.5 at level 4 gives 107.5, which is stored as 107. Level 1 adds nothing, and level
			// 0 or below subtracts growth.
			lCopy.HP = (int)(pData.HP + pData.HPGrow * (pLevel - 1));
			// Attack stays a float, so it is never rounded: Attack 20 with AttackGrow 1.5 at level
			// 3 gives 23.
			lCopy.Attack = pData.Attack + pData.AttackGrow * (pLevel - 1);
			return lCopy;
		}

		public void Load(XmlElement pElem)
		{
			// Every property is overwritten here, so Load can also refill an instance made by the
			// string constructor, replacing its Id.
			Id = XmlHelper.ReadIntegerAttribute(pElem, "Id");
			Name = XmlHelper.ReadStringAttribute(pElem, "Name");
			NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId");
			AssetName = XmlHelper.ReadStringAttribute(pElem, "AssetName");
			IconA = XmlHelper.ReadStringAttribute(pElem, "IconA");
			IconS = XmlHelper.ReadStringAttribute(pElem, "IconS");
			// A C# cast from int to an enum does no range check, so a code with no named member is
			// kept as an unnamed value rather than rejected; the same holds for the other enum
			// casts below.
			Quality = (HeroQuality)XmlHelper.ReadIntegerAttribute(pElem, "Quality");
			Star = XmlHelper.ReadIntegerAttribute(pElem, "Star", 1);
			Mark = XmlHelper.ReadIntegerAttribute(pElem, "Mark");
			Career = XmlHelper.ReadIntegerAttribute(pElem, "Career");
			MaxLvl = XmlHelper.ReadIntegerAttribute(pElem, "MaxLvl", 1);
			NextId = XmlHelper.ReadIntegerAttribute(pElem, "NextId", -1);
			Exp = XmlHelper.ReadIntegerAttribute(pElem, "Exp");
			HP = XmlHelper.ReadIntegerAttribute(pElem, "HP");
			HPGrow = XmlHelper.ReadFloatAttribute(pElem, "HPGrow");
			Attack = XmlHelper.ReadFloatAttribute(pElem, "Attack");
			AttackGrow = XmlHelper.ReadFloatAttribute(pElem, "AttackGrow");
			AttackSpeed = XmlHelper.ReadFloatAttribute(pElem, "AttackSpeed");
			MoveSpeed = XmlHelper.ReadFloatAttribute(pElem, "MoveSpeed");
			MoveType = (UnitType)XmlHelper.ReadIntegerAttribute(pElem, "MoveType", (int)UnitType.Ground);
			AttackTarget = (UnitType)XmlHelper.ReadIntegerAttribute(pElem, "AttackTarget", (int)UnitType.Ground);
			AttackType = (AttackType)XmlHelper.ReadIntegerAttribute(pElem, "AttackType", (int)AttackType.Hero);
			DefenseType = (DefenseType)XmlHelper.ReadIntegerAttribute(pElem, "DefenseType", (int)DefenseType.Hero);
			Range = XmlHelper.ReadFloatAttribute(pElem, "Range");
			MPGain = XmlHelper.ReadIntegerAttribute(pElem, "MPGain");
			ProjectileAsset = XmlHelper.ReadStringAttribute(pElem, "ProjectileAsset");
			WeaponSynchronization = (WeaponFireSync)XmlHelper.ReadIntegerAttribute(pElem, "WeaponSynchronization");
			Skill1 = XmlHelper.ReadIntegerAttribute(pElem, "Skill1");
			DungeonStar = XmlHelper.ReadIntegerAttribute(pElem, "DungeonStar");
			NeedGold = XmlHelper.ReadIntegerAttribute(pElem, "NeedGold");
			NeedHonor = XmlHelper.ReadIntegerAttribute(pElem, "NeedHonor");
			NeedLvl = XmlHelper.ReadIntegerAttribute(pElem, "NeedLvl");
			UnFight = XmlHelper.ReadIntegerAttribute(pElem, "UnFight");
			IsConsumable = XmlHelper.ReadBooleanAttribute(pElem, "IsConsumable", false);
		}
	}
}
