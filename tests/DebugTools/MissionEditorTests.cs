/*
 * Exercises the mission editor in three ways. The first test parses the shipped dungeon file, adds
 * a building and saves to a temporary folder, then compares the reread file field by field. The
 * second runs the checker, which writes its report to a file read back through ReportPath, with
 * clean data, with an added overlapping building and with null. The third boots the editor scene,
 * then drives its menu to load mission 1, create a level 2 archer tower and save to a temporary
 * folder. It also collects any logged errors and pops the editor's context afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Tools;
using JALVEDOR.ZenriTia.Tools.MissionEditor;
using UnityEngine;
using Xunit;

namespace Tests.DebugTools
{
    /// <summary>
    /// The mission editor reads the dungeon file, checks each mission's layout on a scratch grid and writes the file back;
    /// from its scene, its menu loads a mission, creates a building and saves.
    /// </summary>
    [Collection("Engine")]
    public class MissionEditorTests
    {
        /// <summary>
        /// The checker writes its report to this desktop file on each CheckMissions call; the tests
        /// read it back from there.
        /// </summary>
        private static string ReportPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), MissionEditorChecker.fileName);
        }

        /// <summary>
        /// Game data is loaded first. Each call then parses the shipped Dungeons asset again with a
        /// new parser.
        /// </summary>
        private static DungenData ShippedDungeons()
        {
            GameData.Instance.LoadAsynchronous();
            TextAsset xml = Resources.Load("GameData/Dungeons", typeof(TextAsset)) as TextAsset;
            return new MissionEditorDataParser(xml).ParseDungenData();
        }

        [Fact]
        public void TheDungeonFileParsesAndSavesBackUnchanged()
        {
            DungenData data = ShippedDungeons();
            Assert.Equal("Missions", data.Name);
            MissionData third = data.GetMissionGroupDataById(0).missionDatas.Single(m => m.ID == 3);
            Assert.Equal(0.5f, third.ProbabilityChip);
            Assert.Equal("1,1,5;2,1,3", third.buildingDatas.Single(b => b.BuildingId == 3).GetSoldierDataString());
            Assert.Equal(101, third.buildingDatas.Single(b => b.BuildingId == 15).HeroData.Id);

            // A building added by the editor goes out with the rest.
            BuildingData added = third.CreateBuildingData(8, 2);
            added.PosX = 20;
            added.PosY = 22;

            string dir = Path.Combine(Path.GetTempPath(), "mission-editor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The save writes to the target asset's name plus ".xml", so naming the target
                // inside the temporary folder keeps the shipped file untouched. The parser's own
                // asset is empty because it only saves here.
                TextAsset target = new TextAsset(string.Empty);
                target.name = Path.Combine(dir, "Dungeons");
                new MissionEditorDataParser(new TextAsset(string.Empty)).SaveDungenData(data, target);

                DungenData reread = new MissionEditorDataParser(new TextAsset(File.ReadAllText(Path.Combine(dir, "Dungeons.xml")))).ParseDungenData();
                Assert.Equal(data.groupDatas.Select(g => g.KindID + g.Name + g.Icon), reread.groupDatas.Select(g => g.KindID + g.Name + g.Icon));
                // A per-mission string of ids, rewards and each building's id, position, level,
                // soldiers and hero. The last two are left empty when null, so any field the round
                // trip loses or alters changes the compared arrays.
                Func<DungenData, string[]> missions = d => d.groupDatas.SelectMany(g => g.missionDatas).Select(m =>
                    m.ID + m.Name + m.LimitID + "|" + m.Honor + "|" + m.ProbabilityChip + "|" + m.Gold + "|" +
                    string.Join(" ", m.buildingDatas.Select(b => b.BuildingId + "@" + b.PosX + "," + b.PosY + "L" + b.Level + "S" + (b.SoldierDatas == null ? "" : b.GetSoldierDataString()) + "H" + (b.HeroData == null ? "" : b.GetHeroDataString())))).ToArray();
                Assert.Equal(missions(data), missions(reread));
                Assert.Contains("8@20,22L2", missions(reread)[2]);
            }
            finally
            {
                // Runs even if an assert fails, so no temporary folder is left behind.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TheCheckerReportsBuildingsThatOverlap()
        {
            DungenData data = ShippedDungeons();
            var checker = new MissionEditorChecker();
            checker.CheckMissions(data);
            // The unchanged shipped missions produce the success message.
            Assert.Equal("Mission Data is Correct! Good Job!", File.ReadAllText(ReportPath()));

            MissionData first = data.groupDatas[0].missionDatas[0];
            // An archer tower placed on the first building's position in mission 1 forces an
            // overlap.
            BuildingData clash = first.CreateBuildingData(9, 1);
            clash.PosX = first.buildingDatas[0].PosX;
            clash.PosY = first.buildingDatas[0].PosY;
            checker.CheckMissions(data);
            string[] report = File.ReadAllLines(ReportPath());
            Assert.Equal("Group ID 0 Name Chapter 1 Mission ID 1 Name Mission 1", report[0]);
            Assert.StartsWith("   Can't Place Building ArcherTower at position", report[1]);
            // One header line for mission 1 plus one indented line for the tower it can't place;
            // no other mission is reported.
            Assert.Equal(2, report.Length);

            // Null data replaces the report with the invalid-data message.
            checker.CheckMissions(null);
            Assert.Equal("Mission Data is Invaild!", File.ReadAllText(ReportPath()));
        }

        [Fact]
        public void TheEditorsMenuLoadsAMissionCreatesABuildingAndSavesIt()
        {
            EngineLoop.Reset();
            List<string> errors = new List<string>();
            // Errors and exceptions logged during the whole run are collected; the test requires
            // none.
            Application.LogCallback log = (pText, pTrace, pType) => { if (pType == LogType.Exception || pType == LogType.Error) errors.Add(pText); };
            Application.logMessageReceived += log;
            string dir = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // Boots straight into the mission editor scene. RunUntil then waits until the
                // editor, its context and the context's building manager all exist.
                Boot.Start(null, DebugScenes.MISSION_EDITOR);
                Assert.True(EngineLoop.RunUntil(() => MissionEditor.Instance != null && MissionEditor.Instance.Context != null && MissionEditor.Instance.Context.BuildingManager != null, 30, Program.FRAME_SECONDS));
                MissionEditorMenu menu = MissionEditor.Instance.menu;
                menu.OnLoadMission();
                Assert.StartsWith("Group 0 Mission 1 Mission 1", menu.infoLabel.text);
                Assert.True(menu.createBuildingButton.gameObject.activeSelf);

                // A level 2 archer tower is created and, once its model has loaded, selected: the label shows it.
                menu.buildingPopup.value = "ArcherTower";
                menu.levelInput.value = "2";
                menu.OnCreateBuilding();
                Assert.True(Program.Run(10, () => menu.infoLabel.text.StartsWith("Building Index")));
                Assert.Contains("Building Name ArcherTower\nBuilding Level 2", menu.infoLabel.text);

                // Saved (to a scratch copy, not the shipped file) and checked again.
                TextAsset file = MissionEditor.Instance.dungenXml;
                string name = file.name;
                // Pointing the shared asset's name at the temporary folder makes the save write
                // there. The inner finally restores the name even if saving throws.
                file.name = Path.Combine(dir, "Dungeons");
                try
                {
                    menu.OnSaveMission();
                }
                finally
                {
                    file.name = name;
                }
                DungenData saved = new MissionEditorDataParser(new TextAsset(File.ReadAllText(Path.Combine(dir, "Dungeons.xml")))).ParseDungenData();
                Assert.Contains(saved.GetMissionGroupDataById(0).missionDatas.Single(m => m.ID == 1).buildingDatas, b => b.BuildingId == 9 && b.Level == 2);
                // Saving also ran the checker. The report now starts with mission 1's header, the
                // form used for a mission with a placement problem, not the success message.
                Assert.StartsWith("Group ID 0 Name Chapter 1 Mission ID 1", File.ReadAllText(ReportPath()));
                Assert.Empty(errors);
            }
            finally
            {
                Application.logMessageReceived -= log;
                // The editor's context is popped and three frames run so the scene winds down
                // before the next test in the collection.
                GameContextManager.Instance.PopContext();
                EngineLoop.RunFrames(3, Program.FRAME_SECONDS);
                Directory.Delete(dir, true);
            }
        }
    }
}
