using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.Asset;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Skill;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>The rules a battle rests on: which attacker a tower aims at, and how attackers get past a wall ring.</summary>
    [Collection("Engine")]
    public class BattleRuleTests
    {
        private const float FRAME = 0.05f;
        private const int ArcherTower = 9;
        private const int MagicTower = 10;
        private const int Brawler = 1;
        private const int Chopper = 5;
        private const int Wall = 13;

        private sealed class BattleClock : JALVEDOR.ITime
        {
            public int CurrentFrame { get; set; }
            public float DeltaTime { get { return FRAME; } }
            public float Time { get { return CurrentFrame * FRAME; } }
        }

        /// <summary>A battle on pBuildings (id, x, y) with the attackers pSoldiers (id, x, y), run until pDone holds; then pCheck.
        /// pSetup, if given, runs on the controller once all are in, before the battle starts.</summary>
        private static void Fight((int, int, int)[] pBuildings, (int, int, int)[] pSoldiers, Func<List<BattleBuildingEntity>, List<BattleSoldierAttackerMobileUnit>, bool> pDone,
            Action<List<BattleBuildingEntity>, List<BattleSoldierAttackerMobileUnit>> pCheck, Action<BattleController> pSetup = null)
        {
            ForgetCachedArt();
            using (new BattleStage())
            {
                GameData.Instance.LoadAsynchronous();
                BattleSettingsData.Create();
                AssetManager.LoadDefaultIndex();
                AssetManager.Instance.LoadCoreBundles(null);
                TrapsManager.Create();
                Assert.True(BattleStage.Run(() => AssetManager.Instance.IsCoreBundleLoaded, 1000, FRAME));
                var clock = new BattleClock();
                BattleUtils.Time = clock;
                var controller = new BattleController(new GameObject("battle"));
                controller.ConstructInitialize();
                for (int i = 0; i < pBuildings.Length; i++)
                {
                    controller.BuildingManager.AddBuilding(pBuildings[i].Item1, 0, i + 1, 0, (ushort)pBuildings[i].Item2, (ushort)pBuildings[i].Item3, false);
                }
                Assert.True(BattleStage.Run(() => controller.BuildingManager.GetAllBuildings().Count == pBuildings.Length, 100, FRAME));
                List<BattleBuildingEntity> buildings = controller.BuildingManager.GetAllBuildings().OrderBy(p => p.Key).Select(p => (BattleBuildingEntity)p.Value).ToList();
                var soldiers = new List<BattleSoldierAttackerMobileUnit>();
                foreach ((int id, int x, int y) in pSoldiers)
                {
                    controller.MobileUnitManager.AddAttackerSoldier(new Point2D(x, y), id, 1, 1, true, soldiers.Add);
                }
                Assert.True(BattleStage.Run(() => soldiers.Count == pSoldiers.Length, 100, FRAME));
                if (pSetup != null)
                {
                    pSetup(controller);
                }
                controller.StartBattle();
                bool done = false;
                for (int frame = 0; frame < 4000 && !done; frame++)
                {
                    EngineLoop.Frame(FRAME);
                    clock.CurrentFrame++;
                    controller.Update();
                    BattleUtils.CoroutineProcessor.Update();
                    done = pDone(buildings, soldiers);
                }
                Assert.True(done);
                pCheck(buildings, soldiers);
                controller.FinishBattle();
                controller.Dispose();
                BattleUtils.Time = null;
            }
            ForgetCachedArt();
        }

        /// <summary>The asset managers keep the art they loaded for the process; a stage's art goes with the stage.</summary>
        private static void ForgetCachedArt()
        {
            foreach (Type manager in new[] { typeof(JALVEDOR.ZenriTia.Asset.BuildingAssetManager), typeof(JALVEDOR.ZenriTia.Asset.SoldierAssetManager),
                typeof(JALVEDOR.ZenriTia.Asset.HeroAssetManager), typeof(JALVEDOR.Animation.MeshAnimationLoader), typeof(ProjectileAssetManager) })
            {
                manager.GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            }
        }

        [Fact]
        public void GroundOnlyTowerShootsTheFartherWalkerNotTheNearerFlyer()
        {
            // The magic tower (tiles 40-42) aims at ground units only: the chopper hovers 3 tiles off, the brawler walks in from 7.
            Fight(new[] { (MagicTower, 40, 40) }, new[] { (Chopper, 41, 36), (Brawler, 41, 49) },
                (pBuildings, pSoldiers) => pSoldiers.Any(s => s.CurrentHealth < s.MaxHealth),
                (pBuildings, pSoldiers) => Assert.Equal(new[] { true, false }, pSoldiers.Select(s => s.CurrentHealth == s.MaxHealth)));
        }

        [Fact]
        public void GuardTowerGarrisonedWithoutAnEliteHeroKeepsItsBaseHealth()
        {
            // The archer tower's garrison holds an ordinary hero only, so no elite health scale applies to it.
            Fight(new[] { (ArcherTower, 40, 40) }, new (int, int, int)[0], (pBuildings, pSoldiers) => true,
                (pBuildings, pSoldiers) => Assert.Equal(pBuildings[0].BaseMaxHealth, pBuildings[0].MaxHealth),
                pController =>
                {
                    // The garrison is applied once the tower's art is in and its health is in the shared battle data.
                    BattleData data = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data;
                    Assert.True(BattleStage.Run(() => data.BuildingData.ContainsKey(1), 100, FRAME));
                    pController.BuildingManager.AddGarrisonData(1, 1, 0, 0);
                });
        }

        [Fact]
        public void RandomAreaSkillHitsTheBuildingsAroundItsCentreNotAroundTheHero()
        {
            // A hero at (41,41) between two towers: the east one (tiles 43-45) is the only target within 3, so it is the centre;
            // the west one (tiles 36-38) lies within 4 of the hero but not of that centre.
            var targets = new List<IAttackableEntity>();
            Fight(new[] { (MagicTower, 36, 40), (MagicTower, 43, 40) }, new (int, int, int)[0], (pBuildings, pSoldiers) => true,
                (pBuildings, pSoldiers) => Assert.Equal(new IAttackableEntity[] { pBuildings[1] }, targets),
                pController =>
                {
                    BattleHeroAttackerMobileUnit hero = null;
                    pController.MobileUnitManager.AddAttackerHero(new Point2D(41, 41), 201, 1, 1, 1, 1, true, pHero => hero = pHero);
                    Assert.True(BattleStage.Run(() => hero != null, 100, FRAME));
                    new SkillTargetingHelper(pController, hero).GatherTargets(targets, HeroSkillTargetType.Enemies, HeroSkillTargetSelection.RandomAreaOfEffect,
                        1, 3, 4, null, pEntity => true);
                });
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WallRingIsWalkedRoundThroughItsGapElseBrokenThrough(bool pGap)
        {
            // A town hall (tiles 40-43) in a ring of walls one tile off (38-45), its gap (if any) on the north side;
            // brawlers come from the west, where going round costs fewer tiles than breaking a wall (capped at 15 tiles).
            var layout = new List<(int, int, int)> { (1, 40, 40) };
            for (int x = 38; x <= 45; x++)
            {
                for (int y = 38; y <= 45; y++)
                {
                    bool edge = x == 38 || x == 45 || y == 38 || y == 45;
                    if (edge && !(pGap && y == 38 && (x == 41 || x == 42)))
                    {
                        layout.Add((Wall, x, y));
                    }
                }
            }
            Func<BattleBuildingEntity, bool> hit = b => b.CurrentHealth < b.MaxHealth;
            Fight(layout.ToArray(), new[] { (Brawler, 30, 41), (Brawler, 30, 42), (Brawler, 30, 43) },
                (pBuildings, pSoldiers) => pBuildings.Any(hit),
                (pBuildings, pSoldiers) => Assert.Equal(pGap, !pBuildings.Skip(1).Any(hit)));
        }
    }
}
