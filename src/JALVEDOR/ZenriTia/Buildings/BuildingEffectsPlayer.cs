/*
 * Plays a building's lifecycle effects at its position. Damage and destroy effects go through
 * BattlePool, while place, upgrade and select effects go through BuildingEffectPool, and OnStart
 * registers those prefabs with one pooled copy each. Damage effects are counted up on spawn and
 * back down by BattlePool's deactivation callback, which caps how many run at once. Subclasses add
 * effects by overriding the virtual handlers and OnStart.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.UI;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    [Serializable]
    [DisallowMultipleComponent]
    public class BuildingEffectsPlayer : MonoBehaviour
    {
        #region Fields
        protected const int MAX_SPAWN_AMOUNT = 3;

        [SerializeField]
        protected ParticleSystem DamageEffect;

        [SerializeField]
        protected ParticleSystem DestroyEffect;

        [SerializeField]
        protected ParticleSystem PlaceEffect;

        [SerializeField]
        protected ParticleSystem UpgradeEffect;

        [SerializeField]
        protected ParticleSystem SelectEffect;

        private Transform cachedTransform;
        /// <summary>
        /// Looks up transform only on first use and reuses the cached value after that.
        /// </summary>
        public Transform CachedTransform
        {
            get
            {
                if(this.cachedTransform == null)
                {
                    this.cachedTransform = transform;
                }

                return this.cachedTransform;
            }
        }

        /// <summary>
        /// Number of damage effects spawned and not yet despawned.
        /// </summary>
        private int damageEffectCount;
        #endregion

        #region Method
        // public
        public virtual void OnBuildingReceiveDamage()
        { 
            if(this.DamageEffect != null)
            {
                // truncate damage effect spawned if more than 3
                if(damageEffectCount > MAX_SPAWN_AMOUNT)
                {
                    // Counts 0 through 3 let the spawn proceed, so up to four damage effects can
                    // be live at once; a call made while four are live is dropped.
                    return;
                }
                
                ++damageEffectCount;
                // This overload despawns the effect about 0.02 s after it stops playing and then
                // calls OnDamageDone, which frees a slot.
                BattlePool.Instance.SpawnAndPlayEmitter(this.DamageEffect, this.CachedTransform.position, OnDamageDone);
            }
        }

        /// <summary>
        /// Runs once per finished damage effect, so each increment is matched by one decrement.
        /// </summary>
        void OnDamageDone(GameObject pObj)
        {
            --damageEffectCount;
        }

        public virtual void OnBuildingDestroyed()
        {
            if(this.DestroyEffect != null)
            {
                BattlePool.Instance.SpawnAndPlayEmitter(this.DestroyEffect, this.CachedTransform.position);
            }
        }

        public virtual void OnBuildingPlaced()
        {
            if(this.PlaceEffect != null)
            {
                BuildingEffectPool.Instance.SpawnAndPlayEmitter(this.PlaceEffect, this.CachedTransform.position);
            }
        }

        public virtual void OnBuildingUpgraded()
        {
            if(this.UpgradeEffect != null)
            {
                BuildingEffectPool.Instance.SpawnAndPlayEmitter(this.UpgradeEffect, this.CachedTransform.position);
            }
        }

        public virtual void OnBuildingSelected()
        {
            if(this.SelectEffect != null)
            {
                BuildingEffectPool.Instance.SpawnAndPlayEmitter(this.SelectEffect, this.CachedTransform.position);
            }
        }

        // protected
        void Start()
        {
            // Start is private, so subclasses hook in by overriding OnStart rather than Start.
            OnStart();
        }

        protected virtual void OnStart()
        {
            if(this.PlaceEffect != null)
            {
                BuildingEffectPool.Instance.RegisterPrefab(this.PlaceEffect.gameObject, 1);
            }

            if(this.UpgradeEffect != null)
            {
                BuildingEffectPool.Instance.RegisterPrefab(this.UpgradeEffect.gameObject, 1);
            }

            if(this.SelectEffect != null)
            {
                BuildingEffectPool.Instance.RegisterPrefab(this.SelectEffect.gameObject, 1);
            }

            damageEffectCount = 0;
        }
        #endregion
    }
}
