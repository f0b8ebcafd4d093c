/*
 * Pops up a dialog that sets its frame title from a fixed text entry. Each of its two buttons
 * opens an offer wall through the SopManager singleton and then closes the dialog. OpenWindow
 * pushes the scene by name with an empty parameter dictionary and no callback. When the window
 * manager later calls SetupDialog, the title is set before the base setup runs.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.SOP;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class FreeGoldPopup : PopupWindowSceneController
    {
        private const string WINDOW_SCENE_NAME = "FreeGold";

        public PromptBackWindow PopupFrame;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            PopupFrame.SetTitle( TextHelper.GetText(34050) );

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            WindowManager.Instance.PushDialog( WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null );
        }

        public void OnButtonTapjoy()
        {
            SopManager.Instance.LaunchTapjoyOfferWall();

            WindowManager.Instance.PopDialog();
        }

        public void OnButtonTapcash()
        {
            SopManager.Instance.LaunchTapcashOfferWall();

            WindowManager.Instance.PopDialog();
        }
    }
}
