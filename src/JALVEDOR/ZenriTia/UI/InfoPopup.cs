/*
 * Shows a generic dialog with a title and a body. OpenWindow packs both strings into a parameter
 * dictionary under two private keys and pushes the scene. SetupDialog reads them back into the
 * frame title and the contents label before the base setup runs. The two shortcut openers only
 * choose fixed text entries for the title and body.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class InfoPopup : PopupWindowSceneController
    {
        private const string WINDOW_SCENE_NAME = "InfoPopup";

        private const string PARAM_INFO_TITLE = "__info_title__";
        private const string PARAM_INFO_CONTENTS = "__info_contents__";

        public PromptBackWindow PopupFrame;
        public UILabel ContentsLabel;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            // Both keys must be in the dictionary, or the indexer throws KeyNotFoundException.
            // OpenWindow always writes both keys, possibly with null values, and a null cast to
            // string is simply null.
            PopupFrame.SetTitle( (string) parameters[PARAM_INFO_TITLE] );
            ContentsLabel.text = (string) parameters[PARAM_INFO_CONTENTS];

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow(string pTitle, string pContents)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_INFO_TITLE] = pTitle;
            parameters[PARAM_INFO_CONTENTS] = pContents;

            WindowManager.Instance.PushDialog( WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null );
        }

        public static void OpenReputationWindow()
        {
            InfoPopup.OpenWindow( TextHelper.GetText(164), TextHelper.GetText(117) );
        }

        public static void OpenStreetCredWindow()
        {
            InfoPopup.OpenWindow( TextHelper.GetText(23), TextHelper.GetText(116) );
        }
    }
}
