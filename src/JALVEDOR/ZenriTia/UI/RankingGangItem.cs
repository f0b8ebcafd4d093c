/*
 * Shows one row of a gang ranking list, where the row is either a gang or a member of a gang. Each
 * InitData overload records the mode in IsGangItem, toggles ObjectGangType and ObjectMemberType,
 * and fills the labels. OnButtonViewGetClick uses that mode to call either the gang callback with
 * the stored gang info or the member callback with the stored user ID.
 */
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using UnityEngine;
using JALVEDOR.ZenriTia.Authentication;

namespace JALVEDOR.ZenriTia.UI
{
    public class RankingGangItem : MonoBehaviour
    {
        [SerializeField]
        private UISprite IconFlag;
        [SerializeField]
        private UISprite IconType;
        [SerializeField]
        private UILabel LabelRankingId;
        [SerializeField]
        private UILabel LabelLeader;
        [SerializeField]
        private UILabel LabelValue;

        [SerializeField]
        private UILabel LabelMemberName;
        [SerializeField]
        private UILabel LabelMemberJob;

        [SerializeField]
        private GameObject ObjectGangType;
        [SerializeField]
        private GameObject ObjectMemberType;
        [SerializeField]
        private GameObject ButtonView;

        public Action<long> ButtonViewMemberCallBack;
        public Action<GangSharedData.GangInfo> ButtonViewGangCallBack;

        /// <summary>
        /// User ID for a member row; only the member overload sets it.
        /// </summary>
        private long ID;
        private bool IsGangItem = true;
        private GangSharedData.GangInfo pGangData;

        public void InitData(GangSharedData.GangMemberInfo pData)
        {
            IsGangItem = false;
            // D10 pads to ten digits, so battle power 1234 gives GangItem0000001234, and names
            // compare in numeric order as strings.
            name = "GangItem" + pData.BattlePower.ToString("D10");

            ID = pData.UserID;

            // The view button is hidden on the local player's own row.
            UIUtil.SetActive(ButtonView, ID != PlayerManager.Instance.PlayerId);
            UIUtil.SetActive(ObjectGangType, false);
            UIUtil.SetActive(ObjectMemberType, true);

            LabelMemberName.text = pData.Name;
            LabelMemberJob.text = UIUtil.GetGangMemberTitle(pData.Job);
            
            IconFlag.spriteName = "icon_reputation";
            IconType.spriteName = "icon_gcoin";

            IconFlag.MakePixelPerfect();
            IconType.MakePixelPerfect();

            // In member mode LabelLeader holds battle power and LabelValue the donation, while
            // LabelRankingId is left unchanged.
            LabelLeader.text = pData.BattlePower.ToString();
            LabelValue.text = pData.HeroChipDonation.ToString();
        }

        public void InitData(GangSharedData.GangInfo pData, bool pBattlePower)
        {
            IsGangItem = true;

            UIUtil.SetActive(ButtonView, true);

            pGangData = pData;

            name = "GangItem" + pData.RankID.ToString("D10");

            IconFlag.spriteName = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(pData.IconID).ImageIcon;//图标

            // pBattlePower picks battle power with the reputation icon; otherwise the row shows
            // wealth with the gcoin icon.
            if (pBattlePower)
            {
                LabelValue.text = pData.BattlePower.ToString();
                IconType.spriteName = "icon_reputation";
            }
            else
            {
                LabelValue.text = pData.Wealth.ToString();
                IconType.spriteName = "icon_gcoin";
            }

            IconType.MakePixelPerfect();

            // RankID counts from zero, so RankID 0 displays as 1.
            LabelRankingId.text = (pData.RankID + 1).ToString();
            LabelLeader.text = pData.Name;

            UIUtil.SetActive(ObjectGangType, true);
            UIUtil.SetActive(ObjectMemberType, false);
        }

        public void OnButtonViewGetClick()
        {
            if (IsGangItem)
            {
                if (ButtonViewGangCallBack != null)
                {
                    ButtonViewGangCallBack(pGangData);
                }
            }
            else
            {
                if (ButtonViewMemberCallBack != null)
                {
                    ButtonViewMemberCallBack(ID);
                }
            }
        }

        void OnDestroy()
        {
            // Dropping both callbacks leaves the destroyed row holding no subscriber delegates.
            ButtonViewGangCallBack = null;
            ButtonViewMemberCallBack = null;
        }
    }
}
