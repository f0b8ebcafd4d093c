/*
 * Parses per-level building settings from XML elements into a hierarchy of level-data objects. The
 * base class reads what every level has: level number, upgrade time, cost, button types, upgrade
 * prerequisite, asset and icon. Each subclass overrides Load, calls base.Load first, then reads
 * its own attributes from the same element, so a deep class such as the mine collects common,
 * defense, storage and production fields in one pass. Constructors set nothing, so properties only
 * hold data after Load. Tower levels may borrow projectile attributes from the parent element, and
 * a static helper walks tower levels downward to find one that names a projectile.
 */
using UnityEngine;
using System.Xml;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

namespace JALVEDOR.ZenriTia.Data
{
	// GeneralBuildingLevelData
	public class GeneralBuildingLevelData
	{
		#region Constructor
		public GeneralBuildingLevelData()
		{
		}
		#endregion

		
		#region Attributes
		public int Level {get; protected set;}
		/// <summary>
		/// Held as an ObscuredInt; Load assigns the parsed int directly, relying on the type's
		/// implicit conversion from int.
		/// </summary>
		public ObscuredInt UpgradeTime {get; protected set;}
		public BuildingUpgradeCost UpgradeCost {get; protected set;}
		public int[] ButtonType {get; protected set;}
		public BuildingUpgradeCondition UpgradeCondition {get; protected set;}
		/// <summary>
		/// Unlike the other properties this has a public setter, and Load only overwrites it when
		/// the XML supplies a non-blank AssetName, so a value assigned before Load survives an
		/// absent or whitespace-only attribute.
		/// </summary>
		public string AssetName {get; set;}
		public string Icon {get; protected set;}
		#endregion

		/// <summary>
		/// Lvl and Upgrade_Time go through int.Parse, so a missing attribute (GetAttribute returns
		/// an empty string) or a non-numeric value throws FormatException before the cost,
		/// condition and icon are read.
		/// </summary>
		public virtual void Load( XmlElement pElem )
		{
			// read attribute
			Level = int.Parse( pElem.GetAttribute( "Lvl" ) );
			UpgradeTime = int.Parse( pElem.GetAttribute( "Upgrade_Time" ) );
			string assetName = pElem.GetAttribute( "AssetName" );
			if ( assetName != null && ! string.IsNullOrEmpty( assetName.Trim() ) )
			{
				AssetName = assetName;
			}

			// * parse info
			ProcessButtonType( pElem );
			ProcessUpgradeCost( pElem );
			ProcessUpgradeCondition( pElem );
			
			// * read icon image name
			Icon = XmlHelper.ReadStringAttribute( pElem, "Icon", string.Empty );
		}
		
		/// <summary>
		/// Turns the comma-separated Button_Type list into ints, one slot per token in the same
		/// order; for example "1, 3,x" becomes [1, 3, 0], because int.TryParse writes 0 into
		/// buttonType whenever a token fails to parse, replacing the -1 it started with.
		/// </summary>
		private void ProcessButtonType(XmlElement pElem)
		{
			string buttonTypeString = pElem.GetAttribute( "Button_Type" );
			if ( ! string.IsNullOrEmpty( buttonTypeString ) )
			{
				string[] typeArray = buttonTypeString.Split( ",".ToCharArray() );
				ButtonType = new int[typeArray.Length];
				for ( int i = 0; i < typeArray.Length; i++ )
				{
					int buttonType = -1;
					if ( ! int.TryParse(typeArray[i].Trim(), out buttonType) )
					{
					}
					ButtonType[i] = buttonType;
				}
			}
			else
			{
				// An absent or empty attribute yields an empty array rather than null, so callers
				// can iterate ButtonType without a null check.
				ButtonType = new int[0];
			}
		}
		
		/// <summary>
		/// Accepts the prerequisite only as exactly two integers, building id then level, and
		/// shifts the level down by one, so "5,3" gives BuildingId 5 and BuildingLevel 2; a missing
		/// list or any other length leaves UpgradeCondition null, meaning no prerequisite.
		/// </summary>
		private void ProcessUpgradeCondition(XmlElement pElem)
		{
			int[] upgradeConditionArray = XmlHelper.ReadIntegerArrayAttribute( pElem, "Upgrade_Condition" );
			if ( upgradeConditionArray != null && upgradeConditionArray.Length == 2 )
			{
				BuildingUpgradeCondition upgradeCondition = new BuildingUpgradeCondition();
				upgradeCondition.BuildingId = upgradeConditionArray[0];
				upgradeCondition.BuildingLevel = upgradeConditionArray[ 1 ] - 1;
				UpgradeCondition = upgradeCondition;
			}
			else
			{
				UpgradeCondition = null;
			}
		}
		
		/// <summary>
		/// Picks the currency from the first attribute present in the order Upgrade_Gold,
		/// Upgrade_Point, Upgrade_Crystal, so if an element carries more than one only the first in
		/// that order counts; with none the cost is 0 in CurrencyType.None, so UpgradeCost is never
		/// null after Load.
		/// </summary>
		private void ProcessUpgradeCost(XmlElement pElem)
		{
			BuildingUpgradeCost upgradeCost = new BuildingUpgradeCost();
			if ( pElem.HasAttribute( "Upgrade_Gold" ) )
			{
				upgradeCost.Amount = XmlHelper.ReadIntegerAttribute( pElem, "Upgrade_Gold" );
				upgradeCost.Currency = BuildingUpgradeCost.CurrencyType.Gold;
			}
			else if ( pElem.HasAttribute( "Upgrade_Point" ) )
			{
				upgradeCost.Amount = XmlHelper.ReadIntegerAttribute( pElem, "Upgrade_Point" );
				upgradeCost.Currency = BuildingUpgradeCost.CurrencyType.Point;
			}
			else if ( pElem.HasAttribute( "Upgrade_Crystal" ) )
			{
				upgradeCost.Amount = XmlHelper.ReadIntegerAttribute( pElem, "Upgrade_Crystal" );
				upgradeCost.Currency = BuildingUpgradeCost.CurrencyType.Crystal;
			}
			else
			{
				upgradeCost.Amount = 0;
				upgradeCost.Currency = BuildingUpgradeCost.CurrencyType.None;
			}
			UpgradeCost = upgradeCost;
		}
	}
	
	// DefendableBuildingLevelData
	public class DefendableBuildingLevelData : GeneralBuildingLevelData
	{
		#region Constructor
		public DefendableBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public BuildingDefense Defense {get; protected set;}
		#endregion

		/// <summary>
		/// Builds a fresh BuildingDefense after the base fields are read; HP and both ranges
		/// default to -1 when absent, the numerical value, defense type and fighting power take the
		/// helper's own default, and Defense_Type is cast straight to DefenseType.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );

			// read defense section
			BuildingDefense buildingDefense = new BuildingDefense();
			buildingDefense.Numerical = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Numerical" );
			buildingDefense.Type = (DefenseType)XmlHelper.ReadIntegerAttribute( pElem, "Defense_Type" );
			buildingDefense.HP = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Hp", -1 );
			buildingDefense.Range = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Range", -1 );
			buildingDefense.Range2 = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Range2", -1 );
			buildingDefense.FightingPower= XmlHelper.ReadIntegerAttribute( pElem, "Fighting_Power");
			Defense = buildingDefense;
		}
	}

	// TownHallBuildingLevelData
	public class TownHallBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public TownHallBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public BuildingQuantity[] BuildingQty{get; protected set;}
		#endregion

		#region Private member
		/// <summary>
		/// Id-to-amount index over BuildingQty, created only inside Load, so GetBuildingQuantity
		/// requires Load to have run first.
		/// </summary>
		private Dictionary<int,int> buildingQuantityMap;
		#endregion

		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );

			// * init building quantity map
			buildingQuantityMap = new Dictionary<int,int>();

			// * read level data
			int[,] buildingQtyArray2D = XmlHelper.ReadInteger2DArrayAttribute( pElem, "Number_Of_Buildings", 2 );
			// A missing attribute gives an empty array and an empty map, so every lookup then
			// returns 0.
			if ( buildingQtyArray2D == null )
			{
				BuildingQty = new BuildingQuantity[0];
			}
			else
			{
				int arrayLen = buildingQtyArray2D.GetLength( 0 );
				BuildingQty = new BuildingQuantity[arrayLen];
				for ( int i = 0; i < arrayLen; i++ )
				{
					BuildingQuantity dataItem = new BuildingQuantity();
					dataItem.BuildingId = buildingQtyArray2D[i,0];
					dataItem.Amount = buildingQtyArray2D[i,1];
					// add
					BuildingQty[i] = dataItem;
					// add to map
					buildingQuantityMap[dataItem.BuildingId] = dataItem.Amount;
				}
			}
		}

		/// <summary>
		/// Ids not listed for this level return 0, which callers cannot tell apart from an explicit
		/// zero amount.
		/// </summary>
		public int GetBuildingQuantity( int pBuildingId )
		{
			// find quantity by building id
			if ( buildingQuantityMap.ContainsKey( pBuildingId ) )
			{
				return buildingQuantityMap[pBuildingId];
			}
			// not found
			return 0;
		}
	}
	
	// HeroAltarBuildingLevelData
	public class HeroAltarBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public HeroAltarBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public int HeroMaxNumber {get; protected set;}
		public int Resurrection {get; protected set;}
		#endregion

		/// <summary>
		/// Adds the hero cap and the resurrection value on top of the defense block; both take the
		/// helper's default when absent.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );
			// read child attribute
			HeroMaxNumber = XmlHelper.ReadIntegerAttribute( pElem, "Hero_Max_Number" );
			Resurrection = XmlHelper.ReadIntegerAttribute( pElem, "Resurrection" );
		}
	}
	
	// BarrackBuildingLevelData
	public class BarrackBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public BarrackBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public int SoldiersTotalNumber {get; protected set;}
		#endregion

		/// <summary>
		/// Reads the same Soldiers_Total_Number attribute as GuildHallBuildingLevelData, though the
		/// two classes share nothing beyond DefendableBuildingLevelData.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );
			// read child attribute
			SoldiersTotalNumber = XmlHelper.ReadIntegerAttribute( pElem, "Soldiers_Total_Number" );
		}
	}
	
	// HeroBaseBuildingLevelData
	public class HeroBaseBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public HeroBaseBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public int HeroAddin {get; protected set;}
		#endregion

		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );
			// read child attribute
			HeroAddin = XmlHelper.ReadIntegerAttribute( pElem, "HeroAddin" );
		}
	}
	
	// StorageBuildingLevelData
	public class StorageBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public StorageBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public int StorageAmount {get; protected set;}
		#endregion

		/// <summary>
		/// Resources_Stored becomes StorageAmount, and MineBuildingLevelData inherits this read as
		/// well.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );
			// read child attribute
			StorageAmount = XmlHelper.ReadIntegerAttribute( pElem, "Resources_Stored" );
		}
	}
	
	// MineBuildingLevelData
	public class MineBuildingLevelData : StorageBuildingLevelData
	{
		#region Constructor
		public MineBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public ResourceType Type {get; protected set;}
		public int Productivity {get; protected set;}
		#endregion

		/// <summary>
		/// After the common, defense and storage fields are read, adds production rate and resource
		/// kind; Resource_Type 0 maps to Gold and 1 to Crystal, and every other value, including
		/// whatever the helper returns for a missing attribute, becomes Unknown.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read inherinted attribute
			base.Load( pElem );
			// read child attribute
			Productivity = XmlHelper.ReadIntegerAttribute( pElem, "Resource_Productivity" );
			int resourceType = XmlHelper.ReadIntegerAttribute( pElem, "Resource_Type" );
			switch ( resourceType )
			{
				case 0:
					Type = ResourceType.Gold;
					break;
				case 1:
					Type = ResourceType.Crystal;
					break;
				default:
					Type = ResourceType.Unknown;
					break;
			}
		}
	}
	
	// TowerBuildingLevelData
	public class TowerBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public TowerBuildingLevelData()
		{
		}
		#endregion

		#region Attributes
		public BuildingEvolution[] Evolution {get; protected set;}
		public ObscuredInt DefenseAttack {get; protected set;}
		public ObscuredInt DefenseAttackSpeed {get; protected set;}
		public AttackType DefenseAttackType {get; protected set;}
		public int AttackTarget {get; protected set;}
		public int AttackFavorite {get; protected set;}
		public ObscuredFloat AttackPercent {get; protected set;}
		public int WarType {get; protected set; }
		public AOEType AOEType { get;  protected set; }
		public int AOENumber { get;  protected set; }
		public int AOERange { get; protected set; }
		public string ProjectileAsset { get; protected set; }
		public ProjectileType Projectile_Type { get; protected set; }
		#endregion

		/// <summary>
		/// DefenseAttack and DefenseAttackSpeed default to -1 and AOE_Type to 1 when absent, while
		/// AOE_Range and Projectile_Type default to 0 and the projectile name to an empty string.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read inherinted attribute
			base.Load( pElem );
			// read child attribute
			DefenseAttack = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Attack", -1 );
			DefenseAttackSpeed = XmlHelper.ReadIntegerAttribute( pElem, "Defense_Attack_Speed", -1 );
			DefenseAttackType = (AttackType)XmlHelper.ReadIntegerAttribute( pElem, "Defense_Attack_Type" );
			AttackTarget = XmlHelper.ReadIntegerAttribute( pElem, "Attack_Target" );
			AttackFavorite = XmlHelper.ReadIntegerAttribute( pElem, "Attack_Favorite" );
			AttackPercent = (ObscuredFloat)XmlHelper.ReadFixedPointAttribute( pElem, "Attack_Percent", 0.01f, 0 );
			WarType = XmlHelper.ReadIntegerAttribute( pElem, "War_Type");
			this.AOEType = (AOEType)XmlHelper.ReadIntegerAttribute( pElem, "AOE_Type", 1);
			AOENumber = XmlHelper.ReadIntegerAttribute( pElem, "AOE_Number" );
			AOERange = XmlHelper.ReadIntegerAttribute( pElem, "AOE_Range", 0 );
			ProjectileAsset = XmlHelper.ReadStringAttribute( pElem, "Projectile", string.Empty );
			Projectile_Type = (ProjectileType)XmlHelper.ReadIntegerAttribute( pElem, "Projectile_Type", 0);
			// When the level has no Projectile of its own, both the asset name and Projectile_Type
			// are re-read from the parent element, so one shared projectile can be declared on the
			// container; any Projectile_Type on the level itself is then replaced by the parent's.
			if (ProjectileAsset.Length==0)
			{
				ProjectileAsset = XmlHelper.ReadStringAttribute((XmlElement)pElem.ParentNode, "Projectile", string.Empty );
				Projectile_Type = (ProjectileType)XmlHelper.ReadIntegerAttribute((XmlElement)pElem.ParentNode, "Projectile_Type", 0);
			}

			// read upgrade evolution section
			int[,] evolutionArray2D = XmlHelper.ReadInteger2DArrayAttribute( pElem, "Building_Evolution", 2 );
			if ( evolutionArray2D == null )
			{
				Evolution = new BuildingEvolution[0];
			}
			else
			{
				int arrayLen = evolutionArray2D.GetLength( 0 );
				Evolution = new BuildingEvolution[arrayLen];
				for ( int i = 0 ; i < arrayLen; i ++ )
				{
					BuildingEvolution buildingEvolution = new BuildingEvolution();
					buildingEvolution.BuildingId = evolutionArray2D[i,0];
					buildingEvolution.BuildingLevel = evolutionArray2D[i,1];
					// add
					Evolution[i] = buildingEvolution;
				}
			}
		}
		/// <summary>
		/// 
		/// Return level data which contains projectile asset name.
		/// 
		/// </summary>
		/// <param name="pLevelDataArray">level cache of tower building data</param>
		/// <param name="pStartLevel">start level</param>
		/// <returns>Tower building data</returns>
		public static TowerBuildingLevelData GetValidLevelDataWithProjectileInfo( TowerBuildingLevelData[] pLevelDataArray, int pStartLevel )
		{
			if ( pStartLevel < 0 )
			{
				pStartLevel = 0;
			}
			if ( pStartLevel >= pLevelDataArray.Length )
			{
				pStartLevel = pLevelDataArray.Length - 1;
			}
			int i;
			for ( i = pStartLevel; i >= 0; i -- )
			{
				if ( !string.IsNullOrEmpty(pLevelDataArray[i].ProjectileAsset) )
				{
					break;
				}
			}
			return pLevelDataArray[i];
		}
	}
	
	// MagicStoreBuildingLevelData
	public class MagicStoreBuildingLevelData : DefendableBuildingLevelData
	{
		#region Constructor
		public MagicStoreBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
		public int MaxBuyMagicKind {get; protected set;}
		#endregion

		public override void Load( XmlElement pElem )
		{
			// read default attribute
			base.Load( pElem );
			// read child attribute
			MaxBuyMagicKind = XmlHelper.ReadIntegerAttribute( pElem, "MaxBuyMagicKind" );
		}
	}

	// GuildHallLevelData
	public class GuildHallBuildingLevelData : MagicStoreBuildingLevelData
	{
		#region Constructor
		public GuildHallBuildingLevelData()
		{
		}
		#endregion

		#region Attributes
		public int SoldiersTotalNumber {get; protected set;}
		#endregion

		/// <summary>
		/// Derives from MagicStoreBuildingLevelData, so one element supplies the common fields,
		/// defense, MaxBuyMagicKind and then Soldiers_Total_Number.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read inherinted attribute
			base.Load( pElem );
			// read data
			SoldiersTotalNumber = XmlHelper.ReadIntegerAttribute( pElem, "Soldiers_Total_Number" );
		}
	}

	// DebrisBuildingLevelData
	public class DebrisBuildingLevelData : GeneralBuildingLevelData
	{
		#region Constructor
		public DebrisBuildingLevelData()
		{
		}
		#endregion

		#region Attributes
		public GemProbability[] GemProbabilities {get; protected set;}

		#endregion

		public override void Load( XmlElement pElem )
		{
			// read default level data
			base.Load( pElem );
			
			// read probability section
			int[,] pointReturn2dArray = XmlHelper.ReadInteger2DArrayAttribute( pElem, "Point_Return", 2 );
			if ( pointReturn2dArray == null )
			{
				GemProbabilities = new GemProbability[0];
				return;
			}
			int arrayLen = pointReturn2dArray.GetLength( 0 );
			GemProbabilities = new GemProbability[arrayLen];
			float totalP = 0;
			for ( int i = 0 ; i < arrayLen; i ++ )

			{
				GemProbability gemP = new GemProbability();
				// Note: 
				// The unit is 1/10000, witch means If you gain a data of 6500,100 gem for example,
				// that would means there is a probability 65% you gain 100 gem after destroy the building.
				gemP.Probability = pointReturn2dArray[i,0]/10000.0f;
				gemP.Amount = pointReturn2dArray[i,1];
				// totalP sums the converted probabilities, so weights of 6500 and 3500 add up to
				// roughly 1.0.
				totalP += gemP.Probability;
				// add
				GemProbabilities[i] = gemP;
			}
			
			if ( totalP != 1.0f )
			{
			}
		}
	}

	// TrapBuildingLevelData
	public class TrapBuildingLevelData : GeneralBuildingLevelData
	{
		#region Constructor
		public TrapBuildingLevelData()
		{
		}
		#endregion
		
		#region Attributes
        public TargetPhysicalTypeFlags TargetingFilter { get; private set; }
        public int TriggerRange {get; private set;}
		public int AoeDamageRadius {get; private set;}
		public float AoeInnerPercentDamage {get; private set;}
		public float AoeOuterPercentDamage {get; private set;}
		public int AttackFixedDamage {get; private set;}
		public float BossDamageScaling {get; private set;}
		#endregion

		/// <summary>
		/// Derives directly from GeneralBuildingLevelData, so no defense block is read; the
		/// properties here have private setters and are set only by this Load.
		/// </summary>
		public override void Load( XmlElement pElem )
		{
			// read inherinted attribute
			base.Load( pElem );
			
			// read trigger range
			TriggerRange = XmlHelper.ReadIntegerAttribute(pElem, "Trigger_Range");
			
			// read AOE damage radius
			AoeDamageRadius = XmlHelper.ReadIntegerAttribute(pElem, "AOE_Radius");
			
			// read AOE inner and outer percent dmg
			AoeInnerPercentDamage = XmlHelper.ReadFixedPointAttribute( pElem, "Aoe_Percent_Damage_Inner", 0.01f, 0 );
			AoeOuterPercentDamage = XmlHelper.ReadFixedPointAttribute( pElem, "Aoe_Percent_Damage_Outer", 0.01f, 0 );
			
			// read attack fixed damage value
			AttackFixedDamage = XmlHelper.ReadIntegerAttribute(pElem, "Aoe_Fixed_Damage", 0);

            // read the target type flags
            TargetingFilter = XmlHelper.ReadEnumFlagsArrayAttribute<TargetPhysicalTypeFlags>(pElem, "Target_Type_Flags");
            
			// read boss damage scaling
			BossDamageScaling = XmlHelper.ReadFloatAttribute(pElem, "Boss_Damage_Scaling", 1);
		}
	}
}
