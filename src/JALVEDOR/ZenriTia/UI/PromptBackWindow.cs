/*
 * Frame shared by popups that sets their title label. Its close button broadcasts a popup-exit
 * notification and then pops the top dialog.
 */
using UnityEngine;
using JALVEDOR;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class PromptBackWindow : MonoBehaviour
    {
        public UILabel TitleLabel;

        public void SetTitle(string pTitle)
        {
            TitleLabel.text = pTitle;
        }

        public void OnCloseButton()
        {
            JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.POPUP_EXIT");

            WindowManager.Instance.PopDialog();
        }
    }
}
