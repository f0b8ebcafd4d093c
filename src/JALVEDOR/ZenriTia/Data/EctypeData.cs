/*
 * Describes one dungeon read from an XML element. Load takes KindID, NameID, Name and Icon from
 * its attributes and parses each child element whose name starts with "List" into an
 * EctypeItemData battle, keyed by that battle's ID. The accessors expose the battle map, its
 * values, its keys, or one battle by ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;


namespace JALVEDOR.ZenriTia.Data
{
    public class EctypeData
    {
        public string Name { get; protected set; }

        public string Icon { get; protected set; }

        public int KindID { get; protected set; }

        public int NameID { get; protected set; }

        private Dictionary<int, EctypeItemData> ectypeItemsData;


        public EctypeData()
        {
            
        }
        
        public void Load(XmlElement pXmlElem)
        {
            KindID = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
            NameID = XmlHelper.ReadIntegerAttribute(pXmlElem, "NameID");
            Name = XmlHelper.ReadStringAttribute(pXmlElem, "Name", string.Empty);
            Icon = XmlHelper.ReadStringAttribute(pXmlElem, "Icon", string.Empty);

            // Rebuilt on each Load; a later child with an ID already in use replaces the earlier
            // battle.
            ectypeItemsData = new Dictionary<int, EctypeItemData>();
            
            XmlNodeList childlist = pXmlElem.ChildNodes;
            foreach (XmlNode child in childlist)
            {
                if (child is XmlElement)
                {
                    XmlElement childElm = child as XmlElement;
                    if (childElm.Name.StartsWith("List"))
                    {
                        EctypeItemData ectypeItem = new EctypeItemData();
                        ectypeItem.Load(childElm);

                        ectypeItemsData[ectypeItem.ID] = ectypeItem;
                    }
                }
            }
        }
        
        /// <summary>
        /// Hands out the internal dictionary itself, not a copy, so changes a caller makes alter
        /// this dungeon; DungenDataBag only reads it to merge battles.
        /// </summary>
        public Dictionary<int, EctypeItemData> GetData()
        {
            return ectypeItemsData;
        }

        public ICollection<EctypeItemData> GetDungeonBattles()
        {
            return ectypeItemsData.Values;
        }

        public EctypeItemData GetDungeonBattle(int pId)
        {
            if (ectypeItemsData.ContainsKey(pId))
            {
                return ectypeItemsData[pId];
            }

            return null;
        }

        public ICollection<int> GetDungeonBattleIds()
        {
            return ectypeItemsData.Keys;
        }
    }
}
