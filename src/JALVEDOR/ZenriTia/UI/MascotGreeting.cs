/*
 * Shows a greeting text dialog. Tapping it either runs a caller-supplied action or, when none was
 * given, pops the dialog. OpenWindow stores the text and the optional callback in the parameter
 * dictionary. SetupDialog copies them into the label and clickCallback before the base setup runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class MascotGreeting : PopupWindowSceneController
    {
        private const string WINDOW_SCENE_NAME = "MascotGreeting";

        private const string PARAM_GREETING_CONTENTS = "__greeting_contents__";
        private const string PARAM_GREETING_CALLBACK = "__greeting_callback__";

        [SerializeField]
        private UILabel ContentsLabel;

        private Action clickCallback;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            ContentsLabel.text = (string) parameters[PARAM_GREETING_CONTENTS];
            // OpenWindow always writes this key, even when pCallback is null, so the lookup
            // succeeds. Casting a null object to Action gives null, which sends GreetingClicked
            // down its pop branch.
            clickCallback = (Action) parameters[PARAM_GREETING_CALLBACK];

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow(string pContents, Action pCallback = null)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_GREETING_CONTENTS] = pContents;
            parameters[PARAM_GREETING_CALLBACK] = pCallback;

            WindowManager.Instance.PushDialog( WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null );
        }

        public void GreetingClicked()
        {
            // When a callback is set, the dialog is not popped here, so closing it is left to the
            // callback.
            if(clickCallback != null)
            {
                clickCallback();
            }
            else
            {
                WindowManager.Instance.PopDialog();
            }
        }
    }
}
