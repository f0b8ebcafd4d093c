using System.Collections.Generic;
using JALVEDOR.GameContext;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;
using static Tests.Base.BaseFixture;

namespace Tests.Base
{
    /// <summary>
    /// What the shop may still offer and which upgrades are open, from the town hall's level and the buildings the
    /// server reports (1302 BUILDINFO, 1301 CREATEBUILD, 1304 BUILDCOMPLETE).
    /// </summary>
    [Collection("Engine")]
    public class StoreBuildingsTests
    {
        private static Dictionary<int, BuildingManagerData.ShopBuildingInfo> Store()
        {
            return Shared<Dictionary<int, BuildingManagerData.ShopBuildingInfo>>(BuildingManagerData.AVAILABLE_STORE_BUILDINGS);
        }

        private static void Complete(int pIndexId, int pSeconds)
        {
            Receive(new MSG_RESP_CREATEBUILD { IndexId = pIndexId, NeedTime = pSeconds });
            Receive(new MSG_RESP_BUILDCOMPLETE { IndexId = pIndexId });
        }

        [Fact]
        public void TheTownHallLevelSetsTheLimitsAndTowersShareOneLimit()
        {
            using (var b = new BaseFixture())
            {
                b.LoadBase(B(1, 1, 100), B(4, 0, 101), B(4, 2, 102), B(3, 0, 103), B(8, 0, 104), B(9, 1, 105), B(18, 0, 106));

                Assert.Equal(3, Store()[4].buildingMax);
                Assert.Equal(2, Store()[4].builtCount);
                Assert.Equal(0, Store()[5].builtCount);
                Assert.False(Store().ContainsKey(23));       // not offered before the third town hall level
                Assert.Equal(3, Store()[8].builtCount);      // watch tower counts archer, magic and cannon towers too
                Assert.Equal(1, Store()[9].builtCount);

                Complete(100, 300);
                Assert.Equal(4, Store()[4].buildingMax);
                Assert.True(Store().ContainsKey(23));
            }
        }

        [Fact]
        public void AQuantityConditionHoldsBackOnlyTheBuildingThatReachesItsCount()
        {
            string xml = GameData.ReadText("Buildings");
            try
            {
                // The second gold mine needs a gold vault at the second level.
                GameData.Instance.BuildingData.LoadFromXML(xml.Replace("Name=\"GoldMine\"", "Name=\"GoldMine\" Condition=\"2:{6,1,2}\""));
                using (var b = new BaseFixture())
                {
                    b.LoadBase(B(1, 2, 100), B(4, 0, 101), B(6, 0, 102));
                    Assert.False(Store()[4].hasMetPrerequisiteForNextBuilding);
                    Assert.True(Store()[6].hasMetPrerequisiteForNextBuilding);

                    Complete(102, 240);
                    Assert.True(Store()[4].hasMetPrerequisiteForNextBuilding);
                }
                using (var b = new BaseFixture())
                {
                    b.LoadBase(B(1, 2, 100), B(4, 0, 101), B(4, 0, 103), B(6, 0, 102));
                    Assert.True(Store()[4].hasMetPrerequisiteForNextBuilding);   // a third mine is not held back
                }
            }
            finally
            {
                GameData.Instance.BuildingData.LoadFromXML(xml);
            }
        }

        [Fact]
        public void UpgradesOpenWithTheLevelTableAndPriceTheNextLevel()
        {
            using (var b = new BaseFixture())
            {
                b.LoadBase(B(1, 0, 100), B(4, 0, 101), B(4, 2, 102));

                // The menu prices level + 1: the second mine level costs 600 mana; a mine at the top level has no price.
                BuildingUpgradeCost next = UIUtil.GetBuildingUpgradeCost(4, 0 + 1);
                Assert.Equal(BuildingUpgradeCost.CurrencyType.Crystal, next.Currency);
                Assert.Equal(600, (int)next.Amount);
                Assert.Equal(0, (int)UIUtil.GetBuildingUpgradeCost(4, 2 + 1).Amount);
                Assert.False(UIUtil.CheckBuildingUpgradeConditions(4, 2 + 1));

                // The second mine level asks for the second town hall level ("1,2", stored as level 1) in the level table
                // the manager keeps.
                Assert.False(UIUtil.CheckBuildingUpgradeConditions(4, 0 + 1));
                Complete(100, 300);
                Assert.True(UIUtil.CheckBuildingUpgradeConditions(4, 0 + 1));
                Assert.Equal(1, Shared<Dictionary<int, int>>(BuildingManagerData.BUILDINGS_LEVEL_TABLE)[1]);
                Assert.Equal(2, Shared<Dictionary<int, int>>(BuildingManagerData.BUILDINGS_LEVEL_TABLE)[4]);
            }
        }

        [Fact]
        public void BuildersAreTakenByRunningWorkAndTheEarliestFinishIsNext()
        {
            using (var b = new BaseFixture())
            {
                b.LoadBase(B(1, 1, 100), B(4, 0, 101, 3600), B(5, 0, 102, 300), B(3, 0, 103, 900));
                int now = JALVEDOR.Time.GetCurrentTimeStampSec();
                var next = Shared<BuildingManagerData.BuildingUpgradeInfo>(BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED);
                Assert.Equal(3, b.Player.WorkersUsed);
                Assert.Equal(102, next.indexId);
                Assert.InRange(next.completedTimeStamp - now, 299, 300);

                Receive(new MSG_RESP_BUILDCOMPLETE { IndexId = 102 });
                next = Shared<BuildingManagerData.BuildingUpgradeInfo>(BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED);
                Assert.Equal(2, b.Player.WorkersUsed);
                Assert.Equal(103, next.indexId);
                // The finish-now price follows the time left on the next building.
                Assert.Equal(UIUtil.ConvertBuildingTimeToGems(900), UIUtil.ConvertBuildingTimeToGems(next.completedTimeStamp - now));
            }
        }

        [Fact]
        public void APreloadedBuildingWhosePrefabIsMissingStillLetsLoadingFinish()
        {
            using (new BaseFixture())
            {
                // An asset index without the town hall's battle prefab: its load hands back nothing.
                JALVEDOR.Asset.AssetManager.Load("{\"core_bundles\":[],\"bundle_info\":[],\"asset_info\":[]}");
                LoadingManager.Create();
                try
                {
                    LoadingManager.Instance.SetAllInfoReceived();
                    var definition = ScriptableObject.CreateInstance<AssetPreloadDefinition>();
                    definition.preloadAssets = new[] { new AssetPreloadEntry { type = LoadingAssetType.Building, context = GameAssetContext.Battle, id = 1, level = 0 } };
                    AssetPreloader.PreloadAsset(definition);
                    Assert.True(LoadingManager.Instance.IsLoadingDone());
                }
                finally
                {
                    LoadingManager.Dispose();
                    JALVEDOR.Asset.AssetManager.LoadDefaultIndex();
                }
            }
        }
    }
}
