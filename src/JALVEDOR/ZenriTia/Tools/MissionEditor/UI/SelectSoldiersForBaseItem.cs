/*
 * Shows one soldier row for the base soldier picker. SetData must run first: it stores the soldier
 * id, the callback and the level count, and fills the name, quantity, level and icon widgets from
 * game data. After that, the widgets hold the row's state. GetQuantity and GetLevel parse the
 * input and popup text each time they are called, and OnLevelInput re-reads the popup to refresh
 * the star label and the icon.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor.UI
{
    public class SelectSoldiersForBaseItem : MonoBehaviour 
    {
        private const float ACTIVE_COLOR   = 1f;
        private const float UNACTIVE_COLOR = 75f/255f;

        [SerializeField]
        private UISprite    BackingSprite;
        [SerializeField]
        private UISprite    UnitIcon;
        [SerializeField]
        private UISprite    NameSlotSprite;
        [SerializeField]
        private UISprite    BrickSprite;
        [SerializeField]
        private UISprite    StarSprite;
        [SerializeField]
        private UISprite    ArrowSprite;
        [SerializeField]
        private UISprite    ArrowSprite2;

        [SerializeField]
        private UILabel     NameLabel;

        [SerializeField]
        private UILabel     StarLabel;

        [SerializeField]
        private GameObject  UIFXStarGlow;
        
        [SerializeField]
        private UISprite    UIFXStarGlowSprite;

        [SerializeField]
        private UIInput     quantityInput;

        [SerializeField]
        private UIPopupList levelPopupList;
        private int         soldierID;
        private int         level;
        /// <summary>
        /// Stays 5 until SetData replaces it with the soldier's number of level entries; it only
        /// bounds the icon index in UpdateSoldierIcon.
        /// </summary>
        private int         maxLevel = 5;
        private Action      onQuantityChangedCallback;


        public void SetData(int pSoldierId, int pInitialSoldierCount, int pInitialLevel, Action pOnQuantityChangedCallback)
        {
            onQuantityChangedCallback = pOnQuantityChangedCallback;
            
            soldierID = pSoldierId;

            JALVEDOR.ZenriTia.Data.SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(soldierID);
            // The number of level-data entries becomes the upper bound for the icon lookup index.
            maxLevel = soldierData.LevelData.Length;

            NameLabel.text = GameData.Instance.Textdata.GetTextEntry(soldierData.NameId).Text;

            quantityInput.value = pInitialSoldierCount.ToString();
            // The popup text is the stored level; UpdateSoldierIcon and GetLevel parse it back.
            levelPopupList.value = pInitialLevel.ToString();
            StarLabel.text     = level.ToString();
            NGUITools.SetActive(StarSprite.gameObject, true);

            UpdateSoldierIcon();

            SetGray(false);
            
            NGUITools.SetActive(UIFXStarGlow, false);
        }


        /// <summary>
        /// Popup values are 1-based and level data is 0-based, so the index is shifted and clamped:
        /// with 5 levels, "7" gives index 4 and "0" gives index 0. int.Parse throws if the popup
        /// text is not an integer.
        /// </summary>
        private void UpdateSoldierIcon()
        {
            int optionIndex = int.Parse(levelPopupList.value);
            int dataIndex = Mathf.Clamp(optionIndex - 1, 0, maxLevel - 1);
            SoldierLevelData soldierLevelData = GameData.Instance.SoldierData.GetSoldierLevelData(soldierID, dataIndex);

            UnitIcon.spriteName = soldierLevelData.Icon_s;
            UnitIcon.MakePixelPerfect();
        }
        

        public void SetArrow1Enabled(bool pIsEnabled)
        {
            ArrowSprite.enabled = pIsEnabled;
        }
        

        public void SetArrow2Enabled(bool pIsEnabled)
        {
            ArrowSprite2.enabled = pIsEnabled;
        }
        

        /// <summary>
        /// Forwards a quantity edit to the callback given to SetData; it does nothing if no
        /// callback was set.
        /// </summary>
        public void OnQuantityInput()
        {
            if (onQuantityChangedCallback != null)
            {
                onQuantityChangedCallback();
            }
        }


        /// <summary>
        /// Keeps the star label and the icon in step with the chosen popup level.
        /// </summary>
        public void OnLevelInput()
        {
            StarLabel.text = levelPopupList.value;

            UpdateSoldierIcon();
        }


        /// <summary>
        /// Switches grayscale on or off for every sprite in the row together. SetData always clears
        /// it.
        /// </summary>
        private void SetGray(bool pIsGray)
        {
            BackingSprite.IsGrayscaled    = pIsGray;
            UnitIcon.IsGrayscaled         = pIsGray;
            NameSlotSprite.IsGrayscaled   = pIsGray;
            BrickSprite.IsGrayscaled      = pIsGray;
            StarSprite.IsGrayscaled       = pIsGray;
            ArrowSprite.IsGrayscaled      = pIsGray;
            ArrowSprite2.IsGrayscaled     = pIsGray;
            UIFXStarGlowSprite.IsGrayscaled = pIsGray;
        }
        

        public int GetSoldierId()
        {
            return soldierID;
        }
        

        /// <summary>
        /// An empty or non-numeric field counts as zero, so callers that sum quantities still work
        /// while the input is cleared.
        /// </summary>
        public int GetQuantity()
        {
            int quantity;
            if (!int.TryParse(quantityInput.value, out quantity))
            {
                quantity = 0;
            }
            return quantity;
        }
        

        public int GetLevel()
        {
            // Unlike GetQuantity, a non-numeric popup value makes int.Parse throw instead of
            // returning zero.
            int level = int.Parse(levelPopupList.value);
            return level;
        }
    }
}
