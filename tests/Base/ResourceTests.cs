/*
 * Drives a loaded base through frames of the engine loop and server responses, then checks mine
 * output and how gold and mana are shared out over the vaults. Amounts are read both from the
 * building entities and from ResourcesBuildingSharedData, so both views are checked. Each test
 * owns one BaseFixture for its whole body, and the shared xUnit collection keeps these tests from
 * running in parallel.
 */
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;
using static Tests.Base.BaseFixture;

namespace Tests.Base
{
    /// <summary>Mines fill on PlayerBaseResourceManager's timer up to their storage, and the player's gold and mana are spread over the vaults.</summary>
    [Collection("Engine")]
    public class ResourceTests
    {
        /// <summary>
        /// Reads a building's stored amount from the shared resource data, not from the entity.
        /// </summary>
        private static int Stored(int pIndexId)
        {
            return Shared<ResourcesBuildingSharedData>(ResourcesBuildingSharedData.SHARED_DATA).GetBuildingStoredAmount(pIndexId);
        }

        [Fact]
        public void MinesProduceHourlyUpToTheirStorageAndAreReadyFromFivePercent()
        {
            using (var b = new BaseFixture())
            {
                int ready = 0;
                NotifyDelegate<BuildingManagerNotification.FactoryBuildingInfo> onReady = pInfo => ready++;
                // The listener goes on the singleton NotificationCenter, so the finally block must
                // remove it or it would keep counting in later tests.
                NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.FACTORY_READY_TO_COLLECT", onReady);
                try
                {
                    // Level 1 mines make 200 an hour and hold 500: 24 is below the 5% mark, 499 nearly full.
                    b.LoadBase(B(1, 0, 100), B(4, 0, 101, 0, 24), B(5, 0, 102, 0, 499));
                    Assert.False(b.Building<PlayerResourceFactoryBuildingEntity>(101).IsReadyToCollect);

                    // 160 frames of 0.25 s make 40 s, so 200 an hour adds 200 × 40 / 3600 ≈ 2.2:
                    // mine 101 goes from 24 to 26 and passes 25, which is 5% of 500, while mine
                    // 102 stops at its 500 cap.
                    EngineLoop.RunFrames(160, 0.25f);   // 40 s make 2.2 more

                    Assert.Equal(26, Stored(101));
                    Assert.Equal(500, Stored(102));
                    Assert.True(b.Building<PlayerResourceFactoryBuildingEntity>(101).IsReadyToCollect);
                    Assert.Equal(2, ready);   // the full mine when it loaded, the other once when it crossed the mark
                    // Ten more seconds raise no new notice, since each mine is already past the
                    // mark.
                    EngineLoop.RunFrames(40, 0.25f);
                    Assert.Equal(2, ready);

                    Receive(new MSG_RESP_GAINRESBUILDING { IndexId = 102, Storage = 0, AddValue = 500 });
                    Assert.Equal(0f, b.Building<PlayerResourceFactoryBuildingEntity>(102).StoredAmount);
                }
                finally
                {
                    NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Building.FACTORY_READY_TO_COLLECT", onReady);
                }
            }
        }

        [Fact]
        public void GoldFillsTheVaultsInOrderAndWhatExceedsThemIsDropped()
        {
            using (var b = new BaseFixture())
            {
                b.Player.Gold = 2000;
                b.Player.Mana = 700;
                b.LoadBase(B(1, 1, 100), B(6, 0, 101), B(6, 1, 102), B(7, 0, 103));
                PlayerResourceVaultBuildingEntity first = b.Building<PlayerResourceVaultBuildingEntity>(101);
                PlayerResourceVaultBuildingEntity second = b.Building<PlayerResourceVaultBuildingEntity>(102);

                // Gold 2000 fills the first vault's 1500, and the other 500 goes into the second.
                Assert.Equal(1500 + 6000, b.Player.MaxGold);
                Assert.Equal(1500, b.Player.MaxMana);
                Assert.Equal(new[] { 1500, 500, 700 }, new[] { first.StoredAmount, second.StoredAmount, Stored(103) });

                // 9000 is above 7500, so both vaults end up full and the 1500 left over is held by
                // neither.
                b.Player.Gold = 9000;
                JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).NotifyChange();
                Assert.Equal(new[] { 1500, 6000 }, new[] { first.StoredAmount, second.StoredAmount });
                Assert.Equal(700, b.Building<PlayerResourceVaultBuildingEntity>(103).StoredAmount);
            }
        }
    }
}
