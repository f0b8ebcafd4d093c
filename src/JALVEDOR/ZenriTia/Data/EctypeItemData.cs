/*
 * Stores one dungeon battle as a map from EctypeItemAttribute to a boxed value. A single static
 * XmlAttributeProcessor is configured once in the static constructor with each attribute's XML
 * name, target type and default. When Load is called, it turns an element into that map. Readers
 * then query the map through HasAttribute, GetAttribute or ID.
 */
using UnityEngine;
using JALVEDOR.Util;
using System;
using System.Xml;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Data
{
    public class EctypeItemData
    {
        #region Attribute Management Variables
        public enum EctypeItemAttribute
        {
            ID,
            Name,
            Type,
            LimitID,
            LimitID1,
            Fighting_PowerNum,
            Honor,
            HeroChip,
            ProbabilityChip,
            Gold,
            Crystal
        }

        private static XmlAttributeProcessor<EctypeItemAttribute> attributeProcessor;        
        /// <summary>
        /// Null until Load runs, so every accessor expects Load to have been called first.
        /// </summary>
        private Dictionary<EctypeItemAttribute, object> attributesData;
        #endregion

        // Static Constructor
        static EctypeItemData()
        {
            attributeProcessor = new XmlAttributeProcessor<EctypeItemAttribute>();
            // Each row gives the enum key, XML attribute name, stored type and default. The stored
            // type decides which T GetAttribute accepts, so ProbabilityChip must be read as float
            // and LimitID as int[].
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.ID,                 "ID",                   typeof(int),                null);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Name,               "Name",                 typeof(string),             String.Empty);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Type,               "Type",                 typeof(int),                null);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.LimitID,            "LimitID",              typeof(int[]),              new int[0]);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.LimitID1,           "LimitID1",             typeof(int[]),              new int[0]);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Fighting_PowerNum,  "Fighting_PowerNum",    typeof(int),                0);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Honor,              "Honor",                typeof(int),                0);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.HeroChip,           "HeroChip",             typeof(int),                0);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.ProbabilityChip,    "ProbabilityChip",      typeof(float),              0f);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Gold,               "Gold",                 typeof(int),                0);
            attributeProcessor.AddAttributeInfo(EctypeItemAttribute.Crystal,            "Crystal",              typeof(int),                0);
        }

        /// <summary>
        /// Gets the identifier of this dungeon battle
        /// </summary>
        public int ID
        {
            get { return GetAttribute<int>(EctypeItemAttribute.ID); }
        }

        public void Load(XmlElement pXmlElem)
        {
            attributesData = attributeProcessor.ProcessXmlElement(pXmlElem);     
        }

        public bool HasAttribute(EctypeItemAttribute pAttrId)
        {
            return attributesData.ContainsKey(pAttrId);
        }

        public T GetAttribute<T>(EctypeItemAttribute pAttrId)
        {
            // A missing key throws KeyNotFoundException from the dictionary, and the cast unboxes
            // exactly, so T must match the registered type: an int value read as long or float
            // fails.
            return (T)attributesData[pAttrId];
        }

        public void DebugPrint()
        {
            string str = "{ ";
            // Walks the enum in declaration order and includes only attributes present in the map;
            // with ID 5 and Name "A" the result is "{ [ ID, 5 ], [ Name, A ], }".
            foreach (EctypeItemAttribute attr in (EctypeItemAttribute[]) System.Enum.GetValues(typeof(EctypeItemAttribute)))
            {
                if (HasAttribute(attr))
                {
                    str += "[ " + Enum.GetName(typeof(EctypeItemAttribute), attr) + ", " + attributesData[attr].ToString() + " ], ";
                }
            }
            str += "}";
        }
    }
}
