/*
 * Validates mission layouts by replaying every mission's buildings onto an empty test grid and
 * writing a plain-text report to the desktop. CheckMissions walks groups, then missions, then
 * buildings. Each building's footprint is built from its base building data; if the grid accepts
 * it the building is placed, otherwise a line is added under a header written once per mission.
 * The single grid is shared state and is cleared before each mission, so a building is only
 * checked against earlier buildings of the same mission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Data;
using System.IO;


namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
    public class MissionEditorChecker
    {
        /// <summary>
        /// Combined with the desktop folder in WriteToReport; every check overwrites the previous
        /// report with this name.
        /// </summary>
        public static readonly string fileName = "MissionDataReport.txt";

        private Grid testGrid;

        public MissionEditorChecker()
        {
            // 84 by 84 tiles with a 0.5 cell size, the same dimensions as the ground grid built in
            // MissionEditorContext.InitializeManagers.
            testGrid = new Grid( new Point2D(84,84), new Vector2(0.5f,0.5f), Vector3.zero);
        }

        public void CheckMissions(DungenData pDungenData)
        {
            if (pDungenData != null)
            {
                var simpleReport = new StringBuilder();
                var countedMissionDatas = new List<MissionData>();

                var groupDatas = pDungenData.groupDatas;
                foreach (var groupData in groupDatas)
                {
                    var missionDatas = groupData.missionDatas;
                    foreach (var missionData in missionDatas)
                    {
                        // Without this, buildings from earlier missions would still occupy tiles
                        // and cause overlaps that do not exist in the current mission.
                        testGrid.Clear();
                        var buildings = missionData.buildingDatas;
                        foreach (var building in buildings)
                        {
                            var buildingData = GameData.Instance.BuildingData.GetBaseBuildingDataById(building.BuildingId);

                            // The footprint is a square made of Lattice1 plus a Lattice2 border on
                            // each side; for Lattice1 = 3 and Lattice2 = 1 the size is 5 by 5.
                            Point2D size = new Point2D((buildingData.Lattice2 * 2) + buildingData.Lattice1, (buildingData.Lattice2 * 2) + buildingData.Lattice1); ;

                            // PosX/PosY mark the inner area, so the top-left corner is shifted
                            // back by the border; with PosX = 10, PosY = 20 and Lattice2 = 1 the
                            // entity starts at (9, 19).
                            Point2D coords = new Point2D((int)(building.PosX) - buildingData.Lattice2, (int)(building.PosY) - buildingData.Lattice2);



                            // The offset is relative to the entity's top-left corner: in the
                            // example above the blocked area is 3 by 3 starting at (1, 1), which
                            // leaves the one-tile border walkable.
                            Rectangle nonWalkableArea = new Rectangle(
                                               new Point2D(buildingData.Lattice2, buildingData.Lattice2),
                                               new Point2D(buildingData.Lattice1, buildingData.Lattice1));

                            var gridEntity = new TestGridEntity(size, coords, nonWalkableArea, buildingData.Lattice3);

                            if (testGrid.CanPlaceGridEntity(gridEntity, 2))
                            {
                                // Only placed buildings are added, so a rejected building does not
                                // block the buildings checked after it.
                                testGrid.AddGridEntity(gridEntity, true);
                            }
                            else
                            {
                                // The header line is written only at a mission's first failure;
                                // later failures in the same mission append indented lines only.
                                if (!countedMissionDatas.Contains(missionData))
                                {
                                    simpleReport.AppendLine("Group ID " +groupData.KindID  + " Name " + groupData.Name + " Mission ID "  + missionData.ID + " Name " + missionData.Name);
                                    countedMissionDatas.Add(missionData);
                                }

                                // The building ID is cast to the BuildingType enum to get a
                                // readable name; an ID with no matching member prints as its
                                // number.
                                simpleReport.AppendLine("   Can't Place Building " + ((BuildingDataBag.BuildingType)(buildingData.ID)).ToString() + " at position " + coords);
                            }
                        }
                    }
                }

                // An empty report means every building of every mission was placed.
                if (simpleReport.Length > 0)
                {
                    WriteToReport(simpleReport.ToString());
                }
                else
                {
                    WriteToReport("Mission Data is Correct! Good Job!");
                }

            }
            else
            {
                // A null DungenData still produces a report file, containing only this message.
                WriteToReport("Mission Data is Invaild!");
            }
        }

        private void WriteToReport(string pContent)
        {
            var path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop), fileName);
            File.WriteAllText(path, pContent);
        }

        public class TestGridEntity : IGridEntity
        {
            public TestGridEntity(Point2D pSize, Point2D pBuildingPosition, Rectangle pNonWalkableArea, int pDefendRange )
            {
                this.Size = pSize;
                this.TopLeftCoords = pBuildingPosition;
                this.NonWalkableArea = pNonWalkableArea;
                this.DefendRange = pDefendRange;

            }

            public Point2D Size { get; set; }
            public Point2D TopLeftCoords { get; set; }
            public Rectangle NonWalkableArea { get; set; }
            public int DefendRange { get; set; }
        }




    }
}
