/*
 * Shows a badge with the count of new battle reports. It updates when the shared battle report
 * data raises its change event. When the count is zero, the badge icon is hidden and the label
 * cleared. The subscription is made in Start and removed in OnDestroy, and nothing is drawn from
 * the data until the first change event.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    public class NewReportsScript : MonoBehaviour
    {
        [SerializeField]
        private GameObject BackingIcon;

        [SerializeField]
        private UILabel CountLabel;

        DataContainer<BattleReportData> battleReportDataContainer;

        void Start()
        {
            battleReportDataContainer = DataCenter.Instance.GetData<BattleReportData>("JALVEDOR.SharedData.BattleReportData");
            battleReportDataContainer.OnDataChanged += OnBattleReportDataGetChanged;
        }

        void OnBattleReportDataGetChanged(BattleReportData pBattleReportData)
        {
            // The count is read twice; the badge shows only when it is above zero.
            if (pBattleReportData.GetNewMailCount() > 0)
            {
                NGUITools.SetActive(BackingIcon, true);
                CountLabel.text = pBattleReportData.GetNewMailCount().ToString();
            }
            else
            {
                NGUITools.SetActive(BackingIcon, false);
                CountLabel.text = string.Empty;
            }
        }

        public void Hide()
        {
            // Deactivates this badge's whole object, not only the icon.
            NGUITools.SetActive(this.gameObject, false);
        }

        void OnDestroy()
        {
            battleReportDataContainer.OnDataChanged -= OnBattleReportDataGetChanged;
        }
    }
}
