using UnityEngine;
using JALVEDOR.UI;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.UI
{
    //window for sopcial web view
    public class WebViewSection : Subsection
    {
        //WINDOW_SCENE_NAME is the prefab name and window scene name
        private const string WINDOW_SCENE_NAME = "WebView";
        /// <summary>
        /// These keys link OpenWindow to SetupDialog, so both sides must use the same strings.
        /// </summary>
        private const string PARAM_WEB_URL = "WebViewPARAM_WEB_URL";
        private const string PARAM_WEB_TITLE = "WebViewPARAM_WEB_TITLE";

        private string LoadUrlAddress;

        //UNIWEB view component object
        public UniWebView WebObject;

        //web view size, to ensure the size of this ugly white view +_+
        public Transform[] WebLimit;
        /// <summary>
        /// These are pixel insets from each screen edge. WebLimit must hold the top, bottom, left
        /// and right markers in that order.
        /// </summary>
        private int TopPoint;
        private int BottomPoint;
        private int LeftPoint;
        private int RightPoint;

        //main window camera, for compute the web view rect
        public Camera pCamera;

        //title in header bar
        public UILabel labelTitle;
        public string TitleString;

        //pop window, setup pass paramiter
        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            // Both keys must be present, because the indexer throws on a missing key and a
            // non-string value fails the cast.
            LoadUrlAddress = (string)parameters[PARAM_WEB_URL];
            TitleString = (string)parameters[PARAM_WEB_TITLE];
            // The fields are assigned before the base setup so they already hold values when Start
            // reads them.
            base.SetupDialog(parameters, onSetupDone);
        }

        //call this function to show the web view window
        public static void OpenWindow(string pUrl,string pTitle)
        {
            var DialogData = new Dictionary<string, object>();
            DialogData[PARAM_WEB_URL] = pUrl;
            DialogData[PARAM_WEB_TITLE] = pTitle;
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), DialogData, null);
        }

        //go back button call
        public void BackButtonGetPress()
        {
            WindowManager.Instance.PopDialog();

        }

        //unity function
        public override void Awake()
        {
            base.Awake();
        }

        void OnDestroy()
        {
        }

        //setup web view
        void Start()
        {
            //title
            labelTitle.text = TitleString;

            //web view size
            TopPoint = Screen.height - (int)(pCamera.WorldToScreenPoint(WebLimit[0].position).y);
            // Screen y grows upward, so the top inset is measured down from Screen.height while
            // the bottom inset is the raw y. For example, height 1920 with the top marker at y
            // 1800 gives a top inset of 120.
            BottomPoint = (int)(pCamera.WorldToScreenPoint(WebLimit[1].position).y);
            LeftPoint = (int)(pCamera.WorldToScreenPoint(WebLimit[2].position).x);
            RightPoint = Screen.width - (int)(pCamera.WorldToScreenPoint(WebLimit[3].position).x);

            //call load page
            LoadUrl(LoadUrlAddress);
        }

        //load new page, for not created webview
        void LoadUrl(string pstring)
        {
            //add http prefix
            if (!pstring.Contains("http"))
            {
                pstring = "http://" + pstring;
            }

            //for debug
            SopDebugLog.Log(TopPoint.ToString() + BottomPoint.ToString() + LeftPoint.ToString() + RightPoint.ToString());

            //create webview object
            if (WebObject == null)
            {
                // An assigned component is reused, and one is added only when the field is empty.
                WebObject = gameObject.AddComponent<UniWebView>();
            }

            //set webview rect
            WebObject.insets = new UniWebViewEdgeInsets(TopPoint, LeftPoint, BottomPoint, RightPoint);

            //set webview url
            WebObject.url = pstring;

            //start load webview
            WebObject.Load();
        }

        private void DebugLog(string pStr)
        {
            SopDebugLog.Log(pStr);
        }
    }
}
