using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>
    /// P42: binding a platform account, and the platform service's version check (maintenance/update prompt), asked again from the running game;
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

        [Fact]
        public void BindingAnAccountTheDeviceLacksIsRefusedAndLeavesTheAccountUnbound()
        {
            bool? linked = null;
            NotifyDelegate<bool> onLinked = pLinked => linked = pLinked;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", onLinked);

            SopManager.Instance.BindThirdPartAccountWithName("player@example.org");
            bool answered = game.RunUntil(() => linked != null);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Sop.MSG_ACCOUNT_LINKED", onLinked);

            Assert.True(answered);
            Assert.False(linked.Value);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>(), l => l.GetComponent<UILabel>().text == TextHelper.GetText(34102));
            Assert.False(SopGameProperty.Instance.IsBind);
        }

        [Fact]
        public void ThePlatformLoginOpensPushNotificationsOnce()
        {
            Assert.True(IGGSDKPlugin.IsPushNotificationOpen);
            Assert.Single(IGGSDKPlugin.Calls, "OpenPushNotification");
        }
    }
}
