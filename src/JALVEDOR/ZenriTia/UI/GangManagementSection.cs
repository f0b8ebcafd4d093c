/*
 * Dialog section that hosts the gang management tabs: info, donation, study and member
 * applications. OpenWindowToTab pushes the scene with the wanted tab stored in a parameter
 * dictionary. SetupDialog reads the tab back, subscribes to the applicant-list and
 * process-applicant responses, requests the applicant list, and keeps every tab hidden until the
 * show animation finishes. Tab buttons record the current tab and activate only the matching entry
 * in Tabs. The applicant badge shows the count from the latest applicant-list response, and
 * OnDestroy removes both listeners.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.GA;
using JALVEDOR.ZenriTia;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    using GangManagementTabType = GangManagementSection.GangManagementTabType;

    public class GangManagementSection : Subsection
    {    
        /// <summary>
        /// A tab set up in the Inspector: a tab type with its foreground, background and content
        /// root. Exactly one of the foreground and background is active at any time.
        /// </summary>
        [System.Serializable]
        private class GangManagementTab
        {
            [SerializeField]
            private GangManagementTabType TabType;

            [SerializeField]
            private GameObject TabForeGround;

            [SerializeField]
            private GameObject TabBackGround;

            [SerializeField]
            private GameObject TabRoot;

            /// <summary>
            /// The tab becomes active only when the types match, so passing None deactivates every
            /// tab.
            /// </summary>
            public void SetTo(GangManagementTabType pTabType)
            {
                Set(pTabType == TabType);
            }

            private void Set(bool pIsActive)
            {
                UIUtil.SetActive(TabForeGround, pIsActive);
                UIUtil.SetActive(TabBackGround, !pIsActive);
                UIUtil.SetActive(TabRoot, pIsActive);
            }
        }

        /// <summary>
        /// None is used when no tab should show, both during setup and after the hide animation.
        /// </summary>
        public enum GangManagementTabType
        {
            None,
            GuildInfo,
            Donation,
            Study,
            MemberApplications
        }

        #region Loading

        private const string WINDOW_SCENE_NAME = "GangManagement";

        #endregion

        #region Params
        /// <summary>
        /// OpenWindowToTab stores the tab type under this key and SetupDialog reads it back. If the
        /// key is missing, the dictionary indexer throws, and the cast there expects a boxed
        /// GangManagementTabType.
        /// </summary>
        private const string PARAM_TAB = "__param_tab__";
        [SerializeField]
        private GangManagementTab[] Tabs;

        [SerializeField]
        private GameObject AppllicantsCount;

        [SerializeField]
        private UILabel AppllicantsCountLabel;
        #endregion

        #region Functions

        /// <summary>
        /// The tab to show after the show animation. Each tab button updates it.
        /// </summary>
        GangManagementTabType currentTabType;

        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            currentTabType = (GangManagementTabType)parameters[PARAM_TAB];

            // Hides the badge until the applicant-list response arrives.
            SetApplicantCount(0);

            NotificationCenter.Instance.AddListener<GangSharedData.GangApplicantList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", GetApplicationData);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_PROCESS_APPLICANT", OnAcceptMember);
			// The listeners are added before this request is sent, so the response is not missed.
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", 0);

            // All tabs stay hidden while the show animation plays. ShowAnimationFinished then
            // opens currentTabType.
            SetToTab(GangManagementTabType.None);
            SetTitle();

            // The base setup runs only after the listeners and the request are in place.
            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow()
        {
            OpenWindowToTab(GangManagementTabType.GuildInfo);
        }

        public static void OpenWindowToTab(GangManagementTabType pType)
        {
            var param = new Dictionary<string, object>();
            param.Add(PARAM_TAB, pType);
            // The tab type is boxed into the dictionary and travels with the pushed dialog to
            // SetupDialog.
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), param);
        }

        protected override void ShowAnimationFinished()
        {
            SetToTab(currentTabType);
        }

        protected override void HideAnimationFinished()
        {
            SetToTab(GangManagementTabType.None);
        }

        public void GuildInfoPressed()
        {
            currentTabType = GangManagementTabType.GuildInfo;
            SetToTab(currentTabType);
        }

        public void DonationPressed()
        {
            currentTabType = GangManagementTabType.Donation;
            SetToTab(currentTabType);
        }

        public void StudyPressed()
        {
            currentTabType = GangManagementTabType.Study;
            SetToTab(currentTabType);
        }

        public void ApplicationsPressed()
        {
            currentTabType = GangManagementTabType.MemberApplications;
            SetToTab(currentTabType);
        }

        public void SearchButtonPress()
        {
            GangSearchSection.OpenWindow();
        }

        private void SetToTab(GangManagementTabType pType)
        {
            for (int i = 0; i < Tabs.Length; i++)
                Tabs[i].SetTo(pType);
        }

        private void SetApplicantCount(int pCount)
        {
            AppllicantsCountLabel.text = pCount.ToString();
            // The label is always written, but the badge is shown only when the count is positive.
            UIUtil.SetActive(AppllicantsCount, pCount > 0);
        }

		private void GetApplicationData(GangSharedData.GangApplicantList pList)
        {
            SetApplicantCount(pList.ApplicantsCount);
        }

		/// <summary>
		/// Shows an error message for the vice-leader-full and member-full codes. Every other code
		/// shows nothing here.
		/// </summary>
		private void OnAcceptMember(int pErrorCode)
		{			
			switch (pErrorCode)
			{
				case (int)GangErrorCode.VicePresidentFull:
					OverScreenText.Push(TextHelper.GetText(36140), OverScreenText.Intention.Error);
					break;
				case (int)GangErrorCode.MemberFull:
					OverScreenText.Push(TextHelper.GetText(36139), OverScreenText.Intention.Error);
					break;
				default:
					break;
			}
		}
		
        void OnDestroy()
        {
			NotificationCenter.Instance.RemoveListener<GangSharedData.GangApplicantList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", GetApplicationData);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_PROCESS_APPLICANT", OnAcceptMember);
        }
        #endregion
    }
}
