using GameHost;
using UnityEngine;

namespace Tests.EndToEnd.Modes
{
    /// <summary>
    /// The HUD scene of the player view, which the host does not build yet: the menu and the notice its scene file sends
    /// when loaded (belongs beside MainHud in host/Scenes.cs).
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
            EngineLoop.RegisterScene("PlayerViewHud", () =>
            {
                GameObject root = Placeholders.Root("PlayerViewHud");
                Placeholders.Add<PlayerViewMenu>(root);
                NotificationSender sender = root.AddComponent<NotificationSender>();
                sender.notificationToSend = "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED";
                sender.parameter = NotificationSender.Parameter.GameObject;
                sender.moment = NotificationSender.Moment.Start;
                root.SetActive(true);
            });
        }
    }
}
