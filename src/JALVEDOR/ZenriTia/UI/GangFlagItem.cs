/*
 * Shows one flag slot in the flag list. The slot holds either an owned flag with its level, name
 * and remaining count, or an empty slot whose lock state comes from the guild hall level. SetFlag
 * and SetEmpty each set every label. OnInfoPress opens the info dialog for the flag last passed to
 * SetFlag.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangFlagItem : MonoBehaviour
    {
        [SerializeField] GameObject InfoButtonRoot;
        [SerializeField] GameObject LockIcon;
        [SerializeField] UISprite   FlagIcon;
        [SerializeField] UILabel    LevelLabel;
        [SerializeField] UILabel    NameLabel;
        [SerializeField] UILabel    CountLabel;
        [SerializeField] UILabel    RequirementLabel;

        /// <summary>
        /// Slot number compared with MaxBuyMagicKind; slot N is open once that value reaches N.
        /// </summary>
        [SerializeField] int     SlotID;


        private GangDataBag.GangFlagLevelData flagData;
        private const int GANGHALL_ID = 21;
        
        public void SetFlag(GangDataBag.GangFlagLevelData pFlagData, int pAmount)
        {
            UIUtil.SetActive(InfoButtonRoot, true);
            UIUtil.SetActive(FlagIcon.gameObject, true);
            UIUtil.SetActive(LockIcon, false);
            
            flagData = pFlagData;
            
            FlagIcon.spriteName    = flagData.ImageIcon;
            LevelLabel.text        = TextHelper.GetFormattedText(74, flagData.Level);
            NameLabel.text         = TextHelper.GetText(flagData.NameID);
            CountLabel.text        = pAmount.ToString();
            RequirementLabel.text  = string.Empty;
        }


        public void SetEmpty()
        {
            UIUtil.SetActive(InfoButtonRoot, false);
            UIUtil.SetActive(FlagIcon.gameObject, false);
            
            LevelLabel.text        = string.Empty;
            NameLabel.text         = string.Empty;
            CountLabel.text        = string.Empty;
            RequirementLabel.text  = string.Empty;

            DataContainer<Dictionary<int, int>> buildingLevelData = DataCenter.Instance.GetData<Dictionary<int, int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.BUILDINGS_LEVEL_TABLE");
            
            BuildingData<GuildHallBuildingLevelData> guildData = GameData.Instance.BuildingData.GetGuildData();
            
            // The building table's level for the guild hall is used directly as an index into the
            // guild levels array.
            int lvl    = buildingLevelData.Data[GANGHALL_ID];
            int maxLvl = guildData.Levels.Length - 1;

            int currentUnlocks = guildData.Levels[lvl].MaxBuyMagicKind;
            int maxUnlocks     = guildData.Levels[maxLvl].MaxBuyMagicKind;
            
            // Slots above what even the top level allows are locked and get no requirement text.
            if (SlotID > maxUnlocks)
            {
                UIUtil.SetActive(LockIcon, true);
            }
            else if (SlotID > currentUnlocks)
            {
                UIUtil.SetActive(LockIcon, true);

                int reqLvl = 0;

                // Finds the first level whose MaxBuyMagicKind reaches this slot and shows its
                // index plus one; with values 1, 2, 4 at indexes 0 to 2, slot 3 needs level 3.
                for (int i = 0; i < guildData.Levels.Length; ++i)
                {
                    if (SlotID <= guildData.Levels[i].MaxBuyMagicKind)
                    {
                        reqLvl = i + 1;
                        break;
                    }
                }
               
                RequirementLabel.text = TextHelper.GetFormattedText(34016, reqLvl);
            }
            else
            {
                UIUtil.SetActive(LockIcon, false);
            }
        }
        
        #region -- Callbacks
        
        /// <summary>
        /// Passes the magic ID, which GangFlagInfoSection takes as a flag ID; SetEmpty hides the
        /// info button on empty slots.
        /// </summary>
        public void OnInfoPress()
        {
            GangFlagInfoSection.OpenWindowInfo(flagData.MagicID);
        }
        
        #endregion
    }
}
