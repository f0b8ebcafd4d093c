using System;
using System.Linq;
using System.Text.RegularExpressions;
using GameHost;
using JALVEDOR.Asset;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>The battle engine runs headless on the engine stand-in, from a base layout and deploys to its result.</summary>
    [Collection("Engine")]
    public class BattleTests
    {
        private const float FRAME = 0.05f;

        /// <summary>The battle's clock, part of its input as in a replay: it starts at zero and steps one frame at a time.</summary>
        private sealed class BattleClock : JALVEDOR.ITime
        {
            public int CurrentFrame { get; set; }
            public float DeltaTime { get { return FRAME; } }
            public float Time { get { return CurrentFrame * FRAME; } }
        }

        /// <summary>The outcome a battle reports through the shared BattleData, and the frame it came at.</summary>
        private static string Outcome(int pFrame)
        {
            BattleData data = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data;
            return pFrame + " " + data.DestructionPercent + " " + data.WinFlags;
        }

        /// <summary>A town hall, an archer tower and a wall row, attacked by five brawlers and a hero; run until the
        /// base is destroyed or the attackers are dead.</summary>
        private static string LayoutBattle()
        {
            var clock = new BattleClock();
            BattleUtils.Time = clock;
            var controller = new BattleController(new GameObject("battle"));
            controller.ConstructInitialize();
            controller.BuildingManager.AddBuilding(1, 0, 1, 0, 40, 40, false);
            controller.BuildingManager.AddBuilding(9, 0, 2, 0, 46, 40, false);
            for (int i = 0; i < 6; i++)
            {
                controller.BuildingManager.AddBuilding(13, 0, 10 + i, 0, (ushort)(38 + i), 36, false);
            }
            BattleStage.Run(() => controller.BuildingManager.GetAllBuildings().Count == 8, 100, FRAME);
            int deployed = 0;
            for (int i = 0; i < 5; i++)
            {
                controller.MobileUnitManager.AddAttackerSoldier(new Point2D(36 + i, 28), 1, 1, 1, true, pUnit => deployed++);
            }
            controller.MobileUnitManager.AddAttackerHero(new Point2D(42, 28), 201, 1, 1, 1, 1, true, pHero => deployed++);
            BattleStage.Run(() => deployed == 6, 100, FRAME);
            controller.StartBattle();
            int frame = 0;
            BattleData data = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data;
            while (frame < 6000 && data.DestructionPercent < 1f && controller.MobileUnitManager.GetAttackerSoldiers().GetAllSoldiers().Count + controller.MobileUnitManager.GetAttackerHeroes().GetAllHeros().Count > 0)
            {
                EngineLoop.Frame(FRAME);
                clock.CurrentFrame++;
                controller.Update();
                BattleUtils.CoroutineProcessor.Update();
                frame++;
            }
            string outcome = Outcome(frame);
            controller.FinishBattle();
            controller.Dispose();
            BattleUtils.Time = null;
            return outcome;
        }

        [Fact]
        public void ABaseLayoutAndDeploysRunToTheSameResultTwice()
        {
            using (new BattleStage())
            {
                GameData.Instance.LoadAsynchronous();
                BattleSettingsData.Create();
                AssetManager.LoadDefaultIndex();
                AssetManager.Instance.LoadCoreBundles(null);
                TrapsManager.Create();
                Assert.True(BattleStage.Run(() => AssetManager.Instance.IsCoreBundleLoaded, 1000, FRAME));

                string first = LayoutBattle();
                string second = LayoutBattle();

                Assert.Equal("1", first.Split(' ')[1]);
                Assert.Equal(first, second);
            }
        }

        [Fact]
        public void BossReviveTestSceneRunsItsBattleToTheEnd()
        {
            using var stage = new BattleStage();
            // The developer scenes' builders (the stage's prefabs stay).
            DebugScenes.RegisterAll();
            // The test's scene as the host builds it for `--scene`: the default Main Camera and the object holding the test.
            Application.LoadLevel("Test_BossReviveWhenItDead");
            global::Tests.Test_BossReviveWhenItDead test = null;

            Assert.True(BattleStage.Run(() => (test = test ?? UnityEngine.Object.FindObjectOfType<global::Tests.Test_BossReviveWhenItDead>()) != null && test.checkHeroUnit != null, 1000, FRAME));
            BattleHeroAttackerMobileUnit hero = test.checkHeroUnit;
            BattleData data = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data;
            Assert.Equal(30f, hero.CurrentHealth);
            Assert.True(BattleStage.Run(() => data.DestructionPercent >= 1f || !hero.IsAlive, 6000, FRAME));
            Assert.Equal(3, data.WinFlags);
        }

        [Theory]
        [InlineData(AttackType.Destructive, DefenseType.BuildingArmor, 250f)]
        [InlineData(AttackType.Destructive, DefenseType.Heavy, 50f)]
        [InlineData(AttackType.Melee, DefenseType.Medium, 150f)]
        [InlineData(AttackType.Ranged, DefenseType.Thin, 150f)]
        [InlineData(AttackType.Magic, DefenseType.Heavy, 150f)]
        [InlineData(AttackType.Hero, DefenseType.Hero, 100f)]
        public void DamageIsScaledByAttackAgainstArmourType(AttackType pAttack, DefenseType pDefense, float pExpected)
        {
            var damage = new Damage(100f, DamageSourceCategory.Soldier, pAttack, DamageType.None, null);
            Assert.Equal(pExpected, damage.GetAmount(pDefense, 1f), 3);
        }
    }
}
