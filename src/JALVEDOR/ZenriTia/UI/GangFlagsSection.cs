/*
 * Dialog that lists the gang flags the player can still use and the gang's activated flag, with a
 * button to buy more of it. SetupDialog subscribes to the shared gang data, draws from it at once
 * and asks the gang manager for flag purchase info. Every data change empties all slots, refills
 * them and refreshes the activated flag panel. SetActiveFlag caches whether there is room and
 * enough donation to buy, and OnBuyClick checks both before sending the buy request.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.GD;
using JALVEDOR.DC;
using JALVEDOR.UIElements;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using Allies;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangFlagsSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "GangFlags";
        private const int GANGHALL_ID = 21;
        
        [SerializeField] GangFlagItem[] GangFlagItems;
        [SerializeField] UISprite     FlagIcon;
        [SerializeField] UILabel      FlagName;
        [SerializeField] UILabel      AmountLabel;
        [SerializeField] UILabel      SpaceLabel;
        [SerializeField] UILabel      CreditsLabel;
        [SerializeField] UILabel      CostLabel;
        [SerializeField] GameObject   BuyButtonRoot;
        
        // Data container
        private DataContainer<GangSharedData> GangDataContainer;

        /// <summary>
        /// Set only when a flag is activated; when none is, the buy button is disabled and these
        /// keep their previous values.
        /// </summary>
        private bool spaceForPurchase;
        private bool wealthForPurchase;

        
        /// <summary>
        /// ID of the activated flag's level data, or 0 when none is active; sent with the buy
        /// request.
        /// </summary>
        private int flagID;



        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangDataContainer.OnDataChanged += OnGangDataChange;
            OnGangDataChange(GangDataContainer.Data);
            
            // The dialog is already drawn from the current data and redraws only when the
            // container raises OnDataChanged.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG_INFO");
                
            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }

        
        public static void OpenWindow()
        {
            var parameters = new Dictionary<string, object>();
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }
        
        private void OnGangDataChange(GangSharedData pData)
        {
            int amountHeld = 0;

            // Every slot is emptied first so slots from a previous, longer list do not keep old
            // flags.
            for (int i = 0; i < GangFlagItems.Length; ++i)
            {
                GangFlagItems[i].SetEmpty();
            }
            
            // Populate with actual flags 
            int itemSlot = 0;
            foreach (KeyValuePair<int, GangSharedData.GangFlagInfo.FlagTypeAvailabilityInfo> kvp in pData.PlayerGangFlagInfo.AvailableFlagsByMagicID)
            {
                int uses = kvp.Value.UsesRemaining;

                // Flags with no uses left are skipped and take no slot, so filled slots stay
                // packed from the start.
                if (uses > 0)
                {
                    GangDataBag.GangFlagLevelData data = GameData.Instance.GangData.FlagsData.GetFlagDataByID(kvp.Value.FlagID);
                    
                    // Keeps the remaining uses of the activated flag, matched by level data ID;
                    // stays 0 if it has none left.
                    if (data.ID == pData.PlayerGangInfo.ActivatedFlagID)
                    {
                        amountHeld = uses;
                    }
                    
                    GangFlagItems[itemSlot++].SetFlag(data, uses);
                }
            }
           
            
            SetActiveFlag(pData, amountHeld);

        }

        public void SetActiveFlag(GangSharedData pData, int pCount)
        {
            // An activated flag ID of 0 or below means none; the panel is cleared and buying is
            // disabled.
            if (pData.PlayerGangInfo.ActivatedFlagID <= 0)
            {
                flagID = 0;
                UIUtil.SetActive(FlagIcon.gameObject, false);
                FlagName.text       = string.Empty;
                AmountLabel.text    = string.Empty;
                SpaceLabel.text     = string.Empty;
                CreditsLabel.text   = string.Empty;
                CostLabel.text      = string.Empty;

                UIUtil.SetButtonEnabled(BuyButtonRoot, false);
            }
            else
            {
                flagID = pData.PlayerGangInfo.ActivatedFlagID;
                
                // pCount is the activated flag's remaining uses; with 3 held and a limit of 5
                // there is space, with 5 there is not.
                int maxOwnable = GetMaxOwnedFlags();
                // Affordability uses the member's HeroChipDonation, not the gang wealth, compared
                // with the flag's Buy_PersonalMoney.
                int personalWealth  = pData.PlayerGangMemberInfo.HeroChipDonation;
                
                GangDataBag.GangFlagLevelData data = GameData.Instance.GangData.FlagsData.GetFlagDataByID(flagID);
                
                spaceForPurchase  = pCount < maxOwnable;
                wealthForPurchase = personalWealth >= data.Buy_PersonalMoney;
                
                FlagIcon.spriteName = data.ImageIcon;
                UIUtil.SetActive(FlagIcon.gameObject, true);
                FlagName.text       = TextHelper.GetText(data.NameID);
                // AmountLabel shows ActivatedFlagNum from the gang info, while SpaceLabel shows
                // held uses against the limit.
                AmountLabel.text    = pData.PlayerGangInfo.ActivatedFlagNum.ToString();
                SpaceLabel.text     = TextHelper.GetDividedText(pCount, maxOwnable);
                CreditsLabel.text   = personalWealth.ToString("N0");
                CostLabel.text      = data.Buy_PersonalMoney.ToString();

                UIUtil.SetButtonEnabled(BuyButtonRoot, true);
            }

        }
        
        #region -- Input & Server Callbacks

        public void OnBuyClick()
        {
            // The space check comes first, so with neither space nor donation only the space
            // message appears.
            if (!spaceForPurchase)
            {
                OverScreenText.Push(TextHelper.GetText(36137), OverScreenText.Intention.Error);
            }
            else if (!wealthForPurchase)
            {
                OverScreenText.Push(TextHelper.GetText(36138), OverScreenText.Intention.Error);
            }
            else
            {
                NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG", 1, flagID, 1);
            }
        }
        
        public void OnToGangPress()
        {
            GangManagementSection.OpenWindow();
        }

        /// <summary>
        /// The limit is the guild hall's SoldiersTotalNumber at its current level, with the table
        /// level used directly as the array index.
        /// </summary>
        private int GetMaxOwnedFlags()
        {
            DataContainer<Dictionary<int, int>> buildingLevelData = DataCenter.Instance.GetData<Dictionary<int, int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE");
            
            BuildingData<GuildHallBuildingLevelData> guildData = GameData.Instance.BuildingData.GetGuildData();
            
            int lvl    = buildingLevelData.Data[GANGHALL_ID];
            return guildData.Levels[lvl].SoldiersTotalNumber;
        }
        
        #endregion
        private void OnDestroy()
        {
            GangDataContainer.OnDataChanged -= OnGangDataChange;
        }
    }
}
