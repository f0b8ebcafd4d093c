/*
 * Holds the daily-login reward list, the selected reward, the consecutive login day count and the
 * award value that tells whether today's reward is still unclaimed. SetContinueDays sets the day
 * count and award together, and IsNeedUpdate compares a new day count with the stored one. Clear
 * empties only the list, leaving the selection, day counts and IsInitial flag.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class DailyLoginSharedData
    {
        public const string DAILYLOGIN_SHARED_DATA_ID = "JALVEDOR.SharedData.DailyLoginSharedData";

        public DailyLoginSharedData()
        {
            pDailyLoginItemList = new List<DailyLoginItemInfo>();
            DailyLoginItemSelected = new DailyLoginItemInfo();
            MaxItemCount = 30;
        }

        public int ContinueLoginDay
        { get; private set; }

		public int LoginGainAward
        { get; private set; }

        public int MaxItemCount
        { get; private set; }

		public bool IsClaiming
        {
            get
            {
                return LoginGainAward == 0;
            }
        }
        private List<DailyLoginItemInfo> pDailyLoginItemList;

        private DailyLoginItemInfo DailyLoginItemSelected;
        private bool _IsInitial;
        public bool IsInitial
        {
            get
            {
                return _IsInitial;
            }
        }

        public void Init()
        {
            _IsInitial = true;
        }

        public bool IsNeedUpdate(int pContinueLoginDay)
        {
            return ContinueLoginDay != pContinueLoginDay;
        }

        public void SetContinueDays(int pContinueDays, int pLoginGainAward)
        {
            ContinueLoginDay = pContinueDays;
            LoginGainAward = pLoginGainAward;
        }
		

        public void UpdateItemInfoAtIndex(int pIndex, DailyLoginItemInfo pData)
        {
            // Out-of-range indexes are ignored without error.
            if (pIndex < 0 || pIndex >= pDailyLoginItemList.Count)
            {
                return;
            }

            pDailyLoginItemList[pIndex] = pData;
        }

		public void UpdateItemInfo(DailyLoginItemInfo pData)
		{
			// IndexOf compares by reference, since DailyLoginItemInfo doesn't override Equals, so
			// pData must be an instance already in the list.
			int nIndex = pDailyLoginItemList.IndexOf(pData);
			pDailyLoginItemList[nIndex] = pData;
		}

		public DailyLoginItemInfo GetDailyLoginItem(int pId)
		{
			// Returns the first item with that ID, or null when none matches.
			return pDailyLoginItemList.Find(obj => obj.ID == pId);
		}

		public DailyLoginItemInfo SelectedItemInfo
		{
			get
			{
				return DailyLoginItemSelected;
			}
		}

		public void SetCurrentItemSelected(DailyLoginItemInfo pData)
        {
            DailyLoginItemSelected = pData;
        }


		public List<DailyLoginItemInfo> GetAllDailyLoginItemList()
		{
			return pDailyLoginItemList;
		}


		//For Pagination to split the list 
		public List<DailyLoginItemInfo> GetCurrentDailyLoginItemList()
        {
            List<DailyLoginItemInfo> tmpList = new List<DailyLoginItemInfo>();
            // Day 30 is where the two branches differ: with LoginGainAward 0 it starts at 30,
            // otherwise at 0. Day 45 starts at 30 either way.
            int nStartIndex = 0;
            //nStartIndex starts from 0 or 30

			if (LoginGainAward == 0)
            {
                nStartIndex = ContinueLoginDay < 30 ? 0 : 30;
            }
            else
            {
                nStartIndex = ContinueLoginDay <= 30 ? 0 : 30;
            }


            // Stops at the list's end as well as at MaxItemCount, so a 40-item list on the second
            // page yields items 30 to 39.
            for (int i = nStartIndex; i < pDailyLoginItemList.Count && i < nStartIndex + MaxItemCount; i++)
            {
                tmpList.Add(pDailyLoginItemList[i]);
            }

            return tmpList;
        }

        public void AddDailyLoginItem(DailyLoginItemInfo pData)
        {
            pDailyLoginItemList.Add(pData);
        }

        public void Clear()
        {
            pDailyLoginItemList.Clear();
        }
    }
}
