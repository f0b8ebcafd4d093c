/*
 * Loads the dungeon table from an XML document string and indexes it twice. Dungeons (EctypeData)
 * are keyed by KindID, and every battle (EctypeItemData) of every dungeon goes into one flat map
 * keyed by battle ID. The root element supplies Name, DungenNum, CD and Cash. Getters return null
 * for unknown IDs, and the ID collections are views over the maps built by the latest load.
 */
using System;
using System.Collections.Generic;
using System.Xml;


namespace JALVEDOR.ZenriTia.Data
{
    public class DungenDataBag
    {
        public string Name { get; protected set; }

        public int CD { get; protected set; }

        public int Cash { get; protected set; }

        public int DungenNum { get; protected set; }


        private Dictionary<int, EctypeData> ectypeDataMap;
        private Dictionary<int, EctypeItemData> ectypeItemDataMap;

        public DungenDataBag()
        {
            
        }

        /// <summary>
        /// Returns the dictionary's live Keys view; since LoadFromXML builds new maps, a view
        /// obtained earlier keeps showing the old map after a reload.
        /// </summary>
        public ICollection<int> GetDungeonIds()
        {
            return ectypeDataMap.Keys;
        }

        public ICollection<int> GetDungeonBattleIds()
        {
            return ectypeItemDataMap.Keys;
        }

        public EctypeData GetDungeon(int pId)
        {
            if (ectypeDataMap.ContainsKey(pId))
            {
                return ectypeDataMap[pId];
            }

            return null;
        }

        public EctypeItemData GetDungeonBattle(int pId)
        {
            if (ectypeItemDataMap.ContainsKey(pId))
            {
                return ectypeItemDataMap[pId];
            }

            return null;
        }
        
        public void LoadFromXML(string pXmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(pXmlString);
            XmlElement root = xmlDoc.DocumentElement;

            Name = XmlHelper.ReadStringAttribute(root, "Name", string.Empty);
            DungenNum = XmlHelper.ReadIntegerAttribute(root, "DungenNum", 0);
            CD = XmlHelper.ReadIntegerAttribute(root, "CD", 0);
            Cash = XmlHelper.ReadIntegerAttribute(root, "Cash", 0);

            // Fresh maps on each call, so a reload discards everything from the previous one.
            ectypeDataMap = new Dictionary<int, EctypeData>();
            ectypeItemDataMap = new Dictionary<int, EctypeItemData>();
            XmlNodeList childlist = root.ChildNodes;
            foreach (XmlNode child in childlist)
            {
                if (child is XmlElement)
                {
                    XmlElement childElm = child as XmlElement;
                    
                    if (childElm.Name.StartsWith ("Ectype")) {
                        
                        EctypeData data = new EctypeData ();
                        data.Load (childElm);

                        // Dungeons with the same KindID overwrite each other. Battles are merged
                        // into the flat map by the same rule, so a battle ID shared by two
                        // dungeons keeps the later one.
                        ectypeDataMap[data.KindID] = data;
                        
                        foreach (KeyValuePair<int, EctypeItemData> pair in data.GetData())
                        {
                            ectypeItemDataMap[pair.Key] = pair.Value;
                        }
                    }
                }
            }
        }
    }
}
