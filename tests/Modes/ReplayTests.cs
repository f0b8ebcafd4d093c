/*
 * Checks that replays recorded by BattleRecorder survive Serialize and Deserialize, and that
 * read-back data drives playback frame by frame. A Clock with a fixed 1/30 s step supplies ITime.
 * RecordPvpBattle builds one player-base battle with base, defenders, preloaded and deployed
 * attackers, input, a synchronization check, results and user ids; the tests round-trip it through
 * memory streams and compare each value with what was recorded. A fight-club recording is
 * round-tripped the same way, and streams with a changed version byte or cut short must be
 * refused.
 */
using System.IO;
using JALVEDOR;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Replay;
using UnityEngine;
using Xunit;

namespace Tests.Modes
{
    /// <summary>A battle recorded by BattleRecorder, written, read back and played through ReplayTime/ReplayInput.</summary>
    public class ReplayTests
    {
        private sealed class Clock : ITime
        {
            public int CurrentFrame { get; set; }
            public float DeltaTime { get; set; }
            public float Time { get; set; }
            /// <summary>
            /// Each tick advances one frame and adds 1/30 s, so three ticks from 5 s reach 5.1 s.
            /// </summary>
            public void Tick() { CurrentFrame++; DeltaTime = 1f / 30f; Time += DeltaTime; }
        }

        private static T RoundTrip<T>(ReplayData pData) where T : ReplayData
        {
            MemoryStream stream = new MemoryStream();
            pData.Serialize(stream);
            ReplayData read;
            // Reads from a new stream over the written bytes, since the writing stream's position
            // is at its end.
            Assert.Equal(ReplayData.SerializationResult.Success, ReplayData.Deserialize(new MemoryStream(stream.ToArray()), out read));
            // IsType fails unless Deserialize produced exactly the concrete replay type that was
            // written.
            return Assert.IsType<T>(read);
        }

        /// <summary>Records a short PvP battle; each deployment carries the number of frames recorded before it.</summary>
        private static PlayerBaseReplayData RecordPvpBattle()
        {
            BattleRecorder recorder = new BattleRecorder();
            // Time starts at 5 s; the read-back StartTime and ReplayTime's first Time both expect
            // 5.
            Clock clock = new Clock { Time = 5f };
            // Recorded as BuildingId 1000, Level 3, IndexId 7, Storage 250, PosX 12, PosY 40, as
            // the read-back tuple checks.
            recorder.RecordBuilding(1000, 3, 7, 250, 12, 40);
            recorder.RecordGarrisonData(7, 1, 2, 3);
            recorder.RecordDefendingSoldier(4, 9, 2);
            recorder.RecordDefendingHero(9, 205, 77, 10, 2, 5);
            recorder.RecordPreloadedAttackingSoldier(3, 1, 20);
            recorder.RecordPreloadedAttackingHero(210, 4, 1);
            recorder.RecordPreloadedBackup(6, 2);
            // Recorded before any tick, so the start time keeps the clock at 5 s.
            recorder.RecordStartTime(clock);
            for (int frame = 0; frame < 3; frame++)
            {
                clock.Tick();
                recorder.RecordTime(clock);
                // Frame index 0, 1, 2 goes into X, so the third recorded acceleration is (2,0,1).
                recorder.RecordAcceleration(new Vector3(frame, 0f, 1f));
            }
            // Three RecordTime calls precede this, so the press and the four deployments below
            // carry frame 3.
            recorder.RecordGroundPressed(true, new Vector3(1.5f, 0f, 2.5f));
            recorder.RecordDeployedAttackingSoldier(new Point2D(20, 21), 3, 1);
            recorder.RecordDeployedAttackingHero(new Point2D(22, 23), 210, 55, 4, 1, 8);
            recorder.RecordDeployedAttackingBackupTargetingGround(6, 2, new Point2D(30, 31));
            recorder.RecordDeployedAttackingBackupTargetingHero(6, 2, 205, false);
            // RecordSynchronizationCheck calls compile away without REPLAY_RECORD_SYNC_DATA; the data is filled directly.
            recorder.ReplayData.SynchronizationData.AddCheck(ReplayConstants.SYNCH_BUILDING_HEALTH, new object[] { 7, 1250.5f, "x", new Vector3(1f, 2f, 3f) });
            clock.Tick();
            // The fourth tick makes the recorded frame count 4.
            recorder.RecordTime(clock);

            BattleResultData results = new BattleResultData();
            // Defender soldier 5 lost 3, ended by a zero terminator.
            results.ParseContents(new sbyte[] { (sbyte)'5', (sbyte)',', (sbyte)'3', 0 });
            results.StarsEarned = 2;
            recorder.ReplayData.SetBattleResults(results);
            // Attacker id 11, defender id 22.
            recorder.ReplayData.UserData.SetData(11L, 22L);
            return recorder.ReplayData;
        }

        [Fact]
        public void PvpReplay_WrittenAndReadBack_KeepsBaseArmyInputClockAndResults()
        {
            PlayerBaseReplayData read = RoundTrip<PlayerBaseReplayData>(RecordPvpBattle());

            ReplayBuildingData building = Assert.Single(read.WorldData.BuildingData);
            // The ushort casts make the expected tuple's types match PosX and PosY so Equal
            // compares like tuples.
            Assert.Equal((1000, 3, 7, 250, (ushort)12, (ushort)40), (building.BuildingId, building.Level, building.IndexId, building.Storage, building.PosX, building.PosY));
            Assert.Equal(3, Assert.Single(read.WorldData.GarrisonData).PurpleModifier);
            Assert.Equal(9, Assert.Single(read.WorldData.SoldierData).ArmyCampId);
            Assert.Equal(77, Assert.Single(read.WorldData.HeroData).ServerIndexId);
            Assert.Equal(20, Assert.Single(read.AttackingArmyData.PreloadedSoldiers).Count);
            Assert.Equal(210, Assert.Single(read.AttackingArmyData.PreloadedHeros).HeroId);
            Assert.Equal(2, Assert.Single(read.AttackingArmyData.PreloadedBackups).Level);

            // Three frames were recorded before the deployments, so playback applies them before frame 3.
            ReplayDeployedAttackingSoldierData soldier = Assert.Single(read.AttackingArmyData.DeployedSoldiers);
            Assert.Equal((3, new Point2D(20, 21)), (soldier.Frame, soldier.Position));
            ReplayDeployedAttackingHeroData hero = Assert.Single(read.AttackingArmyData.DeployedHeros);
            Assert.Equal((3, 210, 4, 1, 8), (hero.Frame, hero.HeroId, hero.Level, hero.SkillLevel, hero.TalentId));
            Assert.Equal(new Point2D(30, 31), Assert.Single(read.AttackingArmyData.DeployedBackupsTargetingGround).Position);
            ReplayDeployedBackupTargetingHeroData onHero = Assert.Single(read.AttackingArmyData.DeployedBackupsTargetingHero);
            Assert.Equal((205, false), (onHero.TargetHeroType, onHero.IsTargetHeroAttacker));

            Assert.Equal(4, read.TimeData.FrameCount);
            Assert.Equal(5f, read.TimeData.StartTime.Time);
            Assert.Equal(3, read.InputData.GroundPressedDataList[0].Frame);
            Assert.Equal(new Vector3(2f, 0f, 1f), read.InputData.GetAcceleration(2));
            // No acceleration was recorded after the third tick, so index 3 reads as zero.
            Assert.Equal(Vector3.zero, read.InputData.GetAcceleration(3));

            var check = Assert.Single(read.SynchronizationData.SynchronizationData);
            // The object arrays are compared element by element, so the float, string and Vector3
            // must each read back equal.
            Assert.Equal(new object[] { 7, 1250.5f, "x", new Vector3(1f, 2f, 3f) }, check.Value);
            Assert.Equal((11L, 22L), (read.UserData.AttackerUserId, read.UserData.DefenderUserId));
            Assert.Equal(2, read.BattleResults.StarsEarned);
            Assert.Equal(3, read.BattleResults.DefenderSoldierLost[5]);
        }

        [Fact]
        public void ReadBackReplay_PlaysTheRecordedClockAndInputFrameByFrame()
        {
            PlayerBaseReplayData read = RoundTrip<PlayerBaseReplayData>(RecordPvpBattle());
            ReplayTime time = new ReplayTime(read.TimeData);
            ReplayInput input = new ReplayInput(read.InputData);
            int pressedAtFrame = -1;
            input.OnGroundPressed += (isDown, position) => { Assert.True(isDown); Assert.Equal(new Vector3(1.5f, 0f, 2.5f), position); pressedAtFrame = time.CurrentTimeIndex; };

            Assert.Equal(5f, time.Time);
            float lastTime = time.Time;
            for (int frame = 0; frame < 4; frame++)
            {
                time.AdvanceFrame();
                Assert.False(time.IsOver());
                Assert.True(time.Time > lastTime);
                lastTime = time.Time;
                input.ExecuteGroundCallbacks();
                input.AdvanceFrame();
            }
            // This fifth advance passes the four recorded frames, so IsOver becomes true.
            time.AdvanceFrame();

            Assert.True(time.IsOver());
            Assert.Equal(3, pressedAtFrame);
        }

        [Fact]
        public void FightClubReplay_WrittenAndReadBack_KeepsLanesPowerAndResults()
        {
            // With the FightClub type the recording goes to FightClubReplayData, and ReplayData
            // stays null even after RecordBuilding.
            BattleRecorder recorder = new BattleRecorder(ReplayConstants.BattleType.FightClub);
            Clock clock = new Clock();
            recorder.RecordFightClubPower(FightClubConsts.Team.Attacker, 1200u);
            recorder.RecordFightClubPower(FightClubConsts.Team.Defender, 900u);
            recorder.RecordFightClubDefendingHero(FightClubConsts.DeploymentPosition.Bottom, FightClubConsts.SubPosition.Back, 203, 9, 1, 2);
            recorder.RecordPreloadedAttackingHero(210, 4, 1);
            // This first RecordTime puts the deployment and the clear at frame 1; the second puts
            // the start of the fight at frame 2.
            recorder.RecordTime(clock);
            recorder.RecordFightClubAttackingHero(FightClubConsts.DeploymentPosition.Center, FightClubConsts.SubPosition.Middle, 55, 210, 4, 1, 8);
            recorder.RecordFightClubClearDeployedAttackingHeroes();
            recorder.RecordTime(clock);
            recorder.RecordFightClubStartFight();
            recorder.RecordBuilding(1, 1, 1, 1, 1, 1);
            Assert.Null(recorder.ReplayData);

            // Read back as Rank 4, RankChange 2, HonourChange 30, attacker victorious, attacker
            // user 11.
            FightClubResultsData results = new FightClubResultsData(4, 2, 30, true, 11L);
            results.AddAttackerHero(210, 4, false);
            results.AddDefenderHero(203, 9, true);
            recorder.FightClubReplayData.SetFightClubResults(results);

            FightClubReplayData read = RoundTrip<FightClubReplayData>(recorder.FightClubReplayData);

            Assert.Equal(900u, read.FightClubData.GetFightClubPower(FightClubConsts.Team.Defender));
            ReplayFightClubDefendingHeroData defender = Assert.Single(read.FightClubData.FightClubDefendingHeroData);
            Assert.Equal((FightClubConsts.DeploymentPosition.Bottom, FightClubConsts.SubPosition.Back, 203), (defender.Lane, defender.Depth, defender.HeroId));
            ReplayFightClubDeployedAttackingHeroData attacker = Assert.Single(read.FightClubData.FightClubDeployedHeroes);
            Assert.Equal((1, FightClubConsts.DeploymentPosition.Center, 55, 8), (attacker.Frame, attacker.Lane, attacker.ServerIndexId, attacker.TalentId));
            Assert.Equal(1, Assert.Single(read.FightClubData.FightClubClearDeployedAttackingHeroes).Frame);
            Assert.Equal(2, Assert.Single(read.FightClubData.FightClubHeroDeploymentFinished).Frame);
            Assert.Equal(210, Assert.Single(read.FightClubData.PreloadedHeros).HeroId);
            Assert.Equal((4, 2, 30, true, 11L), (read.FightClubResults.Rank, read.FightClubResults.RankChange, read.FightClubResults.HonourChange, read.FightClubResults.IsAttackerVictorious, read.FightClubResults.attackerUserId));
            Assert.True(Assert.Single(read.FightClubResults.DefenderHeroes).isDead);
        }

        [Fact]
        public void Deserialize_RefusesOtherVersionAndCutData()
        {
            MemoryStream stream = new MemoryStream();
            RecordPvpBattle().Serialize(stream);
            byte[] bytes = stream.ToArray();
            ReplayData read;

            byte[] otherVersion = (byte[])bytes.Clone();
            // Changing only the first byte is expected to give WrongVersion rather than Error.
            otherVersion[0]++;
            Assert.Equal(ReplayData.SerializationResult.WrongVersion, ReplayData.Deserialize(new MemoryStream(otherVersion), out read));

            // Dropping the last 5 bytes gives Error and leaves the output null.
            Assert.Equal(ReplayData.SerializationResult.Error, ReplayData.Deserialize(new MemoryStream(bytes, 0, bytes.Length - 5), out read));
            Assert.Null(read);
        }
    }
}
