/*
 * Loads exchange entries from an XML document string, grouped by kind. Root children named exactly
 * "List" are kind groups carrying a KindID, and inside each group, children whose name starts with
 * "List" become ExchangeChipData entries. Each entry is stored twice: appended to its kind's list
 * in document order, and indexed by its own ID. ExchangeType names some kind IDs, and the getters
 * return null for kinds or IDs that were never loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


namespace JALVEDOR.ZenriTia.Data
{
    public class ExchangeChipDataBag
    {

        /// <summary>
        /// Values are the KindID numbers used in the XML, so GetExchangeChipDataByType(Boost) looks
        /// up KindID 10; kinds without a name here are reachable through GetExchangeChipDataByKind.
        /// </summary>
        public enum ExchangeType {
            Common = 0,
            Elite = 1,
            Legend = 2,
            Boost = 10
        };
        
        private Dictionary<int, List<ExchangeChipData>> exchangeChipDataKindIDMap;
        private Dictionary<int, ExchangeChipData> exchangeChipDataIDMap;

        public ExchangeChipDataBag() {
            
        }
        
        public void LoadFromXML(string pXmlString) {
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(pXmlString);
            XmlElement root = xmlDoc.DocumentElement;

            exchangeChipDataIDMap = new Dictionary<int, ExchangeChipData>();
            exchangeChipDataKindIDMap = new Dictionary<int, List<ExchangeChipData>>();

            XmlNodeList childlist = root.ChildNodes;
            foreach (XmlNode child in childlist)
            {
                if (child is XmlElement)
                {
                    XmlElement childElm = child as XmlElement;
                    
                    // Equals here but StartsWith one level down, so a root child named "ListA" is
                    // ignored while a nested "ListA" is an entry.
                    if (childElm.Name.Equals ("List")) {
                        ProcessExchangeChipKind(childElm);
                    }
                }
            }
        }
        
        private void ProcessExchangeChipKind(XmlElement pXmlElem) {
                       
            int kindId = XmlHelper.ReadIntegerAttribute(pXmlElem, "KindID");
            XmlNodeList childlist = pXmlElem.ChildNodes;
            foreach (XmlNode child in childlist)
            {
                if (child is XmlElement)
                {
                    XmlElement childElm = child as XmlElement;
                    if (childElm.Name.StartsWith("List"))
                    {
                        ExchangeChipData exchangeChipData = new ExchangeChipData();
                        exchangeChipData.Load(childElm);

                        AddExchangeChipDataByKindID(kindId, exchangeChipData);
                        // Indexer assignment: an ID repeated in any group replaces the earlier
                        // entry in this map, though both stay in their kind lists.
                        exchangeChipDataIDMap[exchangeChipData.ID] = exchangeChipData;
                    }
                }
            }
        }

        private void AddExchangeChipDataByKindID(int pKindID, ExchangeChipData pData) {
            if (!exchangeChipDataKindIDMap.ContainsKey (pKindID)) {
                exchangeChipDataKindIDMap[pKindID] = new List<ExchangeChipData>();
            }
            exchangeChipDataKindIDMap[pKindID].Add(pData);
        }

        public List<ExchangeChipData> GetExchangeChipDataByType(ExchangeChipDataBag.ExchangeType pType) {
            return GetExchangeChipDataByKind((int)pType);
        }
        
        /// <summary>
        /// Returns the stored list itself, so callers that change it change the bag's data.
        /// </summary>
        public List<ExchangeChipData> GetExchangeChipDataByKind(int pKindId) {
            if (exchangeChipDataKindIDMap.ContainsKey(pKindId))
            {
                return exchangeChipDataKindIDMap[pKindId];
            }
            return null;
        }

        public ExchangeChipData GetExchangeChipDataByID(int pId) {
            if (exchangeChipDataIDMap.ContainsKey(pId))
            {
                return exchangeChipDataIDMap[pId];
            }
            return null;
        }
    }
}
