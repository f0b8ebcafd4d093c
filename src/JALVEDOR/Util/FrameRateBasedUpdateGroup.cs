using System.Collections.Generic;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Updates many behaviours spread over frames: each member is updated once every pUpdateInterval
	/// seconds or every frame, whichever is less often, by updating one slice of the members per
	/// frame in turn. Members that need the real time between their updates track it themselves.
	/// </summary>
	public class FrameRateBasedUpdateGroup<T> where T : IUpdatableJalvedorBehaviour
	{
		private readonly List<T> members = new List<T>();
		private readonly float updateInterval;
		private int nextMember;

		public FrameRateBasedUpdateGroup(float pUpdateInterval)
		{
			updateInterval = pUpdateInterval;
		}

		public void AddMonoBehaviour(T pBehaviour)
		{
			members.Add(pBehaviour);
		}

		public void RemoveMonoBehaviour(T pBehaviour)
		{
			int index = members.IndexOf(pBehaviour);
			if (index < 0)
			{
				return;
			}
			members.RemoveAt(index);
			if (index < nextMember)
			{
				--nextMember;
			}
		}

		public void Update(ITime pTime)
		{
			if (members.Count == 0)
			{
				return;
			}

			// With 0.01 s frames and a 0.04 s interval the members are split in four slices.
			int slices = pTime.DeltaTime > 0 ? (int) (updateInterval / pTime.DeltaTime) : 1;
			slices = UnityEngine.Mathf.Clamp(slices, 1, members.Count);
			int count = (members.Count + slices - 1) / slices;

			for (int i = 0; i < count && members.Count > 0; ++i)
			{
				if (nextMember >= members.Count)
				{
					nextMember = 0;
				}
				T member = members[nextMember++];
				if (member.IsEnabled)
				{
					member.UpdateMonoBehaviour(pTime);
				}
			}
		}
	}
}
