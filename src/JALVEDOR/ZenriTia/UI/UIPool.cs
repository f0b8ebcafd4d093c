/*
 * Provides one lazily created GameObject pool for UI objects that persists across scenes, plus a
 * helper that plays a particle effect from the pool and returns it once it stops.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using System.Collections;
	using JALVEDOR.Pool;
	using JALVEDOR.ZenriTia.Systems;
	using JALVEDOR.Singleton;
	using UnityEngine;
	
	public class UIPool : MonoBehaviour
	{
		private static UIPool instance;
		
		private GameObjectPool gameObjectPool;
		
		public static UIPool Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject instanceGO = new GameObject("_UIPool");
					DontDestroyOnLoad(instanceGO);
					// AddComponent runs Awake, so the pool exists before the first caller gets the
					// instance.
					instance = instanceGO.AddComponent<UIPool>();
					instanceGO.transform.parent = SingletonHolder.PermanentGameObjectParent;
				}
				
				return instance;
			}
		}
		
		private void Awake()
		{
			this.gameObjectPool = new GameObjectPool(this.gameObject);
		}
		
		public GameObject Spawn(GameObject pObj)
		{
			return this.gameObjectPool.Spawn(pObj);
		}
		
		public void Despawn(GameObject pObj)
		{
			this.gameObjectPool.Despawn(pObj);
		}
		
		public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Vector3 pPosition)
		{
			GameObject obj          = this.Spawn(pEmitter.gameObject);
			obj.transform.position  = pPosition;
			obj.SetActive(true);
			obj.particleSystem.Play();
			
			this.StartCoroutine(this.DespawnEmitterWhenFinished(obj.particleSystem));
		}
		
		public IEnumerator DespawnEmitterWhenFinished(ParticleSystem pEmitter)
		{
			while (pEmitter.isPlaying == true)
			{
				yield return null;
			}
			
			// A short extra wait follows the end of playback before the emitter returns to the
			// pool.
			yield return new WaitForSeconds(0.02f);
			
			this.Despawn(pEmitter.gameObject);
		}
	}
}
