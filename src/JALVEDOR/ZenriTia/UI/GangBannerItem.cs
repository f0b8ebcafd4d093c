/*
 * Shows one selectable gang banner and reports clicks on it. SetID has to run first: it looks up
 * the banner's icon data by ID and caches the sprite name and cash. OnClick then passes ID, cash
 * and sprite name to ButtonCallBack.
 */
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangBannerItem : MonoBehaviour
    {
        public Action<int,int,string> ButtonCallBack;
        public UISprite BannerIcon;

        /// <summary>
        /// Stays -1 until SetID runs, so a click before that reports ID -1, a null sprite name and
        /// zero cash.
        /// </summary>
        private int ID = -1;
        private string SpriteName;
        private int Cash;

        public void SetID(int pId)
        {
            this.ID = pId;

            gameObject.name = "Banner_" + pId.ToString();

            GangDataBag.GangFlagIconData flagIcon = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(this.ID);
            this.SpriteName = flagIcon.ImageIcon;
            this.Cash = flagIcon.Cash;

            BannerIcon.spriteName = SpriteName;
        }

        void OnClick()
        {
            if (ButtonCallBack != null)
            {
                this.ButtonCallBack(this.ID, this.Cash, this.SpriteName);
            }
        }

        void OnDestroy()
        {
            this.ButtonCallBack = null;
        }

    }

}
