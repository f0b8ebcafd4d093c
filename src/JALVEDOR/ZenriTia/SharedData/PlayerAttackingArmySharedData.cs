/*
 * Holds the army a player takes into an attack: soldier kinds with counts, a hero list, a spell
 * list and one current pick of unit or spell. The constructor keeps the caller's collections by
 * reference, so changes made on either side are seen by both. Soldier lookups rebuild a UnitInfo
 * key and rely on its Id-and-Level hashing and equality, while hero lookups go by ServerIndexId.
 * GetSelection turns the current pick into a small Selection value with a type tag, giving a unit
 * pick priority over a spell pick.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CodeStage.AntiCheat.ObscuredTypes;
namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// Player attacking army shared data.
	/// </summary>
	public class PlayerAttackingArmySharedData
	{
		#region Public constants

		public const string SHARED_DATA = "JALVEDOR.SharedData.PlayerAttackingArmySharedData";

		#endregion

		#region Private fields

		/// <summary>
		/// Returned by UnitInfo.GetUnitType and overridden to Hero by HeroInfo;
		/// UnitInfo.Equals(UnitInfo) compares it, so a soldier and a hero with the same Id and
		/// Level are not equal through that overload.
		/// </summary>
		public enum UnitType
		{
			Soldier,
			Hero
		}
	
		/// <summary>
		/// Keys are soldier kinds and values the count of each; a key's own alive counter is kept
		/// separately from this count.
		/// </summary>
		private Dictionary<UnitInfo, ObscuredInt> soldierData;
		private List<HeroInfo> heroData;
		private List<MagicInfo> magicData;
		private UnitInfo selectedUnit; // selected unit, null if no unit is selected
		private MagicInfo selectedMagic;

		#endregion

		#region Constructors and Initialization

		public PlayerAttackingArmySharedData (
			Dictionary<UnitInfo,ObscuredInt> pSoldierData,
			List<HeroInfo> pHeroData ,
			List<MagicInfo> pMagicData
		)
		{
			soldierData = pSoldierData;
			heroData = pHeroData;
			magicData = pMagicData;
		}

		#endregion

		#region Public functions

		public ICollection<UnitInfo> GetSoldierData()
		{
			return soldierData.Keys;
		}

		/// <summary>
		/// Builds a throwaway key from the id and level; because UnitInfo hashes and compares by
		/// Id, Level and unit type, it finds the stored entry without needing the same instance.
		/// Returns 0 when the pair is absent.
		/// </summary>
		public int GetSoldierQuantity(int pId, int pLevel)
		{
			int ret = 0;
			UnitInfo target = new UnitInfo (pId, pLevel);
			if (soldierData.ContainsKey (target)) {
				ret = soldierData [target];
			}
			return ret;
		}

		/// <summary>
		/// Scans every key and reads that key's alive counter, not the dictionary count; returns -1
		/// rather than 0 when no key matches, so a caller can tell an absent kind from one with
		/// none alive.
		/// </summary>
		public int GetSoldierAliveQuantity(int pId, int pLevel)
		{
			foreach (var it in soldierData) {
				if (it.Key.Id == pId && it.Key.Level == pLevel) {
					return it.Key.GetAlive ();
				}
			}
			return -1;
		}

		public ICollection<HeroInfo> GetHeroData ()
		{
			return this.heroData;
		}

		public ICollection<MagicInfo> GetMagicData ()
		{
			return this.magicData;
		}

		/// <summary>
		/// Priority is unit, then spell, then nothing. A hero reports its ServerIndexId, a soldier
		/// its kind Id and a spell its Id; with nothing picked, Id is -1 and Type is None.
		/// </summary>
		public Selection GetSelection()
		{
			Selection temp = new Selection();
			if( selectedUnit != null)
			{
				bool isHero = ( selectedUnit.GetUnitType() == UnitType.Hero);
				if(isHero)
				{
					temp.Id = ((HeroInfo)selectedUnit).ServerIndexId;
					temp.Type = Selection.ArmyType.Hero;
				}
				else
				{
					temp.Id = selectedUnit.Id;
					temp.Type = Selection.ArmyType.Soldier;
				}
			}
			else if(selectedMagic!=null)
			{
				temp.Id = selectedMagic.Id;
				temp.Type = Selection.ArmyType.Magic;
			}
			else
			{
				temp.Id = -1;
				temp.Type = Selection.ArmyType.None;
			}
			return temp;
		}

		/// <summary>
		/// Leaves selectedMagic as it is, so passing null here lets GetSelection fall back to an
		/// earlier spell pick.
		/// </summary>
		public void UpdateSelected (UnitInfo pSelected)
		{
			this.selectedUnit = pSelected;
		}

		/// <summary>
		/// Clears the unit pick too, because GetSelection would otherwise keep reporting the unit
		/// ahead of this spell.
		/// </summary>
		public void UpdateSelected(MagicInfo pSelected)
		{
			this.selectedMagic = pSelected;
			this.selectedUnit = null;
		}

		public MagicInfo GetMagicInfo(int pID)
		{
			foreach(var magic in magicData)
			{
				if(magic.Id == pID)
				{
					return magic;
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on Id alone; when several levels of one kind are stored, which one comes back
		/// depends on dictionary enumeration order. Returns null if none match.
		/// </summary>
		public UnitInfo GetUnit(int pID)
		{
			foreach(var unit in soldierData)
			{
				if (unit.Key.Id == pID)
				{
					return unit.Key;
				}
			}
			return null;
		}

		#endregion

		#region Public structs

		#region Magic Info class
		
		public class MagicInfo
		{
			public int Id { get; private set; }

			public int Level { get; private set; }

			public bool IsUsed { get; private set; }

			public MagicInfo(int pId, int pLevel)
			{
				this.Id = pId;
				this.Level = pLevel;
				this.IsUsed = false;
			}

			public void SetAsUsed()
			{
				this.IsUsed = true;
			}
		}

		#endregion

		#region Unit Info structure
		
		public class UnitInfo : IEquatable<UnitInfo>
		{
			public int Id { get; private set; }
			
			public int Level { get; private set; }

			ObscuredInt AliveCount;

			public UnitInfo(int pId, int pLevel)
			{
				this.Id = pId;
				this.Level = pLevel;
			}

			public void SetAlive(int pAlive = 1)
			{
				this.AliveCount = pAlive;
			}

			public int GetAlive()
			{
				return this.AliveCount;
			}

			/// <summary>
			/// Decrements only when the given id equals this unit's Id, so the call can be passed
			/// to every unit and only matching ones count down.
			/// </summary>
			public void Kill(int pID)
			{
				if ( pID == Id)
				{
					--this.AliveCount;
				}
			}

			public bool isDead(){
				return (int)this.AliveCount <= 0;
			}

			/// <summary>
			/// Puts the low 12 bits of Id in bits 16 to 27 and the low 12 bits of Level in bits 0
			/// to 11; Id 5, Level 3 gives (5 &lt;&lt; 16) + 3 = 327683. Ids 4096 apart share a hash
			/// and Equals tells them apart.
			/// </summary>
			public override int GetHashCode()
			{
				return ((Id & 0xFFF) << 16) + ((Level & 0xFFF));
			}

			public virtual UnitType GetUnitType()
			{
				return UnitType.Soldier;
			}

			public override bool Equals(object obj)
			{
				if (obj is UnitInfo)
					return Equals((UnitInfo)obj);

				return false;
			}

			/// <summary>
			/// Expects a non-null argument; equality needs Id, Level and unit type to all match.
			/// </summary>
			public virtual bool Equals(UnitInfo obj)
			{
				return obj.Id == Id && obj.Level == Level && obj.GetUnitType() == GetUnitType();
			}

			public override string ToString(){
				return string.Format("(Id={0}, Level={1})", Id, Level);
			}
		}
		#endregion

		#region Unit Info comparer
		/// <summary>
		/// Unit comparer.
		/// </summary>
		public class UnitComparer : IComparer<UnitInfo>, IComparer<HeroInfo>
		{
			public UnitComparer() { }

			/// <summary>
			/// A null sorts before any unit and two nulls compare equal; otherwise orders by Id,
			/// then by Level within the same Id.
			/// </summary>
			public int Compare(UnitInfo x, UnitInfo y)
			{
				if (x == null || y == null)
				{
					if (x == null && y == null)
						return 0;

					if (x == null)
						return -1;

					return 1;
				}
				
				if (x.Id == y.Id)
					return x.Level.CompareTo(y.Level);

				return x.Id.CompareTo(y.Id);
			}

			/// <summary>
			/// Casts both heroes to UnitInfo, so heroes sort by Id and Level and ServerIndexId
			/// plays no part.
			/// </summary>
			public int Compare(HeroInfo x, HeroInfo y)
			{
				return Compare(((UnitInfo)x), ((UnitInfo)y));
			}
		}
		#endregion

		#region Hero Info class
		
		public class HeroInfo : UnitInfo {
			public int ServerIndexId { get; private set; }
			
			public bool isUsed { get; private set; }
			
			public ObscuredInt SkillLevel { get; private set; }

			public ObscuredInt TalentId { get; private set; }
			public HeroInfo (int pServerIndexId, int pHeroId, int pLevel , int pSkillLevel , int pTalentId) : base(pHeroId, pLevel)
			{
				this.SkillLevel = pSkillLevel;
				this.TalentId = pTalentId;
				this.ServerIndexId = pServerIndexId;
				SetAlive (1);
			}
			
			public void SetUsed ()
			{
				this.isUsed = true;
			}

			/// <summary>
			/// Heroes are equal here only when ServerIndexId matches, and GetHashCode returns that
			/// id too; calls made through the typed Equals(UnitInfo) overload still compare Id,
			/// Level and unit type.
			/// </summary>
			public override bool Equals(object obj)
			{
				HeroInfo rhs = obj as HeroInfo;
				if (rhs != null)
					return rhs.ServerIndexId == this.ServerIndexId;

				return false;
			}

			public override int GetHashCode()
			{
				return this.ServerIndexId;
			}

			public override UnitType GetUnitType()
			{
				return UnitType.Hero;
			}

			public override string ToString(){
				return string.Format("[Id={0}, Level={1}, ServerIndexId={2}, SkillLevel={3}]", this.Id, this.Level, this.ServerIndexId, this.SkillLevel);
			}
		}
		#endregion

		[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
		public struct Selection
		{
			public ArmyType Type{ get; set; }
			public int Id{ get; set; }
			public enum ArmyType
			{
				None,
				Hero,
				Soldier,
				Magic
			}
		}		

		#endregion

		/// <summary>
		/// Builds the text by repeated concatenation; soldier keys print through UnitInfo.ToString
		/// and heroes through HeroInfo.ToString.
		/// </summary>
		public string GetDebugString()
		{
			string ans = "Soldiers [(Id, Level) Quantity]: ";
			foreach(var x in soldierData)
			{
				ans += "[" + x.Key + ", " + x.Value + "], ";
			}
			ans += "\nHeros: ";
			foreach(var x in heroData)
			{
				ans += x + ", ";
			}
			ans += "\nSelected Unit is " + selectedUnit;
			return ans;
		}

		/// <summary>
		/// Returns null when no hero in the list has this ServerIndexId.
		/// </summary>
		public HeroInfo GetHero (int pServerIndexId)
		{
			HeroInfo ret = heroData.Find(x => x.ServerIndexId == pServerIndexId);
			return ret;
		}
	}
}
