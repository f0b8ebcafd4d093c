/*
 * Converts a dungeon XML document to DungenData and back. Reading goes down four levels: a root
 * whose name starts with "Dungen", group children starting with "Ectype", mission children
 * starting with "List", and building children that also start with "List". A child with any other
 * name yields null and is skipped. Saving rebuilds the same tree from the data and writes it under
 * the project's Resources/GameData folder. missionCount is shared across the save methods:
 * SaveDungenData resets it and each SaveMissionData call advances it, so mission element names are
 * numbered across all groups.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
    public class MissionEditorDataParser
    {
        /// <summary>
        /// Copied from the TextAsset in the constructor, so ParseDungenData can be called
        /// repeatedly on the same text.
        /// </summary>
        private string xmlText;

        public MissionEditorDataParser(TextAsset xmlFile)
        {
            xmlText = xmlFile.text;
        }
        private int missionCount;
        public DungenData ParseDungenData()
        {
            XmlTextReader textReader = new XmlTextReader(new StringReader(xmlText));
            // With no resolver, the reader does not fetch external DTDs or entities that the
            // document refers to.
            textReader.XmlResolver = null;

            var xmlDoc = new XmlDocument();
            textReader.Read();
            xmlDoc.Load(textReader);

            DungenData dungenData = null;
          
            // Any other root element makes the method return null instead of a partial DungenData.
            if (xmlDoc.DocumentElement.Name.StartsWith("Dungen"))
            {
                dungenData = new DungenData();
                // These root attributes are required: if one is missing, the indexer returns null
                // and the Value access throws.
                dungenData.DungenNum =  Convert.ToInt32(xmlDoc.DocumentElement.Attributes["DungenNum"].Value);
                dungenData.Name = xmlDoc.DocumentElement.Attributes["Name"].Value;
                dungenData.CD = Convert.ToInt32(xmlDoc.DocumentElement.Attributes["CD"].Value);
                dungenData.Cash = Convert.ToInt32(xmlDoc.DocumentElement.Attributes["Cash"].Value);

                dungenData.groupDatas = new List<MissionGroupData>();

                foreach (var groups in xmlDoc.DocumentElement.ChildNodes)
                {
                    var groupMission = ParseMissionGroupData(groups as XmlNode);
                    if (groupMission != null)
                    {
                        dungenData.groupDatas.Add(groupMission);
                    }
                }
            }

            return dungenData;            
        }

        public MissionGroupData ParseMissionGroupData(XmlNode pGroup)
        {
            MissionGroupData missionData = null;
            if (pGroup.Name.StartsWith("Ectype"))
            {
                missionData = new MissionGroupData();
                missionData.KindID = Convert.ToInt32(pGroup.Attributes["KindID"].Value);
                missionData.Name = pGroup.Attributes["Name"].Value;
                missionData.NameID = Convert.ToInt32(pGroup.Attributes["NameID"].Value);
                missionData.Icon = pGroup.Attributes["Icon"].Value;

                missionData.missionDatas = new List<MissionData>();

                foreach (var groups in pGroup.ChildNodes)
                {
                    var mission = ParseMissionData(groups as XmlNode);
                    if (mission != null)
                    {
                        missionData.missionDatas.Add(mission);
                    }
                }
            }

            return missionData;
        }

        public MissionData ParseMissionData(XmlNode pMission)
        {
            MissionData missionData = null;
            if (pMission.Name.StartsWith("List"))
            {
                missionData = new MissionData();
                missionData.ID = Convert.ToInt32(pMission.Attributes["ID"].Value);
                missionData.Name = pMission.Attributes["Name"].Value;
                missionData.Type = Convert.ToInt32(pMission.Attributes["Type"].Value);
                missionData.LimitID = pMission.Attributes["LimitID"].Value;
                missionData.LimitID1 = pMission.Attributes["LimitID1"].Value;
                // Optional numeric fields start at 0. TryParse also leaves 0 when the text is
                // empty or not a number, which matches the empty strings SaveMissionData writes
                // for non-positive values.
                missionData.Fighting_PowerNum = 0;
                int.TryParse(pMission.Attributes["Fighting_PowerNum"].Value, out missionData.Fighting_PowerNum);
                missionData.Honor = 0;
                int.TryParse(pMission.Attributes["Honor"].Value, out missionData.Honor);
                missionData.HeroChip = 0;
                int.TryParse(pMission.Attributes["HeroChip"].Value, out missionData.HeroChip);
                missionData.ProbabilityChip = 0;
                float.TryParse(pMission.Attributes["ProbabilityChip"].Value, out missionData.ProbabilityChip);
                missionData.Gold = 0;
                int.TryParse(pMission.Attributes["Gold"].Value, out missionData.Gold);
                missionData.Crystal = 0;
                int.TryParse(pMission.Attributes["Crystal"].Value, out missionData.Crystal);


                missionData.buildingDatas = new List<BuildingData>();

                // i counts every child node, so a skipped node whose name does not start with
                // "List" still advances the IndexId given to the next building.
                for (int i = 0; i < pMission.ChildNodes.Count; i++)
                {
                    var building = ParseBuildingData(pMission.ChildNodes[i] as XmlNode,i);    
                    if(building != null) {
                        missionData.buildingDatas.Add(building);
                    }
                }

            }

            return missionData;
        }

        public BuildingData ParseBuildingData(XmlNode pBuilding, int buildingIndex)
        {
            BuildingData building = null;
            // Building nodes share the "List" prefix with mission nodes; only the nesting level
            // tells them apart.
            if (pBuilding.Name.StartsWith("List"))
            {
                building = new BuildingData();
                building.IndexId = buildingIndex;
                building.BuildingId = Convert.ToInt32(pBuilding.Attributes["BuildingID"].Value);
                building.Level = Convert.ToInt32(pBuilding.Attributes["Level"].Value);
                // Positions are parsed as unsigned 16-bit values, so a negative number or a value
                // above 65535 throws an OverflowException.
                building.PosX = Convert.ToUInt16(pBuilding.Attributes["PosX"].Value);
                building.PosY = Convert.ToUInt16(pBuilding.Attributes["PosY"].Value);
                building.Storage = 0;
                // Storage, Soldier and Hero are optional and are checked for null first, unlike
                // the required attributes above.
                if(pBuilding.Attributes["Storage"] != null)
                {
                    int.TryParse(pBuilding.Attributes["Storage"].Value, out building.Storage);
                }

                if (pBuilding.Attributes["Soldier"] != null)
                {
                    building.SoldierDatas = new List<SoldierData>();
                    var soldierString = pBuilding.Attributes["Soldier"].Value;
                    // Each ';'-separated piece becomes one SoldierData; a value with no ';' gives
                    // a single soldier.
                    string[] soldierDatas = soldierString.Split(new char[] { ';' });
                    foreach (string soldier in soldierDatas)
                    {
                        var s = new SoldierData(soldier);
                        building.SoldierDatas.Add(s);
                    }
                }
                if (pBuilding.Attributes["Hero"] != null)
                {
                    building.HeroData = new HeroData(pBuilding.Attributes["Hero"].Value);
                }
            }

            return building;
        }


        /// <summary>
        /// pDungenXml supplies only the file name. The content comes entirely from pDungenData, and
        /// any existing file at that path is overwritten.
        /// </summary>
        public void SaveDungenData(DungenData pDungenData,TextAsset pDungenXml)
        {
            missionCount = 0;
            var xmlDoc = new XmlDocument();


            XmlElement dungenParent = xmlDoc.CreateElement("Dungen");
            dungenParent.SetAttribute("Name", pDungenData.Name);
            dungenParent.SetAttribute("DungenNum", pDungenData.DungenNum.ToString());
            dungenParent.SetAttribute("CD", pDungenData.CD.ToString());
            dungenParent.SetAttribute("Cash", pDungenData.Cash.ToString());

            for (int i = 0; i < pDungenData.groupDatas.Count; i++)
            {
                SaveMissionGroupData(pDungenData.groupDatas[i], i, dungenParent, xmlDoc);
            }
            xmlDoc.AppendChild(dungenParent);
            // In the editor, Application.dataPath is the project's Assets folder, so the file
            // lands at Assets/Resources/GameData/<name>.xml.
            xmlDoc.Save(Path.Combine(Application.dataPath, "Resources/GameData", pDungenXml.name + ".xml"));

            
        }

        public void SaveMissionGroupData(MissionGroupData pGroupData,int pIndex, XmlElement pDungenParent,XmlDocument pXmlDoc)
        {
            // Groups are named by their index, such as Ectype0 and Ectype1; ParseMissionGroupData
            // checks only the "Ectype" prefix, so the suffix is ignored on read.
            XmlElement group = pXmlDoc.CreateElement("Ectype" + pIndex);
            group.SetAttribute("KindID", pGroupData.KindID.ToString());
            group.SetAttribute("Name", pGroupData.Name);
            group.SetAttribute("NameID", pGroupData.NameID.ToString());
            group.SetAttribute("Icon", pGroupData.Icon.ToString());
            for (int i = 0; i < pGroupData.missionDatas.Count; i++)
            {
                SaveMissionData(pGroupData.missionDatas[i], i, group, pXmlDoc);
            }
            pDungenParent.AppendChild(group);
        }

        public void SaveMissionData(MissionData pMissionData,int pIndex, XmlElement pGroupParent, XmlDocument pXmlDoc)
        {
            // Names come from the running count across all groups, not from pIndex. The first
            // mission saved is "List", the second "List0", the third "List1", and so on, and each
            // of these passes the "List" prefix check when parsed.
            XmlElement mission = pXmlDoc.CreateElement("List" + (missionCount > 0 ? (missionCount-1).ToString() :string.Empty)) ;
            mission.SetAttribute("ID", pMissionData.ID.ToString());
            mission.SetAttribute("Name", pMissionData.Name);
            mission.SetAttribute("Type", pMissionData.Type.ToString());
            mission.SetAttribute("LimitID", pMissionData.LimitID);
            mission.SetAttribute("LimitID1", pMissionData.LimitID1);
            // A value of 0 or less is written as an empty string and read back as 0 by the
            // TryParse calls in ParseMissionData.
            mission.SetAttribute("Fighting_PowerNum", pMissionData.Fighting_PowerNum > 0 ? pMissionData.Fighting_PowerNum.ToString() : string.Empty);
            mission.SetAttribute("Honor", pMissionData.Honor > 0 ? pMissionData.Honor.ToString() : string.Empty);
            mission.SetAttribute("HeroChip", pMissionData.HeroChip > 0 ? pMissionData.HeroChip.ToString() : string.Empty);
            mission.SetAttribute("ProbabilityChip", pMissionData.ProbabilityChip > 0 ? pMissionData.ProbabilityChip.ToString() : string.Empty);
            mission.SetAttribute("Gold", pMissionData.Gold >0 ? pMissionData.Gold.ToString() : string.Empty);
            mission.SetAttribute("Crystal", pMissionData.Crystal >0 ? pMissionData.Crystal.ToString() : string.Empty);

            for (int i = 0; i < pMissionData.buildingDatas.Count; i++)
            {
                SaveBuildingData(pMissionData.buildingDatas[i],i, mission, pXmlDoc);
            }

            pGroupParent.AppendChild(mission);
            missionCount++;
        }

        public void SaveBuildingData(BuildingData pBuildingData, int pIndex, XmlElement pMissionParent, XmlDocument pXmlDoc)
        {
            // IndexId is not written; on load it is recomputed from the building's position among
            // its mission's child nodes.
            XmlElement building = pXmlDoc.CreateElement("List");
            building.SetAttribute("BuildingID", pBuildingData.BuildingId.ToString());
            building.SetAttribute("PosX", pBuildingData.PosX.ToString());
            building.SetAttribute("PosY", pBuildingData.PosY.ToString());
            building.SetAttribute("Level", pBuildingData.Level.ToString());

            if (pBuildingData.SoldierDatas != null)
            {
                building.SetAttribute("Soldier", pBuildingData.GetSoldierDataString());
            }
            if(pBuildingData.HeroData != null)
            {
                building.SetAttribute("Hero", pBuildingData.GetHeroDataString());
            }
            // Storage is omitted when it is 0 or less, and ParseBuildingData then leaves it at 0.
            if(pBuildingData.Storage > 0)
            {
                building.SetAttribute("Storage", pBuildingData.Storage.ToString());
            }

            pMissionParent.AppendChild(building);
        }


    }

}
