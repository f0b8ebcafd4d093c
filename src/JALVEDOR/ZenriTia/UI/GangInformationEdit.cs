/*
 * Panel for editing the gang's flag, name, notice and required value, opened by GangInformation
 * with the current values. Each change to the requirement input is clamped in place. Confirming
 * sends an edit request and then closes the panel. Both close paths hide the panel and invoke
 * CloseCallback so the caller can show its own widgets again.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangInformationEdit : MonoBehaviour
    {
        /// <summary>
        /// Upper bound for the requirement field, applied together with the player's own Might.
        /// </summary>
        private const int MAX_REPUATION_REQUIREMENT = 150000;
        [SerializeField]
        private UISprite GangFlag;

        [SerializeField]
        private UIInput NameInput;

        [SerializeField]
        private UIInput NoticeInput;

        [SerializeField]
        private UIInput RequiredRepInput;

        public System.Action CloseCallback;

        #region Functions

        private void Awake()
        {
            // Registered once in Awake and removed in OnDestroy.
            EventDelegate.Add(RequiredRepInput.onChange, OnRequiredRepInputChange);
        }

        public void Open(string pGangFlagSpritename, string pGangName, string pNotice, int pRequirement)
        {
            GangFlag.spriteName = pGangFlagSpritename;
            NameInput.value = pGangName;
            NoticeInput.value = pNotice;
            RequiredRepInput.value = pRequirement.ToString();

            UIUtil.SetActive(this.gameObject, true);
        }

        private void OnRequiredRepInputChange()
        {
            int value = 0;
            // The allowed maximum is the lower of the player's Might and the constant. Might 80000
            // caps the field at 80000, and Might 200000 caps it at 150000.
            int maxRepReq = (int)DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.Might;
            int clampedMaxRepReq = Mathf.Min(maxRepReq, MAX_REPUATION_REQUIREMENT);
            // An empty field is left as it is so the user can clear it while typing. Values above
            // the cap are replaced by the cap, and values below zero are replaced by 0.
            if (int.TryParse(RequiredRepInput.value, out value))
            {
                if (value > clampedMaxRepReq)
                {
                    RequiredRepInput.value = clampedMaxRepReq.ToString();
                }
                else if (value < 0)
                {
                    RequiredRepInput.value = "0";
                }
            }
            else if (!string.IsNullOrEmpty(RequiredRepInput.value))
            {
                // Non-empty string, not a number
                RequiredRepInput.value = "0";
            }
        }

        public void OnEditConfirm()
        {
            // The request carries the requirement, the stored icon ID and the notice text.
            int flag = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData").Data.PlayerGangInfo.IconID;
            int requirement;
            // An empty or unparsable field sends 0, because TryParse sets its out value to 0 on
            // failure.
            int.TryParse(RequiredRepInput.value, out requirement);
            NotificationCenter.Instance.Notify<int, int, string>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_EDIT", requirement, flag, NoticeInput.value);
            
            Close();
        }

        public void OnBackButton()
        {
            Close();
        }

        private void Close()
        {
            // The panel is hidden before the callback runs, so the caller's widgets become visible
            // after this panel is gone.
            UIUtil.SetActive(this.gameObject, false);

            if (CloseCallback != null)
                CloseCallback();
        }

        private void OnDestroy()
        {
            CloseCallback = null;
            EventDelegate.Remove(RequiredRepInput.onChange, OnRequiredRepInputChange);
        }

        #endregion
    }
}
