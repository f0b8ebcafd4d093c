/*
 * Keeps idle GameObject instances in one queue per prefab, keyed by the prefab's instance id, and
 * records for every created instance which prefab it came from. PreSpawn fills a queue with
 * inactive children of the parent object, Spawn dequeues one or creates it on demand, and Despawn
 * deactivates an instance and uses that record to return it to its prefab's queue. Clearing
 * destroys queued instances only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Pool
{
	public class GameObjectPool
	{
		protected Dictionary<int, Queue<GameObject>> 	objectPoolDict;
		protected GameObject 							parentObject;
		/// <summary>
		/// Maps each created instance's id to its prefab's id; Despawn needs an entry here, so it
		/// accepts only instances made by CreateInstance.
		/// </summary>
		protected Dictionary<int, int>					instantiatedObjectIds;

		//constructor
		public GameObjectPool(GameObject pParent)
		{
			objectPoolDict = new Dictionary<int, Queue<GameObject>>();

			parentObject = pParent;

			instantiatedObjectIds = new Dictionary<int, int>();
		}

		/// <summary>
		/// Counts idle queued instances only, not ones currently spawned out.
		/// </summary>
		public int GetPoolCapacity(GameObject pPrefab)
		{
			int prefabKey = GetPrefabID(pPrefab);
			if (!objectPoolDict.ContainsKey(prefabKey))
			{
				return 0;
			}
			return objectPoolDict[prefabKey].Count;
		}

		public virtual void PreSpawn (GameObject pPrefab, int pCapacity)
		{
			int prefabKey = GetPrefabID(pPrefab);
			if (!objectPoolDict.ContainsKey(prefabKey))
			{
				objectPoolDict.Add(prefabKey, new Queue<GameObject>());
			}

			for (int i = 0; i < pCapacity; i++)
			{
				GameObject go = CreateInstance(pPrefab);
				go.transform.parent = parentObject.transform;
				go.SetActive(false);

				objectPoolDict[prefabKey].Enqueue(go);
			}
		}

		public virtual GameObject Spawn (GameObject pPrefab)
		{
			int prefabKey = GetPrefabID(pPrefab);

			// The instance comes back as stored, inactive and under the parent, so the caller
			// activates and places it.
			if (objectPoolDict.ContainsKey(prefabKey) && objectPoolDict[prefabKey].Count > 0)
			{
				Queue<GameObject> queue = objectPoolDict[prefabKey];

				GameObject instance = queue.Dequeue();

				return instance;
			}
			else
			{
				//prepool underlying 1 instance and return
				PreSpawn(pPrefab, 1);

				// PreSpawn has just queued one instance, so this recursive call returns it through
				// the first branch.
				GameObject objGo = Spawn(pPrefab);

				return objGo;
			}
		}

		public virtual void Despawn (GameObject pObj)
		{
			pObj.SetActive(false);
			
			pObj.transform.parent = parentObject.transform;
			
			// The prefab is found through the creation record, and its queue is recreated if
			// ClearPool removed it.
			int prefabKey = instantiatedObjectIds[pObj.GetInstanceID()];
			if (!objectPoolDict.ContainsKey(prefabKey))
			{
				objectPoolDict.Add(prefabKey, new Queue<GameObject>());
			}
			Queue<GameObject> queue = objectPoolDict[prefabKey];
			queue.Enqueue(pObj);
		}

		public virtual void ClearPool (GameObject pPrefab)
		{
			ClearPool(GetPrefabID(pPrefab));
		}

		public virtual void ClearPool (int pPrefabKey)
		{
			// Instances spawned out at this time are not destroyed and keep their records.
			if (objectPoolDict.ContainsKey(pPrefabKey) && objectPoolDict[pPrefabKey].Count > 0)
			{
				foreach (GameObject go in objectPoolDict[pPrefabKey])
				{
					DestroyInstance(go);
				}

				objectPoolDict[pPrefabKey].Clear();
				objectPoolDict.Remove(pPrefabKey);
			}
		}

		public virtual void ClearAll()
		{
			//empty all queues
			foreach (int i in objectPoolDict.Keys)
			{
				foreach (GameObject go in objectPoolDict[i])
				{
					DestroyInstance(go);
				}
			}

			// Any instance still spawned out now has no record for Despawn to find.
			instantiatedObjectIds.Clear();
			
			objectPoolDict.Clear();
		}

		public virtual GameObject CreateInstance (GameObject pPrefab)
		{
			GameObject go = (GameObject)Object.Instantiate(pPrefab);

			instantiatedObjectIds.Add(go.GetInstanceID(), pPrefab.GetInstanceID());

			return go;
		}
		
		public virtual void DestroyInstance (GameObject pObj)
		{
			instantiatedObjectIds.Remove(pObj.GetInstanceID());

			// Unity carries out Destroy at the end of the current frame.
			Object.Destroy(pObj);
		}

		public static int GetPrefabID (GameObject go)
		{
			return go.GetInstanceID();
		}
		
	} 
}
