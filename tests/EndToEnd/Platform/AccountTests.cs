using System.Collections.Generic;
using System.Linq;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>
    /// P42: binding the account to the device's account from the settings window, then switching to it, and the platform
    /// service's version check (maintenance/update prompt), asked again from the running game;
    /// P47: the push sign-up the platform login makes (the code schedules no local notifications of its own).
    /// </summary>
    public class AccountTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void AServiceRequiringANewerVersionForcesTheUpdateToTheStore()
        {
            string version = game.Servers.Options.ClientVersion;
            List<SopLoginServerData> logins = new List<SopLoginServerData>(SopGameProperty.Instance.LoginServerList);
            game.Servers.Options.ClientVersion = "9.9";
            SopGameMaintanceManager.Instance.Init();
            bool offered = game.RunUntil(() => GameConnectPop.IsActive());
            game.Servers.Options.ClientVersion = version;
            GameConnectPopType shown = GameConnectPop.GetPopupType();
            UnityEngine.Object.FindObjectOfType<GameConnectPop>().OnOkButtonClick();
            int storeVisits = IGGSDKPlugin.Calls.FindAll(c => c.StartsWith("UpdateAppInStore")).Count;

            // The same check against the current version passes without a popup.
            SopGameMaintanceManager.Instance.Init();
            bool passed = game.RunUntil(() => SopGameMaintanceManager.IsMaintenanceCheckDone);
            GameConnectPop.CloseWindow();
            SopGameProperty.Instance.LoginServerList.Clear();
            SopGameProperty.Instance.LoginServerList.AddRange(logins);

            Assert.True(offered && passed);
            Assert.Equal(GameConnectPopType.ForceUpdate, shown);
            Assert.Equal(1, storeVisits);
        }

        /// <summary>The settings window lists the device's account: pressed, it binds the player's account to it; pressed again, the game switches to the account bound to it (the same player) and reloads its base.</summary>
        [Fact]
        public void TheSettingsAccountItemBindsTheAccountThenSwitchesToIt()
        {
            using Thrown thrown = new Thrown();
            long player = game.UserId;
            bool? linked = null, switched = null;
            NotifyDelegate<bool> onLinked = pLinked => linked = pLinked;
            NotifyDelegate<bool> onSwitched = pSwitched => switched = pSwitched;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", onLinked);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", onSwitched);
            UnityEngine.Object.FindObjectOfType<MainMenu>().OnSettingButtonPress();
            Assert.True(game.RunUntil(() => Screens.TopName() == "Setting"));
            SettingSection settings = UnityEngine.Object.FindObjectOfType<SettingSection>();
            SettingLoginItem item = Assert.Single(settings.LoginItemRoot.GetComponentsInChildren<SettingLoginItem>());

            item.SendMessage("OnClick");
            bool bound = game.RunUntil(() => linked != null);
            bool boundShown = UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>().Any(l => l.GetComponent<UILabel>().text == TextHelper.GetText(34101));
            MessageConnection before = game.Servers.Game.ConnectionsOf(player).Single();
            item.SendMessage("OnClick");
            bool connecting = game.RunUntil(() => Screens.TopName() == "GameConnect");
            bool reloaded = game.RunUntil(() => switched != null && game.Servers.Game.ConnectionsOf(player).Any(c => c != before) && ZenriTiaServerConnection.Instance.IsConnected() && UnityEngine.Object.FindObjectOfType<LoadingSection>() == null, 30);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", onLinked);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_SWITCHED", onSwitched);

            Assert.True(bound && linked.Value && boundShown);
            Assert.True(connecting);
            Assert.True(reloaded && switched.Value);
            Assert.Equal(player, AuthManager.Instance.UserID);
            Assert.True(SopGameProperty.Instance.IsBind);
            Assert.True(game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0));
            game.BackAtBase();
            thrown.None();
        }

        [Fact]
        public void ThePlatformLoginOpensPushNotificationsOnce()
        {
            Assert.True(IGGSDKPlugin.IsPushNotificationOpen);
            Assert.Single(IGGSDKPlugin.Calls, "OpenPushNotification");
        }
    }
}
