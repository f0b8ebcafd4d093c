/*
 * Keeps an index-addressed list of UI components spawned from one shared GameObject pool, so a
 * repeated request for the same slot reuses the instance already made. Initialize must run first
 * to build the pool and pre-spawn copies of the prefab. SpawnObject then returns the cached
 * component or spawns and appends a new one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.UI
{
    public class UIObjectCache<ObjectT> where ObjectT : UnityEngine.MonoBehaviour
    {
        private JALVEDOR.Pool.GameObjectPool objPool;
        private List<ObjectT> cacheList;

        public void Initialize(GameObject pParent, GameObject pPrefab, int pCapacity)
        {
        	if(pPrefab == null)
        	{
        		return;
        	}

			// The pool is built only once, so later calls with another prefab or capacity change
			// nothing.
			if(objPool == null)
			{
            	objPool = new JALVEDOR.Pool.GameObjectPool(pParent);
            	objPool.PreSpawn(pPrefab, pCapacity);
        	}
		}

		public ObjectT SpawnObject(GameObject pPrefab, string pName, int pIndex)
		{
			if(pPrefab == null)
			{
				return null;
			}

			if(cacheList == null)
			{
				cacheList = new List<ObjectT>();
			}

			ObjectT lComponent;

			// An out-of-range index appends instead of placing: index 5 on a two-item list stores
			// the new object at index 2.
			if(pIndex >= 0 && pIndex < cacheList.Count)
			{
				lComponent = cacheList[pIndex];
			}
			else
			{
				lComponent = SpawnObject<ObjectT>(pPrefab, pName);
				cacheList.Add(lComponent);
			}

		    return lComponent;
		}

		private T SpawnObject<T>(GameObject pPrefab, string pName) where T : MonoBehaviour 
		{
			GameObject lGameObject = objPool.Spawn(pPrefab);
			// The pooled instance takes the prefab's local position and scale.
			lGameObject.transform.localPosition = pPrefab.transform.localPosition;
			lGameObject.transform.localScale = pPrefab.transform.localScale;

			lGameObject.SetActive(true);

			if(pName != null)
			{
				lGameObject.name = pName;
			}
			
			return (T)lGameObject.GetComponent(typeof(T));
		}

		public int GetCount()
		{
			if(cacheList != null)
			{
				return cacheList.Count;
			}

			return 0;
		}

		public ObjectT GetObject(int pIndex)
		{
			if(cacheList != null && pIndex >= 0 && pIndex < cacheList.Count)
			{
				return cacheList[pIndex];
			}

			return null;
		}

		public void Clear()
		{
			if(objPool != null)
			{
				objPool.ClearAll();
			}

			if(cacheList != null)
			{
				cacheList.Clear();
			}
		}
    }
}
