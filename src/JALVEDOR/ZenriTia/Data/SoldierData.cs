/*
 * Describes a soldier kind read from XML together with its per-level stats, and also serves as a
 * small placed-group record. Load reads the kind's attributes and its unlock dependency, then
 * reads each nested List into a SoldierLevelData array indexed by Level - 1. The string
 * constructor and ToString convert a group to and from "Id,Level,Amount" text and touch only those
 * three fields. Load never sets Level or Amount.
 */
using System.Xml;

namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// One soldier kind: a List element whose own List children are its levels, stored at
	/// Level - 1. The mission editor also uses it for a placed group (Id, Level, Amount).
	/// </summary>
	public class SoldierData
	{
		/// <summary>
		/// The soldier that must be trained, and its level, before this one unlocks.
		/// </summary>
		public class Dependency
		{
			/// <summary>
			/// Load builds a Dependency for every soldier, even one whose element has no
			/// Dependency_Id or Dependency_Level attributes.
			/// </summary>
			public int SoldierId { get; set; }
			public int SoldierLevel { get; set; }
		}

		/// <summary>
		/// Among the loaded properties, only Id has a public setter, so a placed group's Id can be
		/// changed after it is built.
		/// </summary>
		public int Id { get; set; }
		public string Name { get; protected set; }
		public int NameId { get; protected set; }
		public string AssetName { get; protected set; }
		public AttackType Attack_Type { get; protected set; }
		public UnitType Attack_Target { get; protected set; }
		public AttackPriority Attack_Favorite { get; protected set; }
		public int Attack_Speed { get; protected set; }
		public DefenseType Defense_Type { get; protected set; }
		public DamageType Damage_Type { get; protected set; }
		public UnitType Move_Type { get; protected set; }
		public float Move_Speed { get; protected set; }
		public float Range { get; protected set; }
		public AttackPriority Range_Target { get; protected set; }
		public int Space { get; protected set; }
		public string ProjectileAsset { get; protected set; }
		public WeaponFireSync WeaponSynchronization { get; protected set; }
		public Dependency SoldierDependency { get; protected set; }
		/// <summary>
		/// Slot i holds level i + 1. This is null for a group built by the string constructor,
		/// because only Load creates the array.
		/// </summary>
		public SoldierLevelData[] LevelData { get; protected set; }

		/// <summary>
		/// Level and quantity of a placed group (mission editor).
		/// </summary>
		public int Level { get; set; }
		/// <summary>
		/// Load does not read this; in this class, only the placement constructor sets it.
		/// </summary>
		public int Amount { get; set; }

		public SoldierData()
		{
		}

		/// <summary>
		/// A placed group written as "Id,Level,Amount" (the mission editor's Soldier attribute).
		/// </summary>
		public SoldierData(string pPlacement)
		{
			// Parts past the third are ignored. Fewer than three parts raise
			// IndexOutOfRangeException, and a part that is not a number raises FormatException
			// from int.Parse, which does accept spaces around the digits.
			string[] lParts = pPlacement.Split(',');
			Id = int.Parse(lParts[0]);
			Level = int.Parse(lParts[1]);
			Amount = int.Parse(lParts[2]);
		}

		public override string ToString()
		{
			// Inverse of the string constructor: Id 12, Level 3 and Amount 5 give "12,3,5", which
			// parses back to the same three values.
			return Id + "," + Level + "," + Amount;
		}

		public void Load(XmlElement pElem)
		{
			Id = XmlHelper.ReadIntegerAttribute(pElem, "Id");
			Name = XmlHelper.ReadStringAttribute(pElem, "Name");
			NameId = XmlHelper.ReadIntegerAttribute(pElem, "NameId");
			AssetName = XmlHelper.ReadStringAttribute(pElem, "AssetName");
			// Integer codes are cast to the enums with no range check, so an unknown code is kept
			// as an unnamed value rather than rejected.
			Attack_Type = (AttackType)XmlHelper.ReadIntegerAttribute(pElem, "Attack_Type", (int)AttackType.Melee);
			Attack_Target = (UnitType)XmlHelper.ReadIntegerAttribute(pElem, "Attack_Target", (int)UnitType.Ground);
			Attack_Favorite = (AttackPriority)XmlHelper.ReadIntegerAttribute(pElem, "Attack_Favorite");
			Attack_Speed = XmlHelper.ReadIntegerAttribute(pElem, "Attack_Speed");
			Defense_Type = (DefenseType)XmlHelper.ReadIntegerAttribute(pElem, "Defense_Type", (int)DefenseType.Thin);
			Damage_Type = (DamageType)XmlHelper.ReadIntegerAttribute(pElem, "Damage_Type", (int)DamageType.Impact);
			Move_Type = (UnitType)XmlHelper.ReadIntegerAttribute(pElem, "Move_Type", (int)UnitType.Ground);
			Move_Speed = XmlHelper.ReadFloatAttribute(pElem, "Move_Speed");
			Range = XmlHelper.ReadFloatAttribute(pElem, "Range");
			Range_Target = (AttackPriority)XmlHelper.ReadIntegerAttribute(pElem, "Range_Target");
			Space = XmlHelper.ReadIntegerAttribute(pElem, "Space", 1);
			ProjectileAsset = XmlHelper.ReadStringAttribute(pElem, "ProjectileAsset");
			WeaponSynchronization = (WeaponFireSync)XmlHelper.ReadIntegerAttribute(pElem, "WeaponSynchronization");
			// A new Dependency is created on each load, so reloading does not change an object
			// returned to an earlier caller.
			SoldierDependency = new Dependency();
			SoldierDependency.SoldierId = XmlHelper.ReadIntegerAttribute(pElem, "Dependency_Id");
			SoldierDependency.SoldierLevel = XmlHelper.ReadIntegerAttribute(pElem, "Dependency_Level");

			// Levels must run 1..N: each is stored at Level - 1.
			LevelData = new SoldierLevelData[XmlHelper.CountChildElements(pElem, "List")];
			// Only direct List children are visited, which matches how the array was sized; deeper
			// Lists and other elements are ignored.
			foreach (XmlNode lNode in pElem.ChildNodes)
			{
				XmlElement lLevelElem = lNode as XmlElement;
				if (lLevelElem != null && lLevelElem.Name == "List")
				{
					SoldierLevelData lLevel = new SoldierLevelData();
					lLevel.Load(lLevelElem);
					// With 3 Lists, a Level of 0 or 4 throws IndexOutOfRangeException. A repeated
					// Level overwrites its slot and leaves some other slot null.
					LevelData[lLevel.Level - 1] = lLevel;
				}
			}
		}
	}

	/// <summary>
	/// Stats of one soldier level. SoldierData.Load creates one for each nested List and places it
	/// by its Level.
	/// </summary>
	public class SoldierLevelData
	{
		public int Level { get; protected set; }
		public int HP { get; protected set; }
		public int Attack { get; protected set; }
		public int BuildCrystal { get; protected set; }
		public int BuildTime { get; protected set; }
		public int UpgradeMoney { get; protected set; }
		public int UpgradeTime { get; protected set; }
		public string FullImage { get; protected set; }
		public string Icon_s { get; protected set; }
		public int TextId { get; protected set; }

		/// <summary>
		/// Reads only this element's own attributes with no fallback arguments; its child elements
		/// are not visited.
		/// </summary>
		public void Load(XmlElement pElem)
		{
			Level = XmlHelper.ReadIntegerAttribute(pElem, "Level");
			HP = XmlHelper.ReadIntegerAttribute(pElem, "HP");
			Attack = XmlHelper.ReadIntegerAttribute(pElem, "Attack");
			BuildCrystal = XmlHelper.ReadIntegerAttribute(pElem, "BuildCrystal");
			BuildTime = XmlHelper.ReadIntegerAttribute(pElem, "BuildTime");
			UpgradeMoney = XmlHelper.ReadIntegerAttribute(pElem, "UpgradeMoney");
			UpgradeTime = XmlHelper.ReadIntegerAttribute(pElem, "UpgradeTime");
			FullImage = XmlHelper.ReadStringAttribute(pElem, "FullImage");
			Icon_s = XmlHelper.ReadStringAttribute(pElem, "Icon_s");
			TextId = XmlHelper.ReadIntegerAttribute(pElem, "TextId");
		}
	}
}
