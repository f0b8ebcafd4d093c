using System.Collections.Generic;
using System.Linq;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Soldier;
using JALVEDOR.ZenriTia.UI;
using Xunit;
using static Tests.Base.BaseFixture;

namespace Tests.Base
{
    /// <summary>
    /// Army camps fed with the soldier messages the server sends (1401 SOLDIERINFO, 1409 BUILDSOLDIERINFO,
    /// 1404 CREATESOLDIER, 1406 CANCELSOLDIER, 1407 SOLDIERCOMPLETE), the housing they fill, and the training center's
    /// levels (1410 SOLDIERLEVEL, 1413 UPGRADESOLDIERCOMPLETE). Soldier spaces: 1 and 2 take 1, 3 takes 2, 4 takes 5.
    /// </summary>
    [Collection("Engine")]
    public class ArmyCampTests
    {
        private const int CAMP = 300;

        private static MSG_RESP_SOLDIERINFO Completed(params ushort[] pIdAndCount)
        {
            var msg = new MSG_RESP_SOLDIERINFO { BuildingIndexId = CAMP, Type = 0, UserId = USER, DataLen = pIdAndCount.Length / 2 };
            for (int i = 0; i < msg.DataLen; i++)
            {
                msg.Data[i] = new MSG_RESP_SOLDIERINFO_TEMP { Id = pIdAndCount[2 * i], Num = pIdAndCount[2 * i + 1] };
            }
            return msg;
        }

        private static ArmyCampSharedData Camp()
        {
            return Shared<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(CAMP));
        }

        private static void Levels(params byte[] pIdAndLevel)
        {
            var msg = new MSG_RESP_SOLDIERLEVEL { UserId = USER, UpgradeSoldierId = -1, DataLen = (ushort)(pIdAndLevel.Length / 2) };
            for (int i = 0; i < msg.DataLen; i++)
            {
                msg.Data[i] = new MSG_RESP_SOLDIERLEVEL_TEMP { SoldierId = pIdAndLevel[2 * i], Level = pIdAndLevel[2 * i + 1] };
            }
            Receive(msg);
        }

        [Fact]
        public void SoldiersSentBeforeTheirCampLoadsFillItsHousing()
        {
            using (var b = new BaseFixture())
            {
                // Soldier 99 is unknown and a count of 0 adds nothing.
                Receive(Completed(1, 9, 99, 3, 2, 0));
                b.LoadBase(B(1, 0, 100), B(3, 0, CAMP));
                PlayerArmyCampBuildingEntity camp = b.Building<PlayerArmyCampBuildingEntity>(CAMP);
                Assert.Equal(9, HireUnitSection.GetSpaceUsed(Camp()));
                Assert.False(camp.HasCompletedSoldier(2));

                // A new list replaces the old one: 9 x 1 + 4 x 5 = 29 of the level 1 camp's 30, then 30.
                Receive(Completed(1, 9, 4, 4));
                Assert.Equal(29, HireUnitSection.GetSpaceUsed(Camp()));
                Assert.False(camp.IsArmyCampFull());
                Receive(Completed(1, 10, 4, 4));
                Assert.True(camp.IsArmyCampFull());
                Assert.Equal(30, HireUnitSection.GetSpaceUsed(Camp()));
            }
        }

        [Fact]
        public void TheQueueTrainsInOrderAndTheNextEntryStartsWhenTheHeadIsDone()
        {
            using (var b = new BaseFixture())
            {
                Levels(1, 0, 2, 1);
                b.LoadBase(B(1, 0, 100), B(3, 0, CAMP));
                int now = JALVEDOR.Time.GetCurrentTimeStampSec();
                // Two brawlers (20 s each) with 40 s left, then one bomber (40 s).
                Receive(new MSG_RESP_BUILDSOLDIERINFO { BuildingIndexId = CAMP, DataLen = 2, Data = new[] {
                    new MSG_RESP_BUILDSOLDIERINFO_TEMP { Id = 1, Num = 2, NeedTime = 40 }, new MSG_RESP_BUILDSOLDIERINFO_TEMP { Id = 3, Num = 1, NeedTime = 40 } } });
                Receive(new MSG_RESP_CREATESOLDIER { BuildingIndexId = CAMP, SoldierId = 1, SoldierNum = 1, NeedTime = 20 });

                IList<ArmyCampSharedData.SoldierCreating> queue = Camp().GetCreatingSoldiers();
                Assert.Equal(new[] { 1, 3 }, queue.Select(pEntry => pEntry.SoldierId));
                Assert.Equal(3, queue[0].Quantity);            // more of a queued soldier joins its entry
                Assert.InRange(queue[0].NextCreationTime - now, 20, 21);
                Assert.Equal(3 + 2, HireUnitSection.GetQueueSpaceUsed(Camp()));

                Receive(new MSG_RESP_SOLDIERCOMPLETE { BuildingIndexId = CAMP, SoldierId = 1 });
                Assert.InRange(Camp().GetCreatingSoldiers()[0].NextCreationTime - now, 40, 41);
                Receive(new MSG_RESP_CANCELSOLDIER { BuildingIndexId = CAMP, SoldierId = 1 });
                Receive(new MSG_RESP_SOLDIERCOMPLETE { BuildingIndexId = CAMP, SoldierId = 1 });

                queue = Camp().GetCreatingSoldiers();
                Assert.Equal(3, Assert.Single(queue).SoldierId);
                Assert.InRange(queue[0].NextCreationTime - now, 40, 41);   // restarted when the brawlers were done
                Assert.Equal(2, Assert.Single(Camp().GetCompletedSoldiers()).Quantity);
            }
        }

        [Fact]
        public void TrainingLevelsUnlockTheSoldiersThatDependOnThem()
        {
            using (var b = new BaseFixture())
            {
                // The gunner (2) needs the brawler at level 2, shown as 1; the bomber (3) needs the gunner at 2;
                // soldier 4 needs the brawler at 3.
                Levels(1, 1);
                TrainingCenterManager center = TrainingCenterManager.Instance;
                Assert.Equal(new[] { true, true, false, false }, new[] { 1, 2, 3, 4 }.Select(center.IsSoldierAvailable));
                Assert.Equal(0, center.GetSoldierLevel(2));

                Receive(new MSG_RESP_UPGRADESOLDIERCOMPLETE { SoldierId = 2 });
                Assert.Equal(1, center.GetSoldierLevel(2));
                Assert.True(center.IsSoldierAvailable(3));
                Assert.False(center.IsSoldierAvailable(4));

                Levels();   // a new list drops what it leaves out; the brawler is always there
                Assert.Equal(new[] { true, false }, new[] { 1, 2 }.Select(center.IsSoldierAvailable));
            }
        }
    }
}
