/*
 * Serves battle time from recorded per-frame data instead of the clock. Before the first
 * AdvanceFrame, the index is -1 and the values come from StartTime. Each call then loads the next
 * frame's recorded time, delta and frame number.
 */
using JALVEDOR;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	public class ReplayTime : ITime
	{
		private ReplayTimeData replayData;
		private int currentTimeIndex;
		private ReplayTimeData.TimeData currentTimeData;
		
		public ReplayTime(ReplayTimeData pReplayData)
		{
			replayData = pReplayData;
			
			currentTimeData = replayData.StartTime;
			currentTimeIndex = -1;
		}
		
		#region ITime implementation
		
		/// <summary>
		/// Gets the index of the current time.
		/// </summary>
		/// <value>The index of the current time.</value>
		public int CurrentTimeIndex{ get{ return currentTimeIndex; } }
		
		/// <summary>
		/// This is the recorded frame value, separate from CurrentTimeIndex, which counts
		/// AdvanceFrame calls from -1.
		/// </summary>
		public int CurrentFrame{ get{ return currentTimeData.Frame; } }

		public float DeltaTime{ get{ return currentTimeData.Delta; } }

		public float Time{ get{ return currentTimeData.Time; } }
		#endregion
		
		public void AdvanceFrame()
		{
			++currentTimeIndex;
			
			currentTimeData = replayData.GetTimeData(currentTimeIndex);
		}
		
		public bool IsOver()
		{
			// Becomes true once the index reaches FrameCount, i.e. after FrameCount + 1 advances.
			return currentTimeIndex >= replayData.FrameCount;
		}
	}
}
