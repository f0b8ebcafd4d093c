/*
 * Defines the building definitions read from XML. A base class parses the attributes every
 * building shares, and a generic subclass adds a typed array of per-level records. Small value
 * types for costs, defenses, quantities and prerequisites sit alongside them.
 * BuildingData<LevelInfo>.Load first calls BaseBuildingData.Load for the element's own attributes
 * and its optional Condition string. It then builds one LevelInfo per List element beneath that
 * element, slots each by its Level, and carries asset names forward to levels that leave them
 * blank. Levels and LevelCount are only usable after Load has run.
 */
using System;
using System.Xml;
using CodeStage.AntiCheat.ObscuredTypes;
namespace JALVEDOR.ZenriTia.Data{
        
    #region Building Level
    public abstract class BaseBuildingData
    {
        /// <summary>
        /// Load casts the raw Type integer to this enum without a check, so a value outside 0 to 5
        /// is kept as an unnamed enum value rather than rejected.
        /// </summary>
        public enum BuildingClass
        {
            BC_NORMAL = 0,
            BC_DEFEND = 1,
            BC_ORNAMENT = 2,
            BC_WEED = 3,
            BC_TRAP_SNARE = 4,
            BC_OFFENSIVE = 5
        }

        // ---- Constructors -------------------------------------------
        protected BaseBuildingData() { ClassType = BuildingClass.BC_NORMAL; }


        public int ID { get;protected set; }
        public string Name { get;protected set; }
        public string Text { get;protected set; }
        public int Size { get;protected set; }
        public BuildingClass ClassType { get;protected set; }
        public int SubType { get;protected set; }
        public int PosX { get;protected set; }
        public int PosY { get;protected set; }
        public int WetherGift { get;protected set; }
        public int Lattice1 { get;protected set; }
        public int Lattice2 { get;protected set; }
        public int Lattice3 { get;protected set; }
        public int NameId { get;protected set; }
        public int TextId { get;protected set; }
        public int DeathSound { get;protected set; }
        public int ChooseSound { get;protected set; }
        public int AttackSound { get;protected set; }
        public int Detonate { get;protected set; }
        public int GameObjectType { get;protected set; }
        public string AssetNamePrefix {get;protected set;}
        public bool IsVisibleInBattle { get; protected set; }
        public bool IsVisibleInBaseView { get; protected set; }
        public string IconShop { get;protected set; }
        /// <summary>
        /// Stays null whenever the Condition read yields null, so callers must test it before
        /// reading its fields.
        /// </summary>
        public BuildingQuantityPrerequisite QuantityPrerequisite { get;protected set; }
        public bool IsSale { get;protected set; }
        public bool IsAnimated { get; protected set; }
        public bool IsSeasonal { get; protected set; }

        /// <summary>
        /// Fills every property from the element's attributes, and subclasses call this before
        /// their own parsing. The name and text ids, sounds, position, Detonate and GameObjectType
        /// reads pass -1 as XmlHelper's extra argument. The two visibility flags pass true, and the
        /// other flags pass false.
        /// </summary>
        public virtual void Load(XmlElement pXmlElem)
        {
            ID = XmlHelper.ReadIntegerAttribute(pXmlElem, "Id");
            Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name");
            // Text is the only attribute read straight through GetAttribute, which returns an
            // empty string, not null, when the attribute is missing.
            Text = pXmlElem.GetAttribute("Text");
            Size = XmlHelper.ReadIntegerAttribute(pXmlElem, "Size");
            ClassType = (BuildingClass)XmlHelper.ReadIntegerAttribute(pXmlElem, "Type");
            SubType = XmlHelper.ReadIntegerAttribute(pXmlElem, "SubType");
            PosX = XmlHelper.ReadIntegerAttribute(pXmlElem, "PosX", -1);
            PosY = XmlHelper.ReadIntegerAttribute(pXmlElem, "PosY", -1);
            WetherGift = XmlHelper.ReadIntegerAttribute(pXmlElem, "Whether_Gift");
            Lattice1 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice1");
            Lattice2 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice2");
            Lattice3 = XmlHelper.ReadIntegerAttribute(pXmlElem, "Lattice3");
            NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameId", -1);
            TextId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId", -1);
            DeathSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Death_Sound", -1);
            ChooseSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Choose_Sound", -1);
            AttackSound = XmlHelper.ReadIntegerAttribute(pXmlElem, "Attack_Sound", -1);
            Detonate = XmlHelper.ReadIntegerAttribute(pXmlElem, "Detonate", -1);
            GameObjectType = XmlHelper.ReadIntegerAttribute(pXmlElem, "GameObjectType", -1);
            AssetNamePrefix = XmlHelper.ReadStringAttribute(pXmlElem,"AssetName",null);
            IconShop = XmlHelper.ReadStringAttribute(pXmlElem,"IconShop"); 
            IsVisibleInBattle = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsVisibleInBattle", true);
            IsVisibleInBaseView = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsVisibleInBaseView", true);
            IsSale = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsSale", false);
            IsAnimated = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsAnimated", false);
            IsSeasonal = XmlHelper.ReadBooleanAttribute(pXmlElem, "IsSeasonal", false);
            // Condition is a count, a colon, then braced triples of building type id, quantity and
            // level. For example "2:{9,3,5};{13,1,2}" gives quantityRequiringCondition 2 and two
            // entries, (9,3,5) and (13,1,2).
            string builingconditionStr = XmlHelper.ReadStringAttribute(pXmlElem,"Condition",null);
            if( builingconditionStr == null)
            {
                this.QuantityPrerequisite = null;
            } else {
               this.QuantityPrerequisite = new BuildingQuantityPrerequisite();
                string[] condition = builingconditionStr.Split(':');
                this.QuantityPrerequisite.quantityRequiringCondition = int.Parse(condition[0]);
                // Splitting on braces and semicolons with empty entries removed leaves one
                // "id,quantity,level" string per triple. A string with no colon makes condition[1]
                // throw IndexOutOfRangeException, and any piece that is not an integer makes
                // int.Parse throw FormatException.
                string[] conditionArray = condition[1].Split(new char[]{'{','}',';'},StringSplitOptions.RemoveEmptyEntries);
                // The array length equals the number of triples, so nothing after the colon yields
                // a zero-length array, not null.
                this.QuantityPrerequisite.condition = new BuildingQuantityAtLevel[conditionArray.Length];
                for( int i = 0; i < conditionArray.Length; ++ i) {
                    string[] conditionitem = conditionArray[i].Split(',');
                    this.QuantityPrerequisite.condition[i].buildingTypeId = int.Parse(conditionitem[0]);
                    this.QuantityPrerequisite.condition[i].quantity = int.Parse(conditionitem[1]);
                    this.QuantityPrerequisite.condition[i].level = int.Parse(conditionitem[2]);
                    
                }
            }
        }
        public abstract int LevelCount();
    }
    #region Data
    /// <summary>
    /// Pairs the shared attributes with a level type chosen per building kind. BuildingDataBag
    /// creates one of these per definition and later casts back to the same LevelInfo to read its
    /// levels.
    /// </summary>
    public class BuildingData<LevelInfo> : BaseBuildingData where LevelInfo : GeneralBuildingLevelData , new()

    {
        // ---- Constructors -------------------------------------------
        public BuildingData() { }

        /// <summary>
        /// Null until Load runs; index 0 holds level 1.
        /// </summary>
        public LevelInfo[] Levels { get; protected set; }
     
        public override void Load(XmlElement pElem) {
            base.Load(pElem);
            // GetElementsByTagName searches all descendants, not only direct children, so every
            // nested List element below this one counts as a level.
            XmlNodeList children = pElem.GetElementsByTagName("List");

            Levels = new LevelInfo[children.Count];

            int count = 0;
            foreach(XmlNode childkey in children) {
                XmlElement childele = (XmlElement) childkey;

                
                GeneralBuildingLevelData buildingLevelData = (GeneralBuildingLevelData) new LevelInfo();
                buildingLevelData.Load(childele);
                // Levels are placed by their own Level number, not by document order. Each Level
                // must lie between 1 and the number of List elements, or this index throws. Two
                // elements with the same Level overwrite one slot and leave another null.
                this.Levels[buildingLevelData.Level-1] = (LevelInfo)buildingLevelData;
                count++;
            }

            count = 0;
            string curAssetName = null;
            // Fills blank asset names from the nearest earlier level: names "a", "", "b", ""
            // become "a", "a", "b", "b", while a blank first level is set to null.
            for(;count<this.Levels.Length; ++count) {
                GeneralBuildingLevelData data = this.Levels[count];
                if(String.IsNullOrEmpty(data.AssetName)) {
                    data.AssetName = curAssetName;
                } else {
                    curAssetName = data.AssetName;
                }
            }
            
        }

        /// <summary>
        /// Throws NullReferenceException if Load has not run, because Levels is still null.
        /// </summary>
        public override int LevelCount(){
            return Levels.Length;
        }

    }
    /// <summary>
    /// Being a struct, it is copied on assignment, so setting Amount on a copy leaves the source
    /// value unchanged.
    /// </summary>
    public struct BuildingUpgradeCost
    {
        public CurrencyType Currency { get; set; }
        public ObscuredInt Amount { get; set; }

        public enum CurrencyType
        {
            Point = 0,
            Gold = 1,
            Crystal = 2,
            None = 3
        }
        
    }
   
    public class BuildingUpgradeCondition
    {
        public int BuildingId { get; set; }
        public int BuildingLevel { get; set; }
    }
    public class BuildingEvolution
    {
        public int BuildingId { get; set; }
        public int BuildingLevel { get; set; }
    }
    public struct BuildingDefense {
        public int Numerical { get; set; }
        public DefenseType Type { get; set; }
        public  ObscuredInt HP { get; set; }
        public  ObscuredInt Range { get; set; }
        public  ObscuredInt Range2 { get; set; }
        public  ObscuredInt FightingPower { get; set; }
    }

    public struct BuildingQuantity
    {
        public int Amount { get; set; }
        public int BuildingId { get; set; }
    }
    public class BuildingQuantityPrerequisite
    {
        public int quantityRequiringCondition;
        public BuildingQuantityAtLevel[] condition;
    }
    public struct GemProbability
    {
        public int Amount { get; set; }
        public float Probability { get; set; }
    }

    #endregion
    # endregion
}
