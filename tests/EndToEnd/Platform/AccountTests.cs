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
    /// Binding the account to the device's account from the settings window, then switching to it, and the platform
    /// service's check (maintenance, update and bulletin prompts), asked again from the running game;
    /// The push sign-up the platform login makes (the code schedules no local notifications of its own).
    /// </summary>
    public class AccountTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        /// <summary>
        /// The loader's check shows the first prompt the service's state calls for: maintenance (its message), a newer lowest
        /// version (the update in the store), a newer latest version (an update that can be put off), a bulletin (shown, then
        /// passed); with none it passes.
        /// </summary>
        [Fact]
        public void TheLoadersCheckShowsThePromptTheServiceCallsFor()
        {
            StandInServerOptions options = game.Servers.Options;
            string version = options.ClientVersion;
            GameConnectPop prompt = UnityEngine.Object.FindObjectOfType<GameConnectPop>();
            options.MaintenanceMessage = "Back at noon";
            options.ClientVersion = options.LatestClientVersion = "9.9";
            options.Bulletin = "Double gold today";
            (GameConnectPopType, string) maintenance = (Check(game), prompt.labelContent.text);

            options.MaintenanceMessage = "";
            GameConnectPopType forced = Check(game);
            prompt.OnOkButtonClick();
            int storeVisits = IGGSDKPlugin.Calls.FindAll(c => c.StartsWith("UpdateAppInStore")).Count;

            options.ClientVersion = version;
            GameConnectPopType recommended = Check(game);
            prompt.OnCancelButtonClick();
            bool putOff = SopGameMaintanceManager.IsMaintenanceCheckDone && !GameConnectPop.IsActive();

            options.LatestClientVersion = version;
            (GameConnectPopType, string) bulletin = (Check(game), prompt.labelContent.text);
            prompt.OnOkButtonClick();
            bool passed = SopGameMaintanceManager.IsMaintenanceCheckDone && !GameConnectPop.IsActive();

            options.Bulletin = "";
            Assert.Equal((GameConnectPopType.None, true), (Check(game), SopGameMaintanceManager.IsMaintenanceCheckDone));
            Assert.Equal((GameConnectPopType.Maintenance, "Back at noon"), maintenance);
            Assert.Equal((GameConnectPopType.ForceUpdate, 1), (forced, storeVisits));
            Assert.Equal((GameConnectPopType.RecommendUpdate, true), (recommended, putOff));
            Assert.Equal((GameConnectPopType.Advertising, "Double gold today", true), (bulletin.Item1, bulletin.Item2, passed));
        }

        /// <summary>
        /// Runs the loader's check again, as the start runs it, until it shows a prompt or passes, and gives the prompt (None
        /// when it passed); the prompt shown before is closed first, the login server list is left as it was.
        /// </summary>
        internal static GameConnectPopType Check(StartedGame pGame)
        {
            List<SopLoginServerData> logins = new List<SopLoginServerData>(SopGameProperty.Instance.LoginServerList);
            GameConnectPop.CloseWindow();
            SopGameMaintanceManager.Instance.Init();
            pGame.RunUntil(() => GameConnectPop.IsActive() || SopGameMaintanceManager.IsMaintenanceCheckDone);
            SopGameProperty.Instance.LoginServerList.Clear();
            SopGameProperty.Instance.LoginServerList.AddRange(logins);
            return GameConnectPop.GetPopupType();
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
