using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.UI
{
    public class GeneralStartupMessagePopup : MonoBehaviour
    {
        public UIPanel popupPanel;
        public UILabel labelContent;
        public UILabel labelButtonOk;
        public UILabel labelHeader;
        public UIButton okButton;

        private System.Func<bool> okButtonClick;

        private const int OKAY_TEXT_ID = 1;
        private const int NOTICE_TEXT_ID = 68;
        private static GeneralStartupMessagePopup instance;

        #region open close window funtion

        /// <summary>
        /// One queued startup message; the callback decides whether OK closes it.
        /// </summary>
        private struct PopupData
        {
            public string content;
            public string title;
            public string button;
            public System.Func<bool> buttonClickedCallback;
        }

        /// <summary>
        /// Index 0 is always the message being shown; ShowNextPopup removes it and shows the next.
        /// </summary>
        static private List <PopupData> popupDataQueue = new List<PopupData>();

        /// <summary>
        /// With pOverrideCurrentWindow the new message goes to index 0 and replaces the visible
        /// one, which stays queued behind it and reappears once the new one is dismissed.
        /// </summary>
        public static void OpenWindow(string pContent, string pTitle, string pButton, System.Func<bool> pOkClickCallback, bool pOverrideCurrentWindow)
        {
            PopupData newData = new PopupData();
            newData.title = pTitle;
            newData.content = pContent;
            newData.button = pButton;
            newData.buttonClickedCallback = pOkClickCallback;

            //Should the new data override the currently active popup?
            if(pOverrideCurrentWindow)
                popupDataQueue.Insert(0, newData);
            else
                popupDataQueue.Add(newData);

            //Is there an active popup window or should this new one override it?
            if(!IsActive() || pOverrideCurrentWindow)
                UpdateCurrentPopup();
        }

        public static void OpenWindow(string pContent, System.Func<bool> pOkClickCallback)
        {
            OpenWindow( 
                pContent, 
                TextHelper.GetText(NOTICE_TEXT_ID),
                TextHelper.GetText(OKAY_TEXT_ID),
                pOkClickCallback, 
                false); //This is a regular popup, so new ones shouldn't override the currently active one.
        }

        /// <summary>
        /// Reads instance without a null check, so opening a popup before Awake has run throws;
        /// check IsInstanceReady first.
        /// </summary>
        static void UpdateCurrentPopup()
        {
            PopupData popupData = popupDataQueue[0];

            instance.okButtonClick = popupData.buttonClickedCallback;
            instance.labelContent.text = popupData.content;
            instance.labelButtonOk.text = popupData.button;
            instance.labelHeader.text = popupData.title;
            NGUITools.SetActive(instance.popupPanel.gameObject, true);
        }

        //Shows the next popup window in the stack.
        //  Deactivates the active popup window if there are no remaining popups to show.
        static void ShowNextPopup()
        {
            popupDataQueue.RemoveAt(0);

            if(popupDataQueue.Count > 0)
                UpdateCurrentPopup();
            else
            {
                FingerGesturesController.Instance.enabled = true; //Restore the input on fingers
                NGUITools.SetActive(instance.popupPanel.gameObject, false);
            }
        }

        static void CloseWindow()
        {
            if(instance != null) //If we haven't cleared our static reference from the last level, make sure it's still good to close.
            {
                FingerGesturesController.Instance.enabled = true; //Restore the input on fingers
                NGUITools.SetActive(instance.popupPanel.gameObject, false);
            }
        }

        public static bool IsInstanceReady()
        {
            return (instance != null) ? true : false;
        }

        public static bool IsActive()
        {
            // False when no instance exists yet, so the first OpenWindow call will try to show the
            // popup at once.
            return (instance != null) ? instance.popupPanel.gameObject.activeSelf : false;
        }
        #endregion

        private void Awake()
        {
            NGUITools.SetActive(popupPanel.gameObject, false);
            // Deactivating in Awake means the panel starts hidden even if it was saved active in
            // the scene.
            instance = this;
        }

        /// <summary>
        /// A callback that returns false keeps the current message on screen and the queue
        /// unchanged.
        /// </summary>
        public void OnOkButtonClick()
        {
            bool shouldCloseWindow = true;

            if(okButtonClick != null)
                shouldCloseWindow = okButtonClick.Invoke();

            if(shouldCloseWindow)
                ShowNextPopup();
        }
    }
}
