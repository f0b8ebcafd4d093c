/*
 * Checks a replayed fight club battle against the synchronization values recorded for it. The
 * recorded values for each check id are queued. Each RecordSynchronizationCheck call consumes them
 * in order and compares them with the values produced now. ValidateSynchronization then looks for
 * queues that still hold values. Any mismatch latches anyIssueFound.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.Replay
{
	public class FightClubReplaySynchronizationValidator : DummyFightClubBattleRecorder
	{
		/// <summary>
		/// Maps each check id to the recorded values it still has to match, oldest first.
		/// </summary>
		private Dictionary<string, Queue<object>> synchronizationData;
		
		private bool anyIssueFound;
		
		public FightClubReplaySynchronizationValidator(ReplaySynchronizationData pSynchData)
		{
			synchronizationData = new Dictionary<string, Queue<object>>();
			
			if(pSynchData != null)
			{
				foreach(KeyValuePair<string, List<object>> kvp in pSynchData.SynchronizationData)
				{
					// The queue copies the list's elements, so dequeuing leaves pSynchData's lists
					// unchanged.
					synchronizationData.Add( kvp.Key, new Queue<object>(kvp.Value) );
				}
			}
			
			anyIssueFound = false;
		}
		
		public override void RecordSynchronizationCheck(string pCheckId, params object[] pDataList)
		{
			// An unknown check id is flagged. When too few recorded values remain for the passed
			// list, that is flagged too and the call leaves the queue untouched.
			if( synchronizationData.ContainsKey(pCheckId) )
			{	
				Queue<object> recordedData = synchronizationData[pCheckId];
				
				anyIssueFound |= !(recordedData.Count >= pDataList.Length);
				
				if( recordedData.Count >= pDataList.Length )
				{
					foreach(object currentData in pDataList)
					{
						object recordedObject = recordedData.Dequeue();
						
						// Example: queued [3, 7] and a call with (3, 8) dequeue both values and
						// flag the second.
						bool isObjectEquals = recordedObject.Equals(currentData);
						
						anyIssueFound |= !isObjectEquals;
					}
				}
			}
			else
			{
				anyIssueFound = true;
			}
		}
		
		public void ValidateSynchronization()
		{
			bool allSynchronizationValidated = true;
			
			foreach(KeyValuePair<string, Queue<object>> kvp in synchronizationData)
			{
				// Stays true only if every queue was fully consumed by the checks.
				allSynchronizationValidated &= (kvp.Value.Count == 0);
			}
		}
	}
}
