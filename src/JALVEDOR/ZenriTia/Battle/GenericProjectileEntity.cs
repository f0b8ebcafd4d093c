/*
 * Binds the first AbstractProjectileFlyer found on the object or its children, inactive ones
 * included, to a shared update group and relays its hit event. FireProjectile stores the caller's
 * damage delegate and launches the flyer. When the flyer reports a hit or expiry, the handler runs
 * that delegate and then expires the entity so the pool reclaims it. With no flyer found, firing
 * does nothing.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    class GenericProjectileEntity : AbstractProjectileEntity
    {
        private AbstractProjectileFlyer projectileFlyer;
        public System.Action<AbstractProjectileFlyer> OnHitPayloadDelegate;
        private Util.JalvedorBehaviourUpdateGroup projectileUpdater;

        
        public GenericProjectileEntity(GameObject gameObject, Util.JalvedorBehaviourUpdateGroup pProjectileUpdater) : base(gameObject)
        {
            projectileUpdater = pProjectileUpdater;
            var flyers = gameObject.GetComponentsInChildren<AbstractProjectileFlyer>(true);

            if (flyers.Length > 0)
            {
                projectileFlyer = flyers[0];
                projectileFlyer.OnProjectileHitTarget += ProjectileHitTargetEventHandler;
                projectileFlyer.Init();

                projectileUpdater.AddMonoBehaviour(projectileFlyer);
            }
        }

        public override AbstractProjectileFlyer Flyer
        {
            get
            {
                return projectileFlyer;
            }
        }

        public override void FireProjectile(Vector3 pLaunchPosition, Vector3 pDirection, Vector3 pTargetPosition, System.Action<AbstractProjectileFlyer> pDamagePayloadDelegate, Transform pTrackingTarget = null)
        {
            // Also covers a destroyed SceneObject, which Unity's null check reports as null.
            if(projectileFlyer == null || SceneObject == null)
            {
                return;
            }

            // Replaced on every fire, so each shot delivers its own payload; it must be non-null
            // because the hit handler calls it unchecked.
            this.OnHitPayloadDelegate = pDamagePayloadDelegate;
            projectileFlyer.Fire(pLaunchPosition, pDirection, pTargetPosition, pTrackingTarget);
        }


        /// <summary>
        /// Delivers the hit payload and returns self to the pool.
        /// </summary>
        /// <param name="pFlyer"></param>
        protected void ProjectileHitTargetEventHandler(AbstractProjectileFlyer pFlyer)
        {
            this.OnHitPayloadDelegate(pFlyer);
            ExpireProjectile();
        }

        public override void Dispose()
        {
            // ReferenceEquals skips Unity's destroyed-object null check, so a flyer whose object
            // is already gone is still unregistered and unsubscribed.
            if (!ReferenceEquals(projectileFlyer, null))
            {
                projectileUpdater.RemoveMonoBehaviour(projectileFlyer);
                projectileFlyer.OnProjectileHitTarget -= ProjectileHitTargetEventHandler;
            }
            base.Dispose();
        }
    }
}
