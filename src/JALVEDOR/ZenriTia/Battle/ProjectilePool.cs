/*
 * Recycles projectile entities for one asset through a stack. The constructor preloads
 * pInitialCount entities, each built by the creation callback, parented under BattlePool and
 * subscribed so that its expiry pushes it back. GetProjectileEntity pops one, loading a new entity
 * first when the stack is empty. Dispose destroys the idle entities and the sample, then marks the
 * pool so entities still in flight are destroyed when they expire.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class ProjectilePool
    {
        public delegate AbstractProjectileEntity CreateProjectileEntityCallback(GameObject projectileObject);

        Stack<AbstractProjectileEntity> dataPool;
        bool isDisposed;
        AbstractProjectileEntity dummyProjectile;
        CreateProjectileEntityCallback projectileEntityCreationCallback;
        string assetName;

        public ProjectilePool(string pProjectileAssetName, CreateProjectileEntityCallback pProjectileCreationCallback, int pInitialCount = 1)
        {
            // Capacity is twice the preload count, leaving room for as many extra entities again
            // before the stack resizes.
            dataPool = new Stack<AbstractProjectileEntity>(pInitialCount * 2);
            assetName = pProjectileAssetName;
            projectileEntityCreationCallback = pProjectileCreationCallback;
            isDisposed = false;

            for (int i = 0; i < pInitialCount; i++)
            {
                LoadProjectile();
            }
        }

        public CreateProjectileEntityCallback ProjectileEntityCallback
        {
            get
            {
                return projectileEntityCreationCallback;
            }
        }


        private void ReturnProjectileEntity(AbstractProjectileEntity pEntity)
        {
            if (!isDisposed)
            {
                dataPool.Push(pEntity);
            }
            else
            {
                pEntity.Dispose();
            }
        }


        public AbstractProjectileEntity GetProjectileEntity()
        {

            // The pool has no upper bound: each request made while every entity is out adds one
            // more.
            if (dataPool.Count <= 0)
            {
                LoadProjectile();
            }

            return dataPool.Pop();
        }


        /// <summary>
        /// Gets a sample of this pool data type. 
        /// Used to get hints about projectile's component bindings.
        /// </summary>
        /// <returns></returns>
        public AbstractProjectileFlyer GetSampleProjectileFlyer()
        {
            if(dummyProjectile == null)
            {
                //create a reference then deactivate and hide from scene.
                dummyProjectile = projectileEntityCreationCallback(ProjectileAssetManager.Instance.LoadProjectile(assetName));
                // The sample is never parented under BattlePool or subscribed to expiry, so it
                // never enters the stack.
                dummyProjectile.SceneObject.SetActive(false);
            }

            return dummyProjectile.Flyer;
        }

        public void LoadProjectile()
        {
            
            GameObject projectileObject = ProjectileAssetManager.Instance.LoadProjectile(assetName);

            var entity = projectileEntityCreationCallback(projectileObject);
            entity.SceneObject.transform.parent = BattlePool.Instance.CachedTransform;

            // Subscribed once here, so every later expiry of this entity comes back to this pool.
            entity.OnProjectileExpire += ProjectileHitTargetEventHandler;
            dataPool.Push(entity);
        }

        /// <summary>
        /// Return the entity to the pool.
        /// </summary>
        /// <param name="pEntity"></param>
        void ProjectileHitTargetEventHandler(AbstractProjectileEntity pEntity)
        {
            ReturnProjectileEntity(pEntity);
        }


        public void Dispose()
        {
            foreach (AbstractProjectileEntity gameEntity in dataPool)
            {
                gameEntity.Dispose();
            }

            if (dummyProjectile != null)
            {
                dummyProjectile.Dispose();
                dummyProjectile = null;
            }

            dataPool.Clear();
            // From here on, ReturnProjectileEntity disposes returning entities rather than pushing
            // them.
            isDisposed = true;
        }
    }
}
