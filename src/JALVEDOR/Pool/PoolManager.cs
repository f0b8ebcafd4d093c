/*
 * Unity component that owns a GameObjectPool parented to its own GameObject, fills it in Awake
 * from the serialized PoolSettings list, and passes spawn, despawn and clear calls on to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.Pool
{
	public class PoolManager : MonoBehaviour
	{
		public List<PoolSetting> PoolSettings;

		protected GameObjectPool gameObjectPool;

		void Awake ()
		{
			gameObjectPool = new GameObjectPool(gameObject);

			if (PoolSettings == null)
			{
				PoolSettings = new List<PoolSetting>();
			}

			foreach (PoolSetting setting in PoolSettings)
			{
				UpdatePool(setting.Prefab, setting.Capacity);
			}
		}

		/// <summary>
		/// Tops the idle count up to pCapacity: with 3 idle and a capacity of 5, two are created;
		/// with 5 or more idle the difference is zero or negative and nothing is created.
		/// </summary>
		private void UpdatePool (GameObject pPrefab, int pCapacity)
		{ 
			int currentCapacity = gameObjectPool.GetPoolCapacity(pPrefab);
			gameObjectPool.PreSpawn(pPrefab, pCapacity - currentCapacity);
		}

		public void RegisterPrefab (GameObject pPrefab, int pCapacity = 1)
		{
			UpdatePool(pPrefab, pCapacity);
		}

		public virtual GameObject Spawn (GameObject pObj)
		{
			return gameObjectPool.Spawn(pObj);
		}
		
		public virtual void Despawn (GameObject pObj)
		{
			gameObjectPool.Despawn(pObj);
		}

		public virtual void CleanAll ()
		{
			gameObjectPool.ClearAll();
		}
	} 

	[System.Serializable]
	public class PoolSetting
	{
		public GameObject Prefab;

		public int Capacity;

		public PoolSetting (GameObject pPrefab, int pCapacity)
		{
			Prefab = pPrefab;
			Capacity = pCapacity;
		}
	} 
}
