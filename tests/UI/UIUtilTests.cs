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
