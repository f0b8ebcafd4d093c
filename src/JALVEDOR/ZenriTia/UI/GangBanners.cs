/*
 * Sets up the paid and free banner grids when the object starts. Each GangBannerItem child gets an
 * ID and has its click relayed through OnButtonCallBack to the single BannersCallBack. Each is
 * also copied into PaidBanners or FreeBanners. The grids are repositioned afterwards.
 */
using UnityEngine;
using System;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangBanners : MonoBehaviour
    {
        public Action<int, int, string> BannersCallBack;

        public GangBannerItem[] PaidBanners;
        public GangBannerItem[] FreeBanners;

        public UIGrid GridPaidBanners;
        public UIGrid GridFreeBanners;

        void Start()
        {
            GangBannerItem[] items = this.GridPaidBanners.GetComponentsInChildren<GangBannerItem>();
            int i = 0;
            for (i = 0; i < items.Length; i++)
            {
                // Paid banners are numbered from 1 in child order, so three children get IDs 1, 2
                // and 3.
                items[i].SetID(i+1);
                items[i].ButtonCallBack = OnButtonCallBack;

                // Items beyond the inspector array's length still get an ID and a callback; they
                // are just not stored.
                if (i < this.PaidBanners.Length)
                {
                    this.PaidBanners[i] = items[i];
                }
            }


            items = this.GridFreeBanners.GetComponentsInChildren<GangBannerItem>();
            for (i = 0; i < items.Length; i++)
            {
                items[i].SetID(i+21); // initial Id 21 and increment by 1
                items[i].ButtonCallBack = OnButtonCallBack;

                if (i < this.FreeBanners.Length)
                {
                    this.FreeBanners[i] = items[i];
                }
            }

            this.GridPaidBanners.Reposition();
            this.GridFreeBanners.Reposition();
        }

        void OnButtonCallBack(int pId, int Cash, string pName)
        {
            if (this.BannersCallBack != null)
        {
            this.BannersCallBack(pId, Cash, pName);
        }
    }

    void OnDestroy()
    {
        this.BannersCallBack = null;
    }
} 

}
