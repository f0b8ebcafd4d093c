/*
 * Drives the running game through the shop and through the gift box's free-gold reward by calling
 * the same handlers the buttons call, waiting frame by frame for each screen to appear. Both tests
 * share one started game, so each first reads a baseline (the saved gems, or the plugin's call
 * count) and compares against it at the end. A Thrown wraps each test so that any exception the
 * game logs fails it.
 */
using System.Linq;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>A gem pack bought from the shop ends unpaid at the billing stand-in; free gold opens the offer wall.</summary>
    public class ShopTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void AConfirmedGemPackEndsUnpaidWithoutGems()
        {
            // The gem count before the purchase; both the server save and the client must still
            // hold exactly this after the failed buy.
            int gems = game.Save.Gems;
            using Thrown thrown = new Thrown();
            PurchaseShopDataItem pack = GameData.Instance.ShopData.getPurchaseGemAndResourcesShopData().ShopItems.First(r => r.buyType == PurchaseShopDataItem.BuyType.Gems);

            UnityEngine.Object.FindObjectOfType<MainMenu>().OnGemsButtonPress();
            Assert.True(game.RunUntil(() => Screens.Top<ShopSection>() != null));
            // Shop rows are matched by name prefix: the pack's Id formatted as two digits, so Id 5
            // gives "05_"; Single fails if no row or several rows match.
            Screens.Top<ShopSection>().ItemRoot.GetComponentsInChildren<ShopPurchaseItem>().Single(i => i.name.StartsWith(pack.Id.ToString("D2") + "_")).OnButtonClick();
            Assert.True(game.RunUntil(() => Screens.Top<PromptPopup>() != null));
            Screens.Top<PromptPopup>().OnConfirmButton();
            // The result is only asserted after the dialogs are closed, so a failure here still
            // leaves the screens empty for the next test.
            bool failed = game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>().Any(l => l.GetComponent<UILabel>().text == TextHelper.GetText(1873)));
            // The condition never holds, so this just runs frames for half a second.
            game.RunUntil(() => false, 0.5);
            WindowManager.Instance.PopAllDialogs();
            game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 5);

            Assert.True(failed);
            Assert.Equal(gems, game.Save.Gems);
            Assert.Equal(gems, StartedGame.Player.Gems);
            thrown.None();
        }

        [Fact]
        public void FreeGoldRewardOpensTheOfferWall()
        {
            using Thrown thrown = new Thrown();
            // Skip(calls) at the end keeps only the plugin calls made during this test, which must
            // be exactly one TapjoyOfferWall call.
            int calls = IGGSDKPlugin.Calls.Count;

            // The gift box's row of the free-gold reward (id 3).
            RewardTests.Row(RewardTests.OpenGiftBox(game).GiftsRoot, 3).SendMessage("OnClick");
            Assert.True(game.RunUntil(() => Screens.Top<FreeGoldPopup>() != null));
            Screens.Top<FreeGoldPopup>().OnButtonTapjoy();

            // The popup closes over the gift box it was opened from.
            RewardTests.Shown(game);
            WindowManager.Instance.PopAllDialogs();
            Assert.Equal(new[] { "TapjoyOfferWall" }, IGGSDKPlugin.Calls.Skip(calls));
            thrown.None();
        }
    }
}
