using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P41: a confirmed gem pack ends unpaid at the billing stand-in: no gems on either side.</summary>
    public class ShopTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void AConfirmedGemPackEndsUnpaidWithoutGems()
        {
            int gems = game.Save.Gems;
            PurchaseShopDataItem pack = GameData.Instance.ShopData.getPurchaseGemAndResourcesShopData().ShopItems.First(r => r.buyType == PurchaseShopDataItem.BuyType.Gems);

            // What the shop item's confirm prompt sends (the shop screen's items need widgets the host's window lacks).
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", pack.PC_ID.ToString());
            bool failed = game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>().Any(l => l.GetComponent<UILabel>().text == TextHelper.GetText(1873)));
            game.RunUntil(() => false, 0.5);

            Assert.True(failed);
            Assert.Equal(gems, game.Save.Gems);
            Assert.Equal(gems, StartedGame.Player.Gems);
        }
    }
}
