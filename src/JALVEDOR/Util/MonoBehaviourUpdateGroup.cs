/*
 * Updates a group of behaviours from one place. A dictionary maps each behaviour's instance ID to
 * its list index, so removal is a direct lookup rather than a search. Update calls
 * UpdateMonoBehaviour on each member that is enabled and active, in list order.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.AI;

namespace JALVEDOR.Util
{
	public class MonoBehaviourUpdateGroup<T> where T : MonoBehaviour, IUpdatableMonoBehaviour
	{
		private Dictionary<int, int> monoBehaviourIdToIndex;

		protected AStarList<T> monoBehaviourList;

		public MonoBehaviourUpdateGroup ()
		{
			monoBehaviourList = new AStarList<T> ();
			monoBehaviourIdToIndex = new Dictionary<int, int> ();
		}

		public void AddMonoBehaviour (T pBehaviour)
		{
			// The index is recorded before Add, so it matches the slot the behaviour ends up in.
			monoBehaviourIdToIndex [pBehaviour.GetInstanceID ()] = monoBehaviourList.Count;
			monoBehaviourList.Add (pBehaviour);
		}

		public void RemoveMonoBehaviour (T pBehaviour)
		{
			int instanceID = pBehaviour.GetInstanceID ();
			// Removing a behaviour that was never added does nothing.
			if (monoBehaviourIdToIndex.ContainsKey (instanceID)) {
				int removalIndex = monoBehaviourIdToIndex [instanceID];
				monoBehaviourList.RemoveAtIgnoreOrdering (removalIndex);
				monoBehaviourIdToIndex.Remove (instanceID);

				if (removalIndex < monoBehaviourList.Count) {
					//The movement meant the one previously at the last index has moved to the removed location.  So update its mapping.
					T movedBehaviour = monoBehaviourList [removalIndex];
					monoBehaviourIdToIndex [movedBehaviour.GetInstanceID ()] = removalIndex;
				}
			}
		}

		public virtual void Update ()
		{
			for (int i = 0; i < monoBehaviourList.Count; i++) {
				T monoBehaviour = monoBehaviourList [i];
				// Disabled or inactive members stay in the group and are only skipped.
				if (monoBehaviour.enabled && monoBehaviour.gameObject.activeInHierarchy) {
					monoBehaviour.UpdateMonoBehaviour ();
				}
			}
		}
	}
}
