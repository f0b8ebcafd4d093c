using System.Linq;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.UI
{
    /// <summary>The HUD of the started game shows the player's save and follows the server's changes.</summary>
    public class HudTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void HudShowsTheSaveAndFollowsTheServersPushedMoney()
        {
            HudResourcesDisplay hud = MainMenu.Instance.ResourcesMenu;
            PlayerSave save = game.Save;
            Assert.True(game.RunUntil(() => hud.MoneyLabel.text == save.Gold.ToString("N0") && hud.BoozeLabel.text == save.Mana.ToString("N0")
                && hud.GoldLabel.text == save.Gems.ToString("N0") && hud.BuildersLabel.text.EndsWith("/" + save.Workers), 5));

            // The server grants gold and pushes the new total (1006), as a collect or a reward does.
            GameServer.AddMoney(save, GameServer.MoneyType.Gold, 7);
            GameServer.SendMoney(game.Servers.Game.ConnectionsOf(game.UserId).Single(), save, GameServer.MoneyType.Gold);
            Assert.True(game.RunUntil(() => hud.MoneyLabel.text == save.Gold.ToString("N0")));
        }
    }
}
