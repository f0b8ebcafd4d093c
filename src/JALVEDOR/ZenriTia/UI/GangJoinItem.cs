/*
 * One row of the gang join list, showing a gang's flag, name, member count and minimum battle
 * power requirement. The apply button is grayed and its collider disabled when the player already
 * has a gang. Otherwise, pressing it passes the stored gang ID to ButtonCallBack.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangJoinItem : MonoBehaviour
    {
        public Action<int> ButtonCallBack;

        public UISprite Flag;
        public UILabel Name;
        public UILabel Member;
        public UILabel Wealth;

        public UISprite ButtonApply;

        private int ID;

        public void SetData(GangSharedData.GangInfo pData, bool IsHavingGang)
        {
            this.ButtonApply.IsGrayscaled = IsHavingGang;
            this.ButtonApply.collider.enabled = !IsHavingGang;

            // Kept only so OnButtonApply can report which gang was chosen.
            this.ID = pData.GangID;

            //the highest rank id is at the top
            gameObject.name = "GangJoinItem" + pData.RankID.ToString("D10");

            // The flag sprite comes from the same icon table GangBannerItem reads, keyed by the
            // gang's IconID.
            Flag.spriteName = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(pData.IconID).ImageIcon;
            Name.text = pData.Name;
            // Shows count over maximum, for example 12/30.
            Member.text = string.Format("{0}/{1}", pData.MemberCount, pData.MaxMemberCount);

            Wealth.text = pData.MinBattlePowerRequirement.ToString();
        }

        public void OnButtonApply()
        {
            if (this.ButtonCallBack != null)
            {
                this.ButtonCallBack(this.ID);
            }
        }

        void OnDestroy()
        {
            this.ButtonCallBack = null;
        }


    }

}
