/*
 * Holds one page of ranking results together with a few view flags and buffers for the gang
 * screens. Data is a fixed ten-slot array that UpdateData refills from a server response.
 * UpdateData also works out the page count and clamps the current page. Clear resets the slots,
 * the flags and the buffers, which is why the constructor creates the buffers before calling it.
 */
using System;
using JALVEDOR.ZenriTia.Item;

using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.Utility;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Battle.Setup;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS RankingData ==================================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the rankingdata.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class RankingData
	{
		// Tables of some PlayerPrefs keys. The key is fragment and is combined with a prefix. 
		// -------------------------------------------------------------------------
		#region --- CONST -----------------------------------------------------------
		public const string RANKING_DATA_ID = "JALVEDOR.SharedData.RankingData";
		#endregion // CONST

		#region --- VARS ------------------------------------------------------------
		public int nDataLen;
		public RankingDataType DataType;
		/// <summary>
		/// Both page fields start at -2 and change only in UpdateData; Clear leaves them as they
		/// are.
		/// </summary>
		public int nCurPage = -2;
		public int nSumPage = -2;
		public MSG_RANKUSERINFO[] Data;
		private bool isFightClubBuildingAvaiable;
		private bool isGangBuildingAvaiable;
		private int gangIdViewed;
		private PersonalRankData personalRankData;

		#endregion // VARS

		#region PROPS
		public @JALVEDOR.ZenriTia.SharedData.GangSharedData.GangMemberList MemberListBuffer { get; set; }
		public @JALVEDOR.ZenriTia.SharedData.GangSharedData.GangList GangListBuffer{ get; set; }

		#endregion
		#region --- CONSTRUCTORS ----------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public RankingData()
		{
			// Ten slots, matching the page size of 10 used in UpdateData.
			Data = new MSG_RANKUSERINFO[10];

			personalRankData = new PersonalRankData();
			MemberListBuffer = new GangSharedData.GangMemberList ();
			GangListBuffer = new GangSharedData.GangList ();
			Clear();
		}
		#endregion // CONSTRUCTORS

		/// <summary>
		/// Replaces every slot with a freshly initialised entry; the page fields, gangIdViewed and
		/// personalRankData stay as they are.
		/// </summary>
		public void Clear(){
			isFightClubBuildingAvaiable = false;
			isGangBuildingAvaiable = false;
			MemberListBuffer.Clear ();
			GangListBuffer.Clear ();
			for(int i=0;i<10;i++){
				Data [i] = new MSG_RANKUSERINFO ();
				Data[i].Init();
			}
		}
		//------------------------------------------------------------------
		public void                                 SetGangIdViewed(int pId)
		{
			gangIdViewed = pId;
		}
		//------------------------------------------------------------------
		public int                                  GangIdViewed {
			get{
				return gangIdViewed;
			}
		}
		//------------------------------------------------------------------
		public void                                 SetGangBuildingAvailable()
		{
			isGangBuildingAvaiable = true;
		}
		//------------------------------------------------------------------
		public bool                                 IsGangBuildingAvailable
		{
			get
			{
				return isGangBuildingAvaiable;
			}
		}
		//------------------------------------------------------------------
		public void                                 SetFightClubBuildingAvailable()
		{
			isFightClubBuildingAvaiable = true;
		}
		//------------------------------------------------------------------
		public bool                                 IsFightClubBuildingAvailable
		{
			get
			{
				return isFightClubBuildingAvaiable;
			}
		}
		//------------------------------------------------------------------
		public void                                 UpdateData(MSG_RESP_RANKINFO pMsg)
		{
			nCurPage = pMsg.PageId;
			// Type 0 means Ranking and any other value means Arena.
			DataType = pMsg.Type==0 ? RankingDataType.Ranking : RankingDataType.Arena;

			// Rounds the page count up: 25 users give 2 + 1 = 3 pages, 30 users give exactly 3,
			// and 0 users give 0.
			if( pMsg.UserCount % 10 != 0 )
			{
				nSumPage = pMsg.UserCount / 10 + 1;
			}
			else
			{
				nSumPage = pMsg.UserCount / 10;
			}

			// Clamps an out-of-range page to the last index: with 3 pages, PageId 4 becomes 2,
			// while PageId 3 passes unchanged because the test is strictly greater. With 0 pages,
			// any positive PageId becomes -1.
			if( nCurPage > nSumPage)
			{
				nCurPage = nSumPage - 1;
			}

			nDataLen = pMsg.DataLen;
			// Copies only the first DataLen entries; slots beyond that keep whatever the previous
			// page or Clear left in them.
			for(int i = 0; i < nDataLen; i++)
			{			
				Data[i] = pMsg.Data[i];			
				
			}
			
		}

		#region --- PUBLIC METHODS --------------------------------------------------
		public PersonalRankData                     PersonalRankData
		{
			get
			{
				return personalRankData;
			}
		}
		//------------------------------------------------------------------
		#endregion // PUBLIC METHODS
	}
	#endregion // CLASS RankingData


}
