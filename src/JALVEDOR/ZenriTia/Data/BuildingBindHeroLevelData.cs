/*
 * Holds how a building behaves at one level when a hero is bound to it. Load reads the level and
 * two text ids, then ProcessAttributes builds fresh dictionaries keyed by IntAttribute and
 * FloatAttribute from the same element. GetIntAttribute and GetFloatAttribute only index those
 * dictionaries, so they throw NullReferenceException until Load has run.
 */
using System.Xml;
using System.Collections.Generic;
using System;

namespace JALVEDOR.ZenriTia.Data {
    /// <summary>
    /// BuildingBindHero leveldata
    /// Encapsulates how the building will behave when bound with a Hero
    /// </summary>


    public class BuildingBindHeroLevelData {
        public enum IntAttribute {
            PrioritizeHeroes,
            ExtraAttackRange,
            AOERange,
            ExtraTargets,
            DefenseAttackSpeed
        }

        public enum FloatAttribute {
            HpScale,
            DamageScale,
            HeroDamageScale,
            DoubleShotChance,
            ComaChance,
            ComaDuration
        }


        /// <summary>
        /// Compares keys by enum value and hashes each by its underlying integer.
        /// </summary>
        private class IntAttributeComparer : IEqualityComparer<IntAttribute> {
            public bool Equals(IntAttribute pX, IntAttribute pY) { return pX == pY; }
            public int GetHashCode(IntAttribute pObj) { return (int)pObj; }
        }
        private class FloatAttributeComparer : IEqualityComparer<FloatAttribute> {
            public bool Equals(FloatAttribute pX, FloatAttribute pY) { return pX == pY; }
            public int GetHashCode(FloatAttribute pObj) { return (int)pObj; }
        }

        private Dictionary<IntAttribute, int> intAttributeValues;
        private Dictionary<FloatAttribute, float> floatAttributeValues;

        // ---- Constructors -------------------------------------------
        public BuildingBindHeroLevelData() {}

        public int Level {
            get;
            protected set;
        }

        public int NameId {
            get;
            protected set;
        }

        public int NextNameId {
            get;
            protected set;
        }

        /// <summary>
        /// Indexes directly, so an IntAttribute cast from an integer outside the declared members
        /// throws KeyNotFoundException.
        /// </summary>
        public int GetIntAttribute(IntAttribute pAttr) {
            return intAttributeValues[pAttr];
        }

        public float GetFloatAttribute(FloatAttribute pAttr) {
            return floatAttributeValues[pAttr];
        }

        public virtual void Load(XmlElement pXmlElem) {
            Level = XmlHelper.ReadIntegerAttribute(pXmlElem, "Level");
            // Property names differ from the attributes: NameId comes from TextId and NextNameId
            // from NextTextId.
            NameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "TextId");
            NextNameId = XmlHelper.ReadIntegerAttribute(pXmlElem, "NextTextId");

            ProcessAttributes(pXmlElem);
        }

        private void ProcessAttributes(XmlElement pEle) {
            // Capacity is each enum's member count. Every call replaces both dictionaries, so
            // loading again discards earlier values rather than merging with them.
            intAttributeValues = new Dictionary<IntAttribute, int>(Enum.GetValues(typeof(IntAttribute)).Length, new IntAttributeComparer());
            floatAttributeValues = new Dictionary<FloatAttribute, float>(Enum.GetValues(typeof(FloatAttribute)).Length, new FloatAttributeComparer());

            // Every member of both enums is assigned below, five ints and six floats, so no lookup
            // throws KeyNotFoundException after Load. The scale reads pass 1 as the extra
            // argument, the chance, range, speed, target and priority reads pass 0, and
            // ComaDuration passes 2.
            intAttributeValues[IntAttribute.PrioritizeHeroes] = XmlHelper.ReadIntegerAttribute(pEle, "Prioritize_Heroes",0);
            intAttributeValues[IntAttribute.ExtraAttackRange] = XmlHelper.ReadIntegerAttribute(pEle, "Extra_Attack_Range", 0);
            floatAttributeValues[FloatAttribute.HpScale] = XmlHelper.ReadFloatAttribute(pEle, "Hp_Scale", 1);
            floatAttributeValues[FloatAttribute.HeroDamageScale] = XmlHelper.ReadFloatAttribute(pEle, "Hero_Dmg_Scale", 1);

            intAttributeValues[IntAttribute.AOERange]=XmlHelper.ReadIntegerAttribute(pEle, "AOE_Range", 0);
            floatAttributeValues[FloatAttribute.DamageScale] = XmlHelper.ReadFloatAttribute(pEle, "Damage_Scale", 1);
            floatAttributeValues[FloatAttribute.DoubleShotChance] = XmlHelper.ReadFloatAttribute(pEle, "Doubleshot_Chance", 0);

            intAttributeValues[IntAttribute.DefenseAttackSpeed] = XmlHelper.ReadIntegerAttribute(pEle, "Defense_Attack_Speed",0);

            floatAttributeValues[FloatAttribute.ComaChance] = XmlHelper.ReadFloatAttribute(pEle, "ComaChance", 0);
            floatAttributeValues[FloatAttribute.ComaDuration] = XmlHelper.ReadFloatAttribute(pEle, "ComaDuration", 2);
            intAttributeValues[IntAttribute.ExtraTargets] = XmlHelper.ReadIntegerAttribute(pEle, "Extra_Targets",0);
        }
    }
}
