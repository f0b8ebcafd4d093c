/*
 * Sets up enough engine to show a window: a reset loop, a SingletonHolder, loaded game data and a
 * WindowManager with a plain overlay. It registers a scene that builds the InfoPopup from
 * placeholders. Opening the reputation window loads that scene, and the test steps frames until
 * the popup is active. It checks the popup's texts and the dialog count, then presses the close
 * button and checks that one exit notice fired and the popup is gone. The Engine collection stops
 * xUnit from running this alongside other tests in that collection.
 */
using System.Reflection;
using GameHost;
using JALVEDOR.UI;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.UI
{
    /// <summary>A window opens through WindowManager from its scene and its close button takes it down again.</summary>
    [Collection("Engine")]
    public class UIScreensTests
    {
        [Fact]
        public void InfoPopupOpensThroughWindowManagerAndClosesFromItsFrame()
        {
            EngineLoop.Reset();
            new GameObject("SingletonHolder").AddComponent<JALVEDOR.Singleton.SingletonHolder>();
            // The overlay runs its callback on MonoBehaviourUtility, whose last instance Reset destroyed.
            typeof(MonoBehaviourUtility).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GameData.Instance.LoadAsynchronous();
            WindowManager.Init(new SimpleGameplayOverlay(), 0);
            InfoPopup popup = null;
            // The builder stores the created component in popup, which is how the test reaches the
            // window once the scene has loaded.
            EngineLoop.RegisterScene("InfoPopup", () =>
            {
                GameObject root = Placeholders.Root("InfoPopup");
                root.AddComponent<Camera>();
                root.AddComponent<UICamera>();
                popup = Placeholders.Add<InfoPopup>(root);
                root.SetActive(true);
            });
            int exits = 0;
            JALVEDOR.NC.NotifyDelegate onExit = () => exits++;
            JALVEDOR.NC.NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", onExit);

            InfoPopup.OpenReputationWindow();
            // RunUntil steps at most 20 frames of 0.02 seconds and returns false if the popup
            // never becomes active, so the test fails instead of hanging.
            Assert.True(EngineLoop.RunUntil(() => popup != null && popup.gameObject.activeInHierarchy, 20, 0.02f));
            Assert.Equal("Might", popup.PopupFrame.TitleLabel.text);
            Assert.Equal("Might is the fighting power of your base and army.", popup.ContentsLabel.text);
            Assert.Equal(1, WindowManager.Instance.GetLoadedDialogsCount());

            popup.PopupFrame.OnCloseButton();
            // Closing takes a few frames, so three are run before the exit notice and the dialog
            // count are checked.
            EngineLoop.RunFrames(3, 0.02f);
            Assert.Equal(1, exits);
            Assert.Equal(0, WindowManager.Instance.GetLoadedDialogsCount());
            // Unity's overloaded equality reports a destroyed component as null even though the
            // variable still holds its reference.
            Assert.True(popup == null);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT", onExit);
        }
    }
}
