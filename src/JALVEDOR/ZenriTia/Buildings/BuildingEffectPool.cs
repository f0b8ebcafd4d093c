/*
 * Pool for building effects that outlives scene loads and is created lazily on first Instance
 * access. SpawnAndPlayEmitter activates and plays a pooled copy at a world position. A coroutine
 * then despawns it either after a fixed duration or once the system stops playing.
 */
using JALVEDOR.Pool;
using JALVEDOR.Singleton;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BuildingEffectPool : PoolManager
	{
		private static BuildingEffectPool instance = null;
		public static BuildingEffectPool Instance
		{
			get
			{
				if(instance == null)
				{
					var gameObj = new GameObject("_BuildingEffectPool");
					// Keeps the pool and its pooled effects across scene changes.
					GameObject.DontDestroyOnLoad(gameObj);

					instance = gameObj.AddComponent<BuildingEffectPool>();
					gameObj.transform.parent = SingletonHolder.PermanentGameObjectParent;
				}

				return instance;
			}
		}

		public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Vector3 pPosition, float pDuration = 0f)
		{
			var emitter = this.Spawn(pEmitter.gameObject);
            emitter.transform.position = pPosition;
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();

			// A duration of zero (the default) or less falls back to waiting for the system to
			// finish, so a looping system that never stops is then never despawned.
			if(pDuration > 0f)
			{
				StartCoroutine(this.DespawnAfterTimeIsOut(emitter.particleSystem, pDuration));
			}
			else
			{
				StartCoroutine(this.DespawnEmitterWhenFinished(emitter.particleSystem));
			}
		}

		IEnumerator DespawnAfterTimeIsOut(ParticleSystem pEmitter, float pDuration)
		{
			yield return new WaitForSeconds(pDuration);
			this.Despawn(pEmitter.gameObject);
		}

		IEnumerator DespawnEmitterWhenFinished(ParticleSystem pEmitter)
		{
			while(pEmitter.isPlaying)
			{
				yield return null;
			}
			
			this.Despawn(pEmitter.gameObject);
		}
	}
}
