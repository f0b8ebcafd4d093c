using System;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Skill;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Data
{
    /// <summary>
    /// Enum that allows us to get a defense value from a particular unit against a type of attack
    /// </summary>
    public enum DefenseType
    {
        /// <summary>
        /// These start at 1, so a zero value does not name any defense type.
        /// </summary>
        Thin = 1,
        Medium = 2,
        Heavy = 3,
        BuildingArmor = 4,
        Hero = 5,
    }

    /// <summary>
    /// Attack Types for our units
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// Hero is 5 here as it is in DefenseType, so the two values line up.
        /// </summary>
        Melee = 1,
        Ranged = 2,
        Magic = 3,
        Destructive = 4,
        Hero = 5
    }

    /// <summary>
    /// Enum that  defines the target priority of a unit or building. A higher value indicates an higher chance of being attacked
    /// </summary>
    public enum AttackPriority
    {
        /// <summary>
        /// Enum that defines the which attacking type this priority is valid
        /// </summary>
        Any = 0,

        /// <summary>
        /// No values are set, so these continue from Any = 0; inserting a member renumbers the
        /// later ones.
        /// </summary>
        GroundSoldier,

        Hero,

        ResourceBuilding,

        DefenceBuilding,

        Wall,

        AnyBuilding,

        AirUnit,
    }

	/// <summary>
	/// Single kinds use one bit each, and the named groups are ORs of those bits so they can be
	/// tested with a mask.
	/// </summary>
	[Flags]
	public enum TargetPhysicalTypeFlags
	{
		None              = 0,
		GroundSoldiers    = 1 << 0,
		FlyingSoldiers    = 1 << 1,
		GroundHeroes      = 1 << 2,
		FlyingHeroes      = 1 << 3,
		/// <summary>
		/// This has four bits set, so Units is 15.
		/// </summary>
		Units             = GroundSoldiers | FlyingSoldiers | GroundHeroes | FlyingHeroes,
		BuildingsExceptWalls = 1 << 4,
		Walls                = 1 << 5,
		/// <summary>
		/// This combines bit 4 and bit 5, giving 48.
		/// </summary>
		Buildings            = BuildingsExceptWalls | Walls,

		Soldiers = GroundSoldiers | FlyingSoldiers,
		Heroes   = GroundHeroes   | FlyingHeroes,
		Flying   = FlyingSoldiers | FlyingHeroes,
		Ground   = GroundSoldiers | GroundHeroes,
		/// <summary>
		/// GroundSoldiers, GroundHeroes and BuildingsExceptWalls set bits 0, 2 and 4, so the value
		/// is 21.
		/// </summary>
		GroundAndBuildingsExceptWalls = Ground | BuildingsExceptWalls,

		/// <summary>
		/// Every bit is set, so this also matches flags that may be added later.
		/// </summary>
		All = ~0,
	}


    /// <summary>
    /// Struct that holds a sub entity within our units, making easier to specify a mineral cost, spawn types, etc
    /// </summary>
    public struct BuildingQuantityAtLevel
    {
        public int buildingTypeId;
        /// <summary>
        /// These values are obscured with Anti-Cheat Toolkit so memory scanners cannot find them in
        /// plain form.
        /// </summary>
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt quantity;
        public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level;

    }

    public enum UnitType
    {
        /// <summary>
        /// Any is 3, the same as Ground | Air, although the enum is not marked as flags.
        /// </summary>
        Ground = 1,

        Air = 2,

        Any = 3
    }

    /// <summary>
    /// Enumeration indicating projectile type
    /// </summary>
    public enum ProjectileType
    {
        None,

        Unguided,

        Guided
    }

    /// <summary>
    /// Defines how each aoe effect will behave
    /// </summary>
    public enum AOEType
    {
        /// <summary>
        /// This has value 0, so an AOE type that is not set reads as Unknown0.
        /// </summary>
        Unknown0,

        IndividualProjectiles,

        TargetCenteredSplash
    }

    /// <summary>
    /// Classification for artificial intelligence firearms firing modes
    /// </summary>
    public enum WeaponFireSync
    {
        NonSynchronized,
        Synchronized
    }


    /// <summary>
    /// These control the filtering of heroes
    /// </summary>
    public enum HeroQuality 
    {
        Green,
        Blue,
        Purple,
        White
    }

    /// <summary>
    /// Describes for whom the skill will interact
    /// </summary>
    public enum HeroSkillTargetType
    {
        Itself,
        Allies,
        Enemies,
        ActualTarget, // Specific to ones with attack targets. Example : Siska F3
        EnhancementTargets,
        BufferTargets
    }
    
    /// <summary>
    /// Describes how the skill will select the targets for the HeroSkillTargetType.Allies or HeroSkillTargetType.Enemies
    /// </summary>
    public enum HeroSkillTargetSelection
    {
        /// <summary>
        /// This is -1 so that the real selections start at 0.
        /// </summary>
        NotApplicable = -1,
        Any,
        All,
        LowestHP,
        Closest,
        RandomAreaOfEffect
    }

    public enum HeroTalentType
    {
        /// <summary>
        /// This is -1 so that Revive gets 0.
        /// </summary>
        Unknown = -1,
        Revive,
        AttributeChange,
        Buffer,
        DamageAbsorption,
        CauseDamage,
        InflictedDamageEnhancement, // it will change the damage inflicted by the hero to something. Example: Logan E2b, Logan E2c
        RoleModel, // it will enhance the hero attribute or talent if there is someone better. Example: Candy F2b
        OriginalGangsta, // it will enhance the hero attribute or talent by considering the remaining health. Example: Candy F2c  
    }

    public enum HeroTalentTrigger
    {
        /// <summary>
        /// This is -1, which leaves Initialization at 0.
        /// </summary>
        NotApplicable = -1,
        Initialization,
        ReceivingDamage,
        Attacking,
        Dying
    }

    public enum HeroTalentTarget
    {
        Itself,
        AttackingTarget,
        Attacker,
    }

}
