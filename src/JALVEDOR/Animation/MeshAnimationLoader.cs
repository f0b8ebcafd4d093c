/*
 * Builds MeshAnimationGroup objects from serialized animation bytes, one unit at a time, and
 * caches them by unit id. LoadAnimationGroup answers from the cache at once, or stores the
 * caller's callback and queues the bytes. TryProcessQueue starts a DeserializeBinary coroutine on
 * the shared MonoBehaviourUtility whenever nothing is loading. That coroutine caches the result,
 * calls and clears every stored callback for the id, then starts the next queued item. A
 * loadingSoldierID of zero marks the loader as idle.
 */
using UnityEngine;
using JALVEDOR.Animation.Serializer;
using JALVEDOR.Animation.Model;
using JALVEDOR.Animation.Data;
using System.Collections.Generic;
using JALVEDOR.Util;

namespace JALVEDOR.Animation
{
	public class MeshAnimationLoader
	{
		private static MeshAnimationLoader instance;

		private Dictionary<int, MeshAnimationGroup> cachedGroups;
		/// <summary>
		/// Holds every waiting callback per unit id until that unit's group has been built.
		/// </summary>
		private CallbackBucket<int, System.Action<MeshAnimationGroup>> callbacks;

		private Queue<QueueInfo> loadQueue;
		/// <summary>
		/// Id of the unit being deserialized, or 0 when no load is running.
		/// </summary>
		private int loadingSoldierID;

		private MonoBehaviourUtility monoInstance;

		private MeshAnimationLoader()
		{
			this.cachedGroups = new Dictionary<int, MeshAnimationGroup>();
			this.callbacks = new CallbackBucket<int, System.Action<MeshAnimationGroup>>();
			this.loadQueue = new Queue<QueueInfo>();

			monoInstance = MonoBehaviourUtility.Instance;
		}

		public static MeshAnimationLoader Instance
		{
			get {
				if(instance == null)
					instance = new MeshAnimationLoader();
				return instance;
			}
		}

		public MeshAnimationGroup GetAnimationGroupFromCache(int pSoldierId)
		{
			// Returns null both for unknown ids and for ids whose stored entry is null.
			if(this.cachedGroups.ContainsKey(pSoldierId) && this.cachedGroups[pSoldierId] != null)
				return this.cachedGroups[pSoldierId];
			return null;
		}
		
		public void UnloadAnimationGroupFromCache(int pUnitId)
		{
			if(this.cachedGroups.ContainsKey(pUnitId))
			{
				this.cachedGroups[pUnitId] = null;
				this.cachedGroups.Remove(pUnitId);
			}
		}
		
		public void LoadAnimationGroup(int pUnitId, byte[] pAnimationData, System.Action<MeshAnimationGroup> pCallback)
		{
			if(this.cachedGroups.ContainsKey(pUnitId) && this.cachedGroups[pUnitId] != null)
			{
				if(pCallback != null)
					pCallback(this.cachedGroups[pUnitId]);
			}
			else
			{
				if(pCallback != null)
					this.callbacks.Add(pUnitId, pCallback);
					
				QueueInfo info = new QueueInfo(pUnitId, pAnimationData);
				// QueueInfo equality compares only UnitId, so a repeat request for a queued or
				// loading unit adds its callback but no new work. For example, two calls for unit
				// 7 while 7 is loading both receive the same group when it finishes.
				if(!this.loadQueue.Contains(info) && this.loadingSoldierID != info.UnitId)
					this.loadQueue.Enqueue(info);
					
					
			}

			// Runs on both paths, so even a cache hit can start the next queued item when the
			// loader is idle.
			TryProcessQueue();
		}

		private void TryProcessQueue()
		{
			if(this.loadQueue.Count < 1) return;
			if(this.loadingSoldierID == 0)
			{
				QueueInfo queueInfo = this.loadQueue.Dequeue();
				this.loadingSoldierID = queueInfo.UnitId;
				monoInstance.StartCoroutine(DeserializeBinary(queueInfo.UnitId, queueInfo.AnimationData));
			}
		}

		private System.Collections.IEnumerator DeserializeBinary(int pSoldierId, byte[] binaryData)
		{
			MeshAnimationGroupSerializable groupSerializable = MeshAnimationProtobufHelper.DeserializeProtoObject<MeshAnimationGroupSerializable>(binaryData);
			
			MeshAnimationGroupData groupData = new MeshAnimationGroupData(groupSerializable);
			// The protobuf object's animation list is cleared once its data has been copied into
			// MeshAnimationGroupData.
			groupSerializable.animations.Clear();
			groupSerializable = null;
			MeshAnimationGroup group = null;
			
			yield return monoInstance.StartCoroutine(
				groupData.GetAnimationGroup(
					(MeshAnimationGroup groupResult) =>
					{
						group = groupResult;
					}
				)
			);
			// Yields one frame at a time until the GetAnimationGroup callback has delivered a
			// group.
			while(group == null)
			{
				yield return null;
			}

			this.cachedGroups[pSoldierId] = group;
			groupData = null;
			if(this.callbacks.Count(pSoldierId) > 0)
			{
				foreach(System.Action<MeshAnimationGroup> callback in this.callbacks.Get(pSoldierId))
				{
					if(callback != null)
						callback(group);
				}

				//Clear callbacks since they were already called.
				this.callbacks.Clear(pSoldierId);
			}

			// The id must be reset before TryProcessQueue, because that method only dequeues while
			// loadingSoldierID is 0.
			this.loadingSoldierID = 0;
			TryProcessQueue();
		}
			
		/// <summary>
		/// Queue entry whose Equals and == use only UnitId, while its hash also adds in the data
		/// length.
		/// </summary>
		private struct QueueInfo : System.IEquatable<QueueInfo>
		{
			public QueueInfo(int pUnitId, byte[] pAnimationData)
			{
				this.UnitId = pUnitId;
				this.AnimationData = pAnimationData;
			}
			
			public static QueueInfo None { get { return new QueueInfo(0, null); }}
			
			public int UnitId { get; set; }
			public byte[] AnimationData { get; set; }
			
			public bool Equals(QueueInfo other)
			{
				return this.UnitId == other.UnitId;
			}
			
			public override bool Equals (object obj)
			{
				//Check for null and compare run-time types.
				if (obj == null || !GetType().Equals(obj.GetType()))
					return false;

				QueueInfo other = (QueueInfo)obj;
				return this.Equals(other);
			}
			
			public override int GetHashCode ()
			{
				return (this.UnitId << 16) + this.AnimationData.Length;
			}
			
			public static bool operator == (QueueInfo a, QueueInfo b)
			{
				return a.Equals(b);
			}
			
			public static bool operator != (QueueInfo a, QueueInfo b)
			{
				return !(a == b);
			}
		}
	}
}
