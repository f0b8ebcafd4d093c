/*
 * Runs a single popup that shows a requirement violation message with an OK button. Awake hides
 * the panel and registers the component as the static instance. OpenWindow then fills the labels,
 * stores the callback, shows the panel and disables finger gesture input, while CloseWindow
 * restores the input and hides the panel. OpenWindow needs Awake to have run first, which
 * IsInstanceReady reports.
 */
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class MinimumRequirementsViolatedPopup : MonoBehaviour
	{
		const int OKAY_TEXT_ID = 1;
		const int NOTICE_TEXT_ID = 68;
		
		public UIPanel popupPanel;
		public UILabel labelContent;
		public UILabel labelButtonOk;
		public UILabel labelHeader;
		
		public UIButton okButton;
		
		/// <summary>
		/// Replaced on every OpenWindow and never cleared by CloseWindow.
		/// </summary>
		Action okButtonClick;
		
		static MinimumRequirementsViolatedPopup instance;

        public static void OpenWindow(string violation, Action pOkClickCallback)
		{
			// Reopening an open popup closes it first, so the new message and callback replace the
			// old ones.
			if (IsActive())
			{
				CloseWindow();
			}
			
			instance.okButtonClick = pOkClickCallback;
			
			instance.labelContent.text = violation;
			instance.labelButtonOk.text = TextHelper.GetText(OKAY_TEXT_ID);
			instance.labelHeader.text = TextHelper.GetText(NOTICE_TEXT_ID);
			
			
			NGUITools.SetActive(instance.popupPanel.gameObject, true);
			FingerGesturesController.Instance.enabled = false;
		}

        public static void CloseWindow()
		{
			if (instance != null)
			{
				FingerGesturesController.Instance.enabled = true;
				NGUITools.SetActive(instance.popupPanel.gameObject, false);
			}
		}

        public static bool IsInstanceReady()
        {
            return instance != null;
        }
		
		public static bool IsActive()
		{
			if (instance != null)
			{
				return instance.popupPanel.gameObject.activeSelf;
			}
			
			return false;
		}
		
		void Awake()
		{
			NGUITools.SetActive(popupPanel.gameObject, false);
			// The most recently awakened popup becomes the instance used by every static method.
			instance = this;
		}

        /// <summary>
        /// Clicking OK only runs the callback; the popup stays open unless the callback calls
        /// CloseWindow.
        /// </summary>
        public void OnOkButtonClick()
		{
			if (this.okButtonClick != null)
			{
                this.okButtonClick();
			}
		}
	}
}
