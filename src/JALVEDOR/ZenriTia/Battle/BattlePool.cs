using JALVEDOR.ZenriTia.UI;
using JALVEDOR.Pool;
using System;
using System.Collections;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// PoolManager dedicated for battle that brings convenient methods to use.
    /// </summary>
    public class BattlePool : PoolManager
    {
        public static BattlePool Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// Only the first call creates the pool; later calls, even with another parent, keep the
        /// existing instance.
        /// </summary>
        public static void Create(GameObject pParent)
        {
            if(BattlePool.Instance == null)
            {
                var gameObj = new GameObject("_BattlePool");
                BattlePool.Instance = gameObj.AddComponent<BattlePool>();
                gameObj.transform.parent = pParent.transform;
                BattlePool.Instance.CachedTransform = gameObj.transform;
            }
        }

        /// <summary>
        /// CleanAll runs before the instance is cleared, so a later Create starts from an empty
        /// pool.
        /// </summary>
        public static void Dispose()
        {
            if(BattlePool.Instance != null)
            {
                BattlePool.Instance.CleanAll();
                BattlePool.Instance = null;
            }
        }

        public Transform CachedTransform { get; private set; }
        
        /// <summary>
        /// Spawn the prefab based on type. It will also update the transform based on the pTarget's transform and pOffset.
        /// It will
        /// 1) position the prefab at pTarget position + pOffset.
        /// 2) set the prefab's parent to pTarget
        /// 3) activates the prefab 
        /// 4) automatically despawns the prefab when Particle System attached to the prefab ends.
        /// Returns the prefab GameObject.
        /// </summary>
        public GameObject SpawnAndPlayEmitter(ParticleSystem pEmitter, Transform pTarget, Vector3 pOffset, bool pIsParent = true, bool pIsLockRotation = false, Action<GameObject> pOnActivated = null, Action<GameObject> pOnDeactivated = null)
        {
            // Returns the spawned object so the caller can keep a handle; it is despawned once its
            // particle system stops playing.
            var emitter = this.Spawn(pEmitter.gameObject);

            if(pIsParent)
            {
                emitter.transform.parent = pTarget;
                emitter.transform.localPosition = pOffset;
                
                if(!pIsLockRotation)
                {
                    emitter.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                emitter.transform.position = pTarget.position;
            }
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();

            if(pOnActivated != null)
            {
                pOnActivated(emitter);
            }
            
            StartCoroutine(this.DespawnEmitterWhenFinished(emitter.particleSystem, pOnDeactivated));

            return emitter;
        }

        /// <summary>
        /// Unlike the overload above, lifetime is fixed by pTime rather than by the particle system
        /// finishing, so looping emitters still return to the pool.
        /// </summary>
        public void SpawnAndPlayEmitter(ParticleSystem pEmitter, float pTime, Transform pTarget, Vector3 pOffset, bool pIsParent = true, bool pIsLockRotation = false, Action<GameObject> pOnActivated = null, Action<GameObject> pOnDeactivated = null)
        {
            var emitter = this.Spawn(pEmitter.gameObject);

            if(pIsParent)
            {
                emitter.transform.parent = pTarget;
                emitter.transform.localPosition = pOffset;
                
                if(!pIsLockRotation)
                {
                    emitter.transform.localRotation = Quaternion.identity;
                }
            }
            else
            {
                // Without parenting only the position is copied; pOffset and rotation are ignored
                // on this path.
                emitter.transform.position = pTarget.position;
            }
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();

            if(pOnActivated != null)
            {
                pOnActivated(emitter);
            }

            StartCoroutine(this.DespawnEmitterWhenTimePass(emitter.particleSystem, pTime, pOnDeactivated));
        }

        /// <summary>
        /// Spawn the prefab based on type. Also spawn at the designated position and rotation.
        /// It will
        /// 1) position the prefab at pPosition
        /// 2) set the prefab's orientation as pOrientation
        /// 3) activates the prefab 
        /// 4) automatically despawns the prefab when Particle System attached to the prefab ends.
        /// Note: there is no parent setting for this method.
        /// </summary>
        public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Vector3 pPosition, Quaternion pOrientation)
        {
            var emitter = this.Spawn(pEmitter.gameObject);
            emitter.transform.position = pPosition;
            emitter.transform.rotation = pOrientation;
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();
            
            StartCoroutine(this.DespawnEmitterWhenFinished(emitter.particleSystem));
        }

        /// <summary>
        /// Spawn the prefab based on type. Also spawn at the designated position.
        /// It will
        /// 1) position the prefab at pPosition
        /// 2) activates the prefab 
        /// 3) automatically despawns the prefab when Particle System attached to the prefab ends.
        /// Note: there is no parent setting for this method.
        /// </summary>
        public void SpawnAndPlayEmitter(ParticleSystem pEmitter, Vector3 pPosition, System.Action<GameObject> pOnDeactivated = null)
        {
            var emitter = this.Spawn(pEmitter.gameObject);
            emitter.transform.position = pPosition;
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();
            
            StartCoroutine(this.DespawnEmitterWhenFinished(emitter.particleSystem, pOnDeactivated));
        }
        
         /// <summary>
        /// Spawn the prefab based on type. Also spawn at the designated position.
        /// It will
        /// 1) position the prefab at pPosition
        /// 2) activates the prefab 
        /// 3) automatically despawns the prefab when pTime seconds have passed.
        /// Note: there is no parent setting for this method.
        /// </summary>
        public void SpawnAndPlayEmitter(ParticleSystem pEmitter, float pTime, Vector3 pPosition)
        {
            var emitter = this.Spawn(pEmitter.gameObject);
            emitter.transform.position = pPosition;
            
            emitter.SetActive(true);
            emitter.particleSystem.Play();
            
            StartCoroutine(this.DespawnEmitterWhenTimePass(emitter.particleSystem, pTime, null));
        }

        /// <summary>
        /// Polls once per frame until the system stops; a looping system never stops, so it is
        /// never despawned here.
        /// </summary>
        public IEnumerator DespawnEmitterWhenFinished(ParticleSystem pEmitter, Action<GameObject> pOnDeactivated = null)
        {
            while(pEmitter.isPlaying)
            {
                yield return null;
            }

            // Line this up as close with the end of Update loop as possible.
            yield return new WaitForSeconds(0.02f);
            
            this.Despawn(pEmitter.gameObject);
            
            if(pOnDeactivated != null)
            {
                // Runs after Despawn, so the object passed in is already back in the pool.
                pOnDeactivated(pEmitter.gameObject);
            }
        }

        public IEnumerator DespawnEmitterWhenTimePass(ParticleSystem pEmitter, float pTime, Action<GameObject> pOnDeactivated = null)
        {
            yield return new WaitForSeconds(pTime);
            
            this.Despawn(pEmitter.gameObject);
            
            if(pOnDeactivated != null)
            {
                pOnDeactivated(pEmitter.gameObject);
            }
        }

        /// <summary>
        /// Resets local position, rotation and scale because a pooled instance may keep values from
        /// its previous parent.
        /// </summary>
        public TargetFollowingStatus SpawnFollowingStatusBar(GameObject pPrefab, GameObject pRoot)
        {
			var prefab    = Spawn(pPrefab);
			prefab.transform.parent = pRoot.transform;
			prefab.transform.localPosition = Vector3.zero;
			prefab.transform.localRotation = Quaternion.identity;
			prefab.transform.localScale    = Vector3.one;
			NGUITools.SetActive(prefab, true);
			
			var result = prefab.GetComponent<TargetFollowingStatus>();
            return result;
		}
    }
}
