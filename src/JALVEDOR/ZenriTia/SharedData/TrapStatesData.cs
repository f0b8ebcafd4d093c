using System.Collections.Generic;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.SharedData
{
	/// <summary>
	/// The ready state of every trap of one base, by building instance id.
	/// </summary>
	public class TrapStatesData
	{
		public Dictionary<int, TrapStateInfo> trapStates = new Dictionary<int, TrapStateInfo>();

		/// <summary>
		/// Adds the trap, or replaces what was known about it.
		/// </summary>
		public void RegisterTrapState(int pBuildingInstanceId, BuildingEntity pEntity, TrapState pState)
		{
			trapStates[pBuildingInstanceId] = new TrapStateInfo
			{
				BuildingInstanceId = pBuildingInstanceId,
				Entity = pEntity,
				ReadyState = pState
			};
		}

		/// <summary>
		/// Unknown ids are ignored.
		/// </summary>
		public void ChangeState(int pBuildingInstanceId, TrapState pState)
		{
			TrapStateInfo info;
			if (trapStates.TryGetValue(pBuildingInstanceId, out info))
			{
				info.ReadyState = pState;
				trapStates[pBuildingInstanceId] = info;
			}
		}

		/// <summary>
		/// An unknown trap counts as Ready.
		/// </summary>
		public TrapState GetStateByBuildingId(int pBuildingInstanceId)
		{
			TrapStateInfo info;
			return trapStates.TryGetValue(pBuildingInstanceId, out info) ? info.ReadyState : TrapState.Ready;
		}

		public void Clear()
		{
			trapStates.Clear();
		}

		public struct TrapStateInfo
		{
			public int BuildingInstanceId { get; set; }
			public BuildingEntity Entity { get; set; }
			public TrapState ReadyState { get; set; }
		}
	}
}
