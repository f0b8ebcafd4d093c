/*
 * Manages the gang applicant list and one row per applicant. When GangApplicants is enabled it
 * asks for applicant page 0 by notification. It fills its rows when GANG_RESP_APPLICANT_LIST
 * arrives. Each row's Accept or Reject button sends a notification with the applicant's ID.
 * GangApplicants also listens for those notifications and records the ID, so a decided applicant's
 * buttons stay disabled when the list is redrawn. Each row decides whether to show the buttons
 * from the local player's gang job in the shared gang data.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// One applicant row: name, reputation, and Accept/Reject buttons that appear only when the
    /// local player's job is Leader, ViceLeader or Elite.
    /// </summary>
    public class GangApplicantItem : MonoBehaviour
    {
        [SerializeField]
        UILabel NameLabel;
        [SerializeField]
        UILabel ReputationLabel;
        [SerializeField]
        UISprite AcceptButton;
        [SerializeField]
        UISprite RejectButton;

        /// <summary>
        /// Set by SetData and sent as the payload of the accept and reject notifications.
        /// </summary>
        long playerID;
        /// <summary>
        /// Cached by OnGangDataChange and read only in SetData, so a job change shows on the
        /// buttons only after the next SetData call.
        /// </summary>
        bool hasAdmissionPower;
        DataContainer<GangSharedData> GangDataContainer;

        /// <summary>
        /// The null check subscribes once, so repeated SetData calls add no duplicate handlers. The
        /// immediate OnGangDataChange call fills hasAdmissionPower before SetData first reads it.
        /// </summary>
        void Setup()
        {
            if (GangDataContainer == null)
            {   // Setup
                GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
                GangDataContainer.OnDataChanged += OnGangDataChange;
                OnGangDataChange(GangDataContainer.Data);
            }
        }

        public void SetData(long pID, string pName, int pReputation, bool hasBeenProcessed)
        {
            // Setup has to run before the hasAdmissionPower check below, or the first row would
            // read the default false.
            Setup();
            playerID = pID;
            NameLabel.text = pName;
            // "N0" adds group separators in the current culture, e.g. 1234567 becomes "1,234,567".
            ReputationLabel.text = pReputation.ToString("N0");
            SetSortableName(playerID);

            if (hasAdmissionPower == true)
            {
                UIUtil.SetActive(AcceptButton.gameObject, true);
                UIUtil.SetActive(RejectButton.gameObject, true);
                // An applicant who has already been decided keeps visible buttons, but they are
                // disabled.
                UIUtil.SetButtonEnabled(AcceptButton, !hasBeenProcessed);
                UIUtil.SetButtonEnabled(RejectButton, !hasBeenProcessed);
            }
            else
            {
                UIUtil.SetActive(AcceptButton.gameObject, false);
                UIUtil.SetActive(RejectButton.gameObject, false);
            }
        }

        void SetSortableName(long pID)
        {
            // "D9" zero-pads to nine digits, e.g. 42 becomes "item_000000042", so alphabetical
            // order of row names matches numeric order for IDs of up to nine digits.
            gameObject.name = "item_" + pID.ToString("D9");
        }

        public void OnBodyClicked()
        {
        }

        public void OnAcceptClicked()
        {
            // GangApplicants.OnDecide hears this same notification and marks playerID as
            // processed.
            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_ACCEPT", playerID);
        }

        public void OnRejectClicked()
        {
            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_REJECT", playerID);
        }

        void OnGangDataChange(GangSharedData pData)
        {
            // The job is stored as a number and cast to the enum before the comparison.
            GangSharedData.GangJob PlayerGangJob = (GangSharedData.GangJob)pData.PlayerGangMemberInfo.Job;
            hasAdmissionPower = PlayerGangJob ==
                GangSharedData.GangJob.Leader ||
                PlayerGangJob == GangSharedData.GangJob.ViceLeader ||
                PlayerGangJob == GangSharedData.GangJob.Elite;
        }

        void OnDestroy()
        {
            // Setup runs only from SetData, so the container can still be null if the row was
            // never filled.
            if (GangDataContainer != null)
            {
                GangDataContainer.OnDataChanged -= OnGangDataChange;
            }
        }
    }

    /// <summary>
    /// 控制幫會其他成員列表
    /// </summary>
    public class GangApplicants : MonoBehaviour
    {
        [SerializeField]
        UIPageController PageController;

        /// <summary>
        /// Row components reused by index across pages: row i shows applicant i of the current
        /// page.
        /// </summary>
        List<GangApplicantItem> GangApplicantItemList = new List<GangApplicantItem>();
        [SerializeField]
        GameObject GangApplicantItemPrefab;
        [SerializeField]
        UIScrollView ItemScrollView;
        [SerializeField]
        UIGrid ItemRoot;

        /// <summary>
        /// IDs accepted or rejected while this component exists. It is never cleared, so a decision
        /// stays marked across page changes and re-enables.
        /// </summary>
        List<long> processedApplicants = new List<long>();

        void Awake()
        {
            // The listeners registered in Awake stay active while the panel is disabled and are
            // removed only in OnDestroy.
            PageController.pageChangeCallback = OnPageChange;

            NotificationCenter.Instance.AddListener<GangSharedData.GangApplicantList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", SetMemberItems);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_ACCEPT", OnDecide);
            NotificationCenter.Instance.AddListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_REJECT", OnDecide);
        }

        void OnEnable()
        {
            // Shows an empty page state until the response sets the real page and page count.
            PageController.SetUIToPage(0, 0);
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", 0);
        }

        /// <summary>
        /// The page controller counts pages from 1 and the request counts from 0, e.g. UI page 3
        /// requests page 2.
        /// </summary>
        void OnPageChange(int pPage)
        {
            // Request for member data
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", pPage - 1);
        }

        /// <summary>
        /// 設置畫面
        /// </summary>
        /// <param name="pList"></param>
        private void SetMemberItems(GangSharedData.GangApplicantList pList)
        {
            UIUtil.TrimList<GangApplicantItem>(GangApplicantItemList, pList.ApplicantInfos.Count);

            GangApplicantItem _item;
            GangSharedData.GangApplicantInfo _data;
            for (int i = 0; i < pList.ApplicantInfos.Count; i++)
            {
                _data = pList.ApplicantInfos[i];
                _item = UIUtil.GetItem<GangApplicantItem>(GangApplicantItemList, i, ItemRoot.gameObject, GangApplicantItemPrefab);
                // The processed flag makes rows for applicants already decided in this session
                // show disabled buttons.
                _item.SetData(_data.UserID, _data.Name, _data.BattlePower, processedApplicants.Contains(_data.UserID));
            }

            ItemRoot.Reposition();
            ItemScrollView.ResetPosition();

            // Ceiling division by a page size of 10: 25 applicants give 34/10 = 3 pages, 20 give
            // 2, and 0 give 0.
            int _maxPages = (pList.ApplicantsCount + 9) / 10;
            // PageId counts from 0 and the controller counts from 1, so PageId 0 shows as page 1.
            PageController.SetUIToPage(pList.PageId + 1, _maxPages);
            PageController.PageDataReceived();
        }

        void OnDecide(long pApplicantID)
        {
            processedApplicants.Add(pApplicantID);
        }

        void OnDestroy()
        {
            PageController.pageChangeCallback = null;

            NotificationCenter.Instance.RemoveListener<GangSharedData.GangApplicantList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_APPLICANT_LIST", SetMemberItems);
            NotificationCenter.Instance.RemoveListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_ACCEPT", OnDecide);
            NotificationCenter.Instance.RemoveListener<long>("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_REJECT", OnDecide);
        }
    }
}
