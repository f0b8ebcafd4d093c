/*
 * Pairs a scene GameObject with its flyer. Subclasses fire the flyer and call ExpireProjectile
 * when the shot ends, which raises OnProjectileExpire so the owning ProjectilePool can take the
 * entity back. Dispose destroys the GameObject for good.
 */
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public abstract class AbstractProjectileEntity
    {
        public abstract AbstractProjectileFlyer Flyer { get; }

        public AbstractProjectileEntity(GameObject gameObject)
        {
            this.SceneObject = gameObject;
        }
        /// <summary>
        /// ProjectilePool subscribes here once per entity.
        /// </summary>
        public event Action<AbstractProjectileEntity> OnProjectileExpire;


        public GameObject SceneObject
        {
            get;
            private set;
        }


        /// <summary>
        /// End of life
        /// </summary>
        public virtual void Dispose()
        {
            if (SceneObject != null)
            {
                GameObject.Destroy(this.SceneObject);
            }
        }

        protected void ExpireProjectile()
        {
            if (OnProjectileExpire != null)
            {
                OnProjectileExpire(this);
            }
        }


        public abstract void FireProjectile(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Action<AbstractProjectileFlyer> pDamagePayloadDelegate, Transform pMainTargetTrackingTransform = null);
    }
}
