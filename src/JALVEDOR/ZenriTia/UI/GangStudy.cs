/*
 * Fills three study items in a fixed order: the gang level first, then the two flag magics
 * identified by RICHES_FLAG_ID and PROTECTION_FLAG_ID. Awake subscribes to the shared gang data
 * and sends a flag info request. The items are refreshed on every data change and on each enable.
 * GangStudyItemList needs at least three entries, in that order.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangStudy : MonoBehaviour
    {   const int RICHES_FLAG_ID = 100;
        const int PROTECTION_FLAG_ID = 101;

        [SerializeField]
        private GangStudyItem[] GangStudyItemList;

        private DataContainer<GangSharedData> GangDataContainer;
        
        private void Awake()
        {
            GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangDataContainer.OnDataChanged += OnGangDataChange;
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG_INFO");
        }

        private void OnEnable()
        {
            OnGangDataChange(GangDataContainer.Data);
        }

        private void OnGangDataChange(GangSharedData pData)
        {
            // The stored level is increased by one before use, so a stored level of 0 is passed as
            // 1.
            int lGangLevel = pData.PlayerGangInfo.Level + 1;
            // An ActivatedFlagID of 0 or less means no flag is active and is passed as -1.
            // Otherwise the flag's MagicID is looked up in game data.
            int lActivatedFlagMagicID = pData.PlayerGangInfo.ActivatedFlagID > 0 ? GameData.Instance.GangData.FlagsData.GetFlagDataByID(pData.PlayerGangInfo.ActivatedFlagID).MagicID : -1;

            GangStudyItemList[0].SetDataGangLevel(lGangLevel);
            GangStudyItemList[1].SetDataGangMagic(RICHES_FLAG_ID, pData.GetFlagLevelDataFromMagicID(RICHES_FLAG_ID), lGangLevel, lActivatedFlagMagicID);
            GangStudyItemList[2].SetDataGangMagic(PROTECTION_FLAG_ID, pData.GetFlagLevelDataFromMagicID(PROTECTION_FLAG_ID), lGangLevel, lActivatedFlagMagicID);
        }

        private void OnDestroy()
        {
            // Removes the subscription made in Awake so the destroyed component is no longer
            // refreshed.
            GangDataContainer.OnDataChanged -= OnGangDataChange;
        }
    }
}
