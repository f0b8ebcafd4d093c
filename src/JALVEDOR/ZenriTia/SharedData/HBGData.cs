/*
 * Stores data for the HBG feature: attempt info and top battle ids per HBGMode, ranking entry
 * lists per HBGRanking, and lists of clearance infos, complete infos and wave times. Setters take
 * raw bytes and convert them with parseModeType or parseRankingType. Getters take the enum and
 * return 0 or null for missing keys. GetCompleteInfo picks which list backs a mode. Clear empties
 * every collection and resets the update type to NONE, but keeps rankingWave.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// Created lazily by either SetRefreshTime or SetBattleChances, so a mode set only through one
	/// of them reads 0 for the other field.
	/// </summary>
	public class AttemptInfo
	{
		public uint RefreshTime;
		public ushort BattleChances;
	}

	public class CompleteInfo
	{
		public bool IsCompleted;
	}

	/// <summary>
	/// Derives from CompleteInfo so GetCompleteInfo can return clearance entries in a CompleteInfo
	/// list.
	/// </summary>
	public class ClearanceInfo : CompleteInfo
	{
		public string CurrentTrophyIcon;
		public uint NextTrophyTime;
		public uint BestRecord;
		public uint FinalWaveRecord;
		public int NextGoalDescriptionID;
	}

	public class HBGData
	{
		/// <summary>
		/// Tag for which part changed; within this class only Clear writes it, resetting it to
		/// NONE, and the field starts at NONE as the enum default.
		/// </summary>
		public enum UpdateType
		{
			NONE						= 0,
			Attempt						= 1,
			Ranking						= 2,
			Clearance					= 3,
		};
		
		public const string HBG_DATA_ID						= "JALVEDOR.SharedData.HBGData" ;
		
		public HBGData()
		{
			attemptInfos		= new Dictionary<HBGMode, AttemptInfo>();
			topBattleIDs		= new Dictionary<HBGMode, ushort>();
			rankingInfos		= new Dictionary<HBGRanking, List<MSG_RESP_MONSTER_ATTACK_RANK_TEMP>>();
			clearanceInfos		= new List<ClearanceInfo>();
			completeInfos		= new List<CompleteInfo>();
			waveRecords			= new List<uint>();
		}
				
		public void Clear()
		{
			attemptInfos.Clear();
			topBattleIDs.Clear();
			rankingInfos.Clear();
			clearanceInfos.Clear();
			completeInfos.Clear();
			waveRecords.Clear();
			SetUpdateType(UpdateType.NONE);
		}
		
		public void SetUpdateType(UpdateType pType)
		{ 
			updateType = pType; 
		}
		
		public UpdateType GetUpdateType()
		{ 
			return updateType; 
		}
				
		//======	Ranking Wave	======//
		public void SetRankingWave(ushort pIndex)
		{ 
			rankingWave = pIndex; 
		}
		
		public ushort GetRankingWave()
		{ 
			return rankingWave; 
		}
		
		//======	Attempt	======//
		public void SetRefreshTime(byte pType, uint pValue)
		{
			// Enum.ToObject does not check that the byte is a named member, so an undefined byte
			// becomes its own key; NONE is used only if ToObject throws ArgumentException.
			HBGMode type = parseModeType(pType);
			
			if(!attemptInfos.ContainsKey(type))
				attemptInfos.Add(type, new AttemptInfo());
			
			// The entry is sure to exist here because of the check above.
			attemptInfos[type].RefreshTime = pValue;
		}
		
		public void SetBattleChances(byte pType, ushort pValue)
		{
			HBGMode type = parseModeType(pType);
			
			if(!attemptInfos.ContainsKey(type))
				attemptInfos.Add(type, new AttemptInfo());
			
			attemptInfos[type].BattleChances = pValue;
		}
		
		/// <summary>
		/// A mode with no attempt entry reads 0, the same as a stored 0.
		/// </summary>
		public uint GetRefreshTime(HBGMode pMode)
		{
			if(attemptInfos.ContainsKey(pMode))
				return attemptInfos[pMode].RefreshTime;
				
			return 0;
		}
		
		public ushort GetBattleChances(HBGMode pMode)
		{ 
			if(attemptInfos.ContainsKey(pMode))
				return attemptInfos[pMode].BattleChances;
				
			return 0;
		}
		
		/// <summary>
		/// Returns the stored object, so changes made by the caller show up in later getter calls;
		/// returns null for an unknown mode.
		/// </summary>
		public AttemptInfo GetAttemptInfo(HBGMode pMode)
		{
			if(attemptInfos.ContainsKey(pMode))
				return attemptInfos[pMode];
				
			return null;
		}
		
		//======	TopBattleID	======//
		public void SetTopBattleID(byte pType, ushort pValue)
		{
			HBGMode type = parseModeType(pType);
			
			// Indexer assignment adds a new mode or overwrites the previous id.
			topBattleIDs[type] = pValue;
		}
		
		public ushort GetTopBattleID(HBGMode pMode)
		{ 
			if(topBattleIDs.ContainsKey(pMode))
				return topBattleIDs[pMode];
				
			return 0; 
		}
		
		//======	Ranking	======//
		public void AddRankingInfo(byte pType, MSG_RESP_MONSTER_ATTACK_RANK_TEMP pInfo)
		{
			HBGRanking type = parseRankingType(pType);
			
			// The list is created on first use, and entries then pile up across calls until
			// ClearRankingInfo removes the type.
			if(!rankingInfos.ContainsKey(type))
				rankingInfos[type] = new List<MSG_RESP_MONSTER_ATTACK_RANK_TEMP>();
			
			rankingInfos[type].Add(pInfo);
		}
		
		public void ClearRankingInfo(byte pType)
		{
			HBGRanking type = parseRankingType(pType);
			
			// Removes the key itself, so GetRankingInfo then returns null rather than an empty
			// list.
			if(rankingInfos.ContainsKey(type))
				rankingInfos.Remove(type);
		}
		
		/// <summary>
		/// Returns the stored list or null; callers must handle null.
		/// </summary>
		public List<MSG_RESP_MONSTER_ATTACK_RANK_TEMP> GetRankingInfo(HBGRanking pRankingType)
		{ 
			if(rankingInfos.ContainsKey(pRankingType))
				return rankingInfos[pRankingType];
				
			return null;
		}

		//======	Clearance	======//
		public void AddClearanceInfo(ClearanceInfo pInfo)
		{ 
			clearanceInfos.Add(pInfo); 
		}
		
		public void ClearClearanceInfo()
		{
			clearanceInfos.Clear();
		}
		
		public List<ClearanceInfo> GetClearanceInfo()
		{
			return clearanceInfos;
		}

		//======	Complete info	======//
		public void AddCompleteInfo(CompleteInfo pInfo)		
		{ 
			completeInfos.Add(pInfo); 
		}
		
		public void ClearCompleteInfo()
		{
			completeInfos.Clear();
		}

		public List<CompleteInfo> GetCompleteInfo(HBGMode pMode)
		{
			List<CompleteInfo> infos = null;
			
			switch(pMode)
			{
				case HBGMode.TurfTactics:
					// ConvertAll builds a new list holding the same ClearanceInfo objects, so
					// adding to the result does not change clearanceInfos.
					infos = clearanceInfos.ConvertAll<CompleteInfo>(delegate(ClearanceInfo info) {	return info; });
					break;
					
				case HBGMode.BigBadBosses:
					// Unlike TurfTactics, this returns the stored list itself; any other mode
					// returns null.
					infos = completeInfos;
					break;
			}
			
			return infos;
		}
		
		//======	Wave Record	======//
		public void AddWaveRecord(uint pTime)
		{ 
			waveRecords.Add(pTime); 
		}
		
		public void ClearWaveRecord()
		{ 
			waveRecords.Clear(); 
		}
		
		/// <summary>
		/// An index outside 0..Count-1 returns 0, the same as a stored time of 0.
		/// </summary>
		public uint GetWaveRecord(int pIndex)
		{
			uint time = 0;
			
			if(pIndex >= 0 && pIndex < waveRecords.Count)
				time = (uint)waveRecords[pIndex];
			
			return time;
		}
		
		public int GetWaveRecordCount()
		{ 
			return waveRecords.Count; 
		}
		
		//======	Misc Function	======//
		public static bool HasSocialRanking(HBGMode pMode)
		{
			return pMode == HBGMode.TurfTactics;
		}
		
		public static bool HasTrophy(HBGMode pMode)
		{
			return pMode == HBGMode.TurfTactics;
		}
		
		//	Convert function
		public static HBGMode parseModeType(byte pType)
		{
			HBGMode type = HBGMode.NONE;
			try { type = (HBGMode)System.Enum.ToObject(typeof(HBGMode), pType); }
			catch(System.ArgumentException) { }
			
			return type;
		}
		
		private static HBGRanking parseRankingType(byte pType)
		{
			HBGRanking type = HBGRanking.NONE;
			try { type = (HBGRanking)System.Enum.ToObject(typeof(HBGRanking), pType); }
			catch(System.ArgumentException) { }
			
			return type;
		}
		
		private UpdateType				updateType;
		/// <summary>
		/// Set only through SetRankingWave and kept by Clear.
		/// </summary>
		private ushort					rankingWave;

		// HBG Mode Information
		private Dictionary<HBGMode, AttemptInfo>						attemptInfos;
		private Dictionary<HBGMode, ushort>								topBattleIDs;
		
		// HBG Ranking Information
		private Dictionary<HBGRanking, List<MSG_RESP_MONSTER_ATTACK_RANK_TEMP>>	rankingInfos;
		
		private List<ClearanceInfo> clearanceInfos;
		private List<CompleteInfo> completeInfos;
		
		// The time of each phase
		private List<uint>	waveRecords;
	}
}
