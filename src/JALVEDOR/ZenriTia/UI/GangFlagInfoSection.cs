/*
 * Dialog that shows either the player's gang (flag ID 0) or one gang flag, and can offer its
 * upgrade. OpenWindowInfo or OpenWindowUpgrade push it with the ID and the mode, and SetupDialog
 * reads them back. It then subscribes to the shared gang data and draws, and every later data
 * change redraws through OnGangDataChange. Drawing fills the icon, texts and one attribute line.
 * In upgrade mode it also shows the cost, the next-level gain and either the upgrade controls or a
 * requirement text. OnUpgradeClick checks gang wealth against the cached cost before a confirm
 * prompt sends the upgrade request.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.UIElements;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using Allies;
using JALVEDOR.NC;


namespace JALVEDOR.ZenriTia.UI
{
    public class GangFlagInfoSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "GangFlagInfo";

        /// <summary>
        /// Keys for the dictionary built in OpenWindow and read back in SetupDialog; both sides
        /// must use this same pair.
        /// </summary>
        private const string PARAM_ID = "__param_id__";
        private const string PARAM_IS_UPGRADING = "__param_is_upgrading__";
        
        [SerializeField] UISprite    FlagIcon;
        [SerializeField] UILabel     FlagNameLabel;
        [SerializeField] UILabel     FlagDescriptionLabel;
        [SerializeField] UILabel     AttributeTitleInfo;
        [SerializeField] UILabel     AttributeInfo;
        [SerializeField] GameObject  UpgradeRoot;
        [SerializeField] UILabel     RequirementLabel;
        [SerializeField] UILabel     AttributeTitleUpgrade;
        [SerializeField] UILabel     AttributeUpgrade;
        [SerializeField] UILabel     UpgradeCostLabel;
        
        
        /// <summary>
        /// 0 selects the gang itself; any other value is looked up as a flag's magic ID.
        /// </summary>
        private int  flagID;
        /// <summary>
        /// ID of the shown flag's level data, sent with the flag upgrade request instead of the
        /// magic ID.
        /// </summary>
        private int  buffID;
        private bool isUpgrading;

        /// <summary>
        /// Upgrade cost of the shown level and the gang's wealth, both refreshed on each data
        /// change and compared in OnUpgradeClick.
        /// </summary>
        private int cost;
        private int wealth;

        private DataContainer<GangSharedData> GangDataContainer;


        #region -- Methods


        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            // Both keys must be present with int and bool values, as OpenWindow adds them;
            // otherwise the lookup or unboxing throws.
            flagID     = (int) parameters[PARAM_ID];
            isUpgrading = (bool) parameters[PARAM_IS_UPGRADING];
            
            GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangDataContainer.OnDataChanged += OnGangDataChange;
            // Draws once from the current data, since the subscription alone would leave the
            // labels empty until the next change.
            OnGangDataChange(GangDataContainer.Data);

            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindowInfo(int pFlagID)
        {
            OpenWindow(pFlagID, false);
        }
        
        public static void OpenWindowUpgrade(int pFlagID)
        {
            OpenWindow(pFlagID, true);
        }

        private static void OpenWindow(int pFlagID, bool pIsUpgrading)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add(PARAM_ID, pFlagID);
            parameters.Add(PARAM_IS_UPGRADING, pIsUpgrading);

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }

        private void OnGangDataChange(GangSharedData pData)
        {
            // The requirement text and upgrade controls are reset first, so only ShowUpgradeUI can
            // bring them back on this pass.
            RequirementLabel.text = string.Empty;
            wealth = (int)pData.PlayerGangInfo.Wealth;
            
            UIUtil.SetActive(UpgradeRoot, false);

            if (flagID == 0)
            {
                // With a stored level 2 and five levels in the table, nextLevel is 3 and upgrading
                // stays allowed; a stored level 4 gives 5 and turns it off.
                int nextLevel = pData.PlayerGangInfo.Level + 1;
                bool isMaxLevel = nextLevel >= GameData.Instance.GangData.LevelsData.GetLevelCount();
                // The field is reassigned, so once upgrade mode is turned off it stays off for
                // every later data change in this dialog.
                isUpgrading = isUpgrading && !isMaxLevel;

                SetGangInfo(nextLevel, isUpgrading);
            }
            else
            {
                int level = pData.GetFlagLevelDataFromMagicID(flagID).Level;
                bool atMaxLevel = level >= GameData.Instance.GangData.FlagsData.GetFlagLevelCount(flagID);
                // A flag not yet owned has level 0; it is shown at level 1 through Mathf.Max but
                // cannot be upgraded.
                isUpgrading = isUpgrading && !atMaxLevel && level > 0;
                SetFlagInfo(flagID, Mathf.Max(1, level), isUpgrading);
            }
        }

        private void SetGangInfo(int pLevel, bool isUpgrading)
        {
            GangDataBag.GangLevelData data = GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(pLevel);

            FlagIcon.spriteName    = data.ImageIcon;
            FlagNameLabel.text     = TextHelper.GetText(data.NameID);
            FlagDescriptionLabel.text = TextHelper.GetText(data.TextID);

            cost = data.UpgradeMoney;

            if (isUpgrading)
            {
                UpgradeCostLabel.text = data.UpgradeMoney.ToString("N0");
                // The pLevel+1 row is only asked for when OnGangDataChange found pLevel below the
                // level count.
                var nextData = GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(pLevel+1);
                
                SetAttributeUI(1106, data.LeaguerNum, nextData.LeaguerNum, false);
                
                // The gang upgrade passes level 1 as its requirement, which any stored gang level
                // of 0 or more meets.
                ShowUpgradeUI(1);
            }
            else
            {
                SetAttributeUI(1106, data.LeaguerNum,      data.LeaguerNum, false);
            }
        }

        private void SetFlagInfo(int pFlagID, int pLevel, bool isUpgrading)
        {
            GangDataBag.GangFlagLevelData data = GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pFlagID, pLevel);
            

            MagicDataItem magicData = GameData.Instance.MagicData.GetMagicDataItem(data.SkillID);

            FlagIcon.spriteName    = data.ImageIcon;
            FlagNameLabel.text     = TextHelper.GetText(data.NameID);
            FlagDescriptionLabel.text = TextHelper.GetText(data.TextID);

            // Only one attribute is shown per flag, picked in the order GetAttributeToShow checks
            // them.
            MagicDataItem.MagicAttribute attribute = GetAttributeToShow(magicData);
            buffID = data.ID;
            cost = data.UpgradeMoney;

            if (isUpgrading) // get next level data
            {
                UpgradeCostLabel.text = data.UpgradeMoney.ToString("N0");
                var nextData = GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pFlagID, pLevel+1);
                var nextMagicData = GameData.Instance.MagicData.GetMagicDataItem(nextData.SkillID);

                // Both levels are read with the attribute picked from the current level, so the
                // gain compares the same attribute.
                int value    = GetAttributeAsUIInt(magicData, attribute);
                int newValue = GetAttributeAsUIInt(nextMagicData, attribute);
                

                SetAttributeUI((int)attribute, value, newValue, true);
                // The next level's FrontID is the gang level that must be reached before the
                // upgrade controls appear.
                ShowUpgradeUI(nextData.FrontID);
            }
            else
            {
                int value = GetAttributeAsUIInt(magicData, attribute);
                SetAttributeUI((int)attribute, value, value, true);
            }
        }

        /// <summary>
        /// Converts a magic attribute into the whole number shown in the UI; types not handled
        /// below yield 0.
        /// </summary>
        private int GetAttributeAsUIInt(MagicDataItem pData, MagicDataItem.MagicAttribute pType)
        {
            int UIAmount = 0;
            
            switch (pType)
            {
                case MagicDataItem.MagicAttribute.ResourcesAddition:
                {
                    float amount    = pData.GetAttribute<float>(pType);
                    // For example 0.15 becomes 15.
                    UIAmount = (int)(amount * 100); // make it a percentage number
                    break;
                }
                
                case MagicDataItem.MagicAttribute.DamageSusceptibility:
                {
                    float amount = pData.GetAttribute<float>(pType);
                    // For example a stored 0.8 gives 100 - 80 = 20.
                    UIAmount = 100 - (int)(amount * 100); // make it a percentage number + negative value
                    break;
                }
                
                case MagicDataItem.MagicAttribute.MagicTime:
                {
                    UIAmount = pData.GetAttribute<int>(pType); // leave as is in seconds
                    break;
                }
            }

            return UIAmount;
        }
        
        
        private void ShowUpgradeUI(int pGangLevelNeeded)
        {
            // With a stored gang level of 2 this is 3, so a requirement of 3 is met and one of 4
            // is not.
            int playerGangLevel = GangDataContainer.Data.PlayerGangInfo.Level + 1; // The server data has 1 lower level than client
            
            var gangLevelData     = GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(pGangLevelNeeded);
            bool prereqBuild = playerGangLevel >= pGangLevelNeeded;
            
            
            if (prereqBuild)
            {
                UIUtil.SetActive(UpgradeRoot, true);
            }
            else
            {
                // If the requirement is not met, UpgradeRoot stays hidden and the text names the
                // required gang level.
                RequirementLabel.text = TextHelper.GetFormattedText(36130, TextHelper.GetText(gangLevelData.NameID));
            }
        }
        
        /// <summary>
        /// Puts the same title and value in both rows, then appends the gain to the upgrade row
        /// only when it is positive; 15 and 20 as percentages append 5 with a percent sign.
        /// </summary>
        private void SetAttributeUI(int pNameID, int pAmount, int pUpgradeAmount, bool isPercentage)
        {
            AttributeTitleInfo.text = TextHelper.GetText(pNameID);
            AttributeTitleUpgrade.text = AttributeTitleInfo.text;

            AttributeInfo.text = isPercentage ? TextHelper.AddPercentSign(pAmount) : pAmount.ToString();
            AttributeUpgrade.text = AttributeInfo.text;
            
            int partialUpgradeAmount = pUpgradeAmount - pAmount;
            if (partialUpgradeAmount > 0)
            {
                string amount = isPercentage ? TextHelper.AddPercentSign(partialUpgradeAmount) : partialUpgradeAmount.ToString();
                AttributeUpgrade.text = TextHelper.GetNextTextAdd(AttributeUpgrade.text, amount);
            }
        }
        
        /// <summary>
        /// Checks ResourcesAddition, then DamageSusceptibility, and falls back to MagicTime without
        /// checking for it.
        /// </summary>
        public MagicDataItem.MagicAttribute GetAttributeToShow(MagicDataItem pData)
        {
            if (pData.HasAttribute(MagicDataItem.MagicAttribute.ResourcesAddition))
            {
                return MagicDataItem.MagicAttribute.ResourcesAddition;
            }
            
            if (pData.HasAttribute(MagicDataItem.MagicAttribute.DamageSusceptibility))
            {
                return MagicDataItem.MagicAttribute.DamageSusceptibility;
            }
            
            return MagicDataItem.MagicAttribute.MagicTime;
        }

        
        #endregion // Methods


        #region -- Callbacks


        public void OnUpgradeClick()
        {
            // Equal wealth and cost still open the prompt.
            if (wealth >= cost)
            {
                PromptPopup.OpenWindow(TextHelper.GetText(52),
                                       TextHelper.GetFormattedText(36143, cost),
                                       TextHelper.GetText(1),
                                       OnUpgradeConfirm
                                       );
            }
            else
            {
                OverScreenText.Push(TextHelper.GetText(36131), OverScreenText.Intention.Error);
            }
        }
        
        private void OnUpgradeConfirm()
        {
            // upgrade flag or gang
            if (flagID == 0)
            {
                // The gang branch sends 0 and 0; the flag branch sends 1 and the level data ID
                // held in buffID.
                NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_UPGRADE", 0, 0);
            }
            else
            {
                NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_UPGRADE", 1, buffID);
            }
        }
        
        public void OnBackPress()
        {
            WindowManager.Instance.PopDialog();
        }
        
        #endregion // Callbacks
        
        private void OnDestroy()
        {
            // Undoes the subscription made in SetupDialog so a destroyed dialog is no longer
            // called on data changes.
            GangDataContainer.OnDataChanged -= OnGangDataChange;
        }
    }
}
