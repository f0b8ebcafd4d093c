/*
 * Keeps a star count for each passed mission id, plus a mission count and next refresh time that
 * are set together. Setting stars for an id replaces its old value, and unknown ids read 0 stars.
 * Clear empties the map and zeroes both values, while ResetPassedMissionInfo empties only the map.
 */
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.SharedData
{
	public class MissionSharedData
	{
		public const string SHARED_DATA = "JALVEDOR.SharedData.MissionSharedData.Data";

		private Dictionary<int, int> passedMissions;

		public MissionSharedData()
		{
			passedMissions = new Dictionary<int, int>();
		}
		
		public int MissionCount { get; private set;}
		public int NextRefreshUpdate { get; private set;}
		
		/// <summary>
		/// Returns the live key view, so it reflects later changes, and changing the dictionary
		/// while enumerating it throws.
		/// </summary>
		public ICollection<int> GetPassedMissions()
		{
			return passedMissions.Keys;
		}
			
		public void Clear()
		{
			ResetPassedMissionInfo();
			MissionCount = 0;
			NextRefreshUpdate = 0;
		}
		
		public int GetStarCount(int pMissionId)
		{
			if(passedMissions.ContainsKey(pMissionId))
			{
				return passedMissions[pMissionId];
			}
			
			return 0;
		}
		
		public void SetMissionCountInfo(int pCount, int pNextRefreshTime)
		{
			MissionCount = pCount;
			NextRefreshUpdate = pNextRefreshTime;
		}
		
		public void ResetPassedMissionInfo()
		{
			passedMissions.Clear();
		}
		
		public void SetPassedMissionInfo(int pMissionId, int pStars)
		{
			// Indexer assignment adds the id or overwrites its star count.
			passedMissions[pMissionId] = pStars;
		}
		
		public string GetDebugString()
		{
			string debugString = string.Empty;
			
			debugString += "Mission Count: " + MissionCount;
			debugString += "\nMission Refresh Time: " + NextRefreshUpdate;
			debugString += "\nPassed Missions: ";
			
			foreach(var kvp in passedMissions)
			{
				// Each pair is written as "[3, 2], ", so the string ends with a trailing comma and
				// space.
				debugString += "[" + kvp.Key + ", " + kvp.Value + "], ";
			}
			
			return debugString;
		}
	}
}
