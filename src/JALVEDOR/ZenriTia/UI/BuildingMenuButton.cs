/*
 * Configures a menu button as either a row level-up button or a rotate button. Each setter sets
 * the icon and value display through SetUI, then stores a callback that NGUI's OnClick message
 * runs. Until a setter has been called, clicks do nothing.
 */
using UnityEngine;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
    public class BuildingMenuButton : MonoBehaviour
    {
        // Constants
        private const string LEVEL_UP_ICON = "button_menu_levelup";
        private const string ROTATE_ROW_ICON = "button_menu_rotate";
        private const string MONEY_VALUE_ICON = "icon_cash";

        // Attributes
        private OnClickCallback callback; // set whatever method to call according to the type
        public UILabel ValueLabel;
        public UISprite ValueSprite;
        public UISprite ButtonSprite;

        // Public Function
        private void SetUI(string pIconSpriteName)
        {
            SetUI(pIconSpriteName, string.Empty, string.Empty);
        }

        private void SetUI(string pIconSpriteName, string pValueString, string pValueSpriteName)
        {
            ValueLabel.text = pValueString;
            ButtonSprite.spriteName = pIconSpriteName;

            // An empty value sprite name hides the value sprite, so the rotate button shows only
            // its icon and a blank label.
            if (pValueSpriteName == string.Empty)
            {
                NGUITools.SetActive(ValueSprite.gameObject, false);
            }
            else
            {
                ValueSprite.spriteName = pValueSpriteName;
                NGUITools.SetActive(ValueSprite.gameObject, true);
            }
        }

        private void OnClick()
        {
            if (callback != null)
            {
                callback();
            }
        }

        private delegate void OnClickCallback();

        public void SetToRowLevelUp(int amount)
        {
            // N0 adds group separators and drops decimals, for example 12500 becomes "12,500"
            // under en-US culture.
            SetUI(LEVEL_UP_ICON, amount.ToString("N0"), MONEY_VALUE_ICON);
            callback = () =>
            {
                // The amount is captured when the button is set, but gold is read at click time.
                int cash = JALVEDOR.UI.UIUtil.getPlayerGold();

                    // can afford
                if (amount <= cash)
                {
                    CostPromptPopup.OpenUpgradeWallSectionWindow(amount);
                }

                    // can not afford
                else 
                {
                    // Only the shortfall is passed, for example amount 500 with cash 320 passes
                    // 180.
                    CostPromptPopup.OpenUpgradeWallSectionWindowWithGems(amount - cash);
                }
            };
        }

        public void SetToRotate()
        {
            SetUI(ROTATE_ROW_ICON);
            callback = () =>
            {
                // Sends a named notification with no payload.
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW");
            };
        }
    }
}
