using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using Xunit;

namespace Tests.UI
{
    /// <summary>The gem prices and countdown strings the build, train, shop and battle screens show.</summary>
    public class UIUtilTests
    {
        [Theory]
        [InlineData(0, "0s")]
        [InlineData(-5, "0s")]
        [InlineData(25, "25s")]
        [InlineData(250, "4m 10s")]
        [InlineData(3600, "1h")]
        [InlineData(3900, "1h 5m")]
        [InlineData(93600, "1d 2h")]
        public void TimeStringShowsTheTwoLargestUnits(int pSeconds, string pExpected)
        {
            Assert.Equal(pExpected, UIUtil.GetTimeString(pSeconds));
        }

        [Fact]
        public void ResourceGemsFollowThePvpGoldRate()
        {
            Assert.Equal(0, UIUtil.ConvertResourceToGems(0, BuildingUpgradeCost.CurrencyType.Gold));
            // 4000 / 2000 * 1.5 + 1, as BattleMenu prices missing PvP gold
            Assert.Equal(4, UIUtil.ConvertResourceToGems(4000, BuildingUpgradeCost.CurrencyType.Gold));
            Assert.Equal(4, UIUtil.ConvertResourceToGems(4000, BuildingUpgradeCost.CurrencyType.Crystal));
        }

        /// <summary>
        /// A building's price is the level entry its caller names (0-based): an obstacle's removal and a trap's re-arm the
        /// current one, an upgrade level + 1, which a one-level obstacle doesn't have.
        /// </summary>
        [Fact]
        public void BuildingPriceIsTheLevelEntryTheCallerNames()
        {
            GameData.Instance.LoadAsynchronous();
            BuildingUpgradeCost rock = UIUtil.GetBuildingUpgradeCost(202, 0);
            Assert.Equal((BuildingUpgradeCost.CurrencyType.Crystal, 200), (rock.Currency, (int)rock.Amount));
            Assert.Equal(0, (int)UIUtil.GetBuildingUpgradeCost(202, 0 + 1).Amount);
        }

        [Fact]
        public void TimeGemsGrowAlongTheCurveAndSoldiersCostHalf()
        {
            Assert.Equal(0, UIUtil.ConvertBuildingTimeToGems(0));
            Assert.Equal(1, UIUtil.ConvertBuildingTimeToGems(30));
            Assert.Equal(20, UIUtil.ConvertBuildingTimeToGems(3600));
            Assert.Equal(260, UIUtil.ConvertBuildingTimeToGems(86400));
            Assert.True(UIUtil.ConvertBuildingTimeToGems(7200) > 20 && UIUtil.ConvertBuildingTimeToGems(7200) < 260);
            Assert.Equal(10, UIUtil.ConvertSoldierTimeToGems(3600));
            Assert.Equal(1, UIUtil.ConvertSoldierTimeToGems(10));
        }
    }
}
