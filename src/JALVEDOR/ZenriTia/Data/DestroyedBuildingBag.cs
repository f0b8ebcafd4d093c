/*
 * Maps intact building asset names to a debris asset, with one optional fallback entry.
 * LoadFromXML parses a whole XML document string, takes the table name from the root, and turns
 * each child element into a DestroyedBuilding. An element named "Default" becomes the fallback,
 * and any other is keyed by its lower-cased IntactAssetName. Lookups go through that map and fall
 * back to the default, and GetDestroyedBuildingAssetList gathers the distinct debris asset names.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;



namespace JALVEDOR.ZenriTia.Data
{
    public class DestroyedBuildingBag
    {
        public string Name { get; protected set; }

        private Dictionary<string, DestroyedBuilding> destroyedBuildingDataMap;
        private DestroyedBuilding defaultDestroyedBuilding;

        public DestroyedBuildingBag()
        {
            
        }
        
        public void LoadFromXML(string pXmlString)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(pXmlString);
            XmlElement root = xmlDoc.DocumentElement;
            
            Name = XmlHelper.ReadStringAttribute(root, "TableName");
            XmlNodeList childlist = root.ChildNodes;
            // A reload clears the existing map and default instead of creating a new map, so
            // entries from an earlier call never survive.
            if (null != destroyedBuildingDataMap)
            {
                destroyedBuildingDataMap.Clear();
                defaultDestroyedBuilding = null;
            }
            else
            {
                destroyedBuildingDataMap = new Dictionary<string, DestroyedBuilding>();
            }
            foreach (XmlNode child in childlist)
            {
                if (child is XmlElement)
                {
                    XmlElement childElm = child as XmlElement;
                    
                    DestroyedBuilding entry = new DestroyedBuilding();
                    
                    // Exact, case-sensitive name test; the default entry reads only
                    // DebrisAssetName, so its IntactBuildingPrefabName stays null.
                    bool isDefault = childElm.Name == "Default";
                    entry.BuildingDebrisPrefabName = XmlHelper.ReadStringAttribute(childElm, "DebrisAssetName");
                    
                    if (isDefault)
                    {
                        defaultDestroyedBuilding = entry;
                    }
                    else
                    {
                        string intactBuildingPrefabName = XmlHelper.ReadStringAttribute(childElm, "IntactAssetName").ToLowerInvariant();
                        entry.IntactBuildingPrefabName = intactBuildingPrefabName;
                        // Indexer assignment, so a later child with the same lower-cased name
                        // replaces the earlier one instead of throwing.
                        destroyedBuildingDataMap[intactBuildingPrefabName] = entry;
                    }
                }
            }
        }

        /// <summary>
        /// The key is used as given while stored keys are lower-cased. Looking up "Tower_A" misses
        /// an entry stored as "tower_a" and returns the default, which is null if no Default
        /// element was loaded.
        /// </summary>
        public DestroyedBuilding GetDestroyedBuildingByIntactAsset(string pIntactBuildingPrefab)
        {
            DestroyedBuilding data;
            destroyedBuildingDataMap.TryGetValue(pIntactBuildingPrefab, out data);
            return data ?? defaultDestroyedBuilding;
        }

        public ICollection<string> GetDestroyedBuildingAssetList()
        {
            HashSet<string> destroyedBuildingSet = new HashSet<string>();
            
            foreach (KeyValuePair<string, DestroyedBuilding> kvp in destroyedBuildingDataMap)
            {
                if (!string.IsNullOrEmpty(kvp.Value.BuildingDebrisPrefabName))
                {
                    destroyedBuildingSet.Add(kvp.Value.BuildingDebrisPrefabName);
                }
            }
            if (null != defaultDestroyedBuilding && !string.IsNullOrEmpty(defaultDestroyedBuilding.BuildingDebrisPrefabName))
            {
                destroyedBuildingSet.Add(defaultDestroyedBuilding.BuildingDebrisPrefabName);
            }
            return destroyedBuildingSet;
        }
    }

    public class DestroyedBuilding
    {
        public string IntactBuildingPrefabName;
        public string BuildingDebrisPrefabName;
    }
}
