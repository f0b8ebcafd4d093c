using System;
using System.Reflection;
using GameHost;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;

namespace Tests.EndToEnd.Modes
{
    /// <summary>
    /// The HUD scenes of the battle, replay and player view contexts, which the host does not build yet (they belong beside
    /// MainHud in host/Scenes.cs): the menu on the scene's root, the root as the HUD the menu destroys on exit, and the
    /// notice the scene file sends when started.
    /// </summary>
    internal static class ModeScenes
    {
        private static bool registered;

        public static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            Hud<PlayerViewMenu>("PlayerViewHud", "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED", (pMenu, pRoot) => { });
            Hud<BattleMenu>("BattleHud", "JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED", (pMenu, pRoot) => { pMenu.HUDRoot = pRoot; Placeholders.Add<DeployUnitItem>(pMenu.DeployUnitPrefab); });
            Hud<ReplayMenu>("Replay", "JALVEDOR.NC.Context.BattleReplayContext.MENU_LOADED",
                (pMenu, pRoot) => typeof(ReplayMenu).GetField("hudRoot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pMenu, pRoot));
        }

        private static void Hud<T>(string pScene, string pLoadedKey, Action<T, GameObject> pWire) where T : Component
        {
            EngineLoop.RegisterScene(pScene, () =>
            {
                GameObject root = Placeholders.Root(pScene);
                pWire(Placeholders.Add<T>(root), root);
                NotificationSender sender = root.AddComponent<NotificationSender>();
                sender.notificationToSend = pLoadedKey;
                sender.parameter = NotificationSender.Parameter.GameObject;
                sender.moment = NotificationSender.Moment.Start;
                root.SetActive(true);
            });
        }
    }
}
