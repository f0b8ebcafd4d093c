namespace JALVEDOR.ZenriTia.Units
{
    using JALVEDOR.ZenriTia.Asset;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Caches inactive unit objects per unit kind, id and level so that later loads can reuse them.
    /// The PreCache methods request a number of models, and each arriving model is reparented under
    /// the pool's parent, deactivated and queued. LoadSoldier and LoadHero reactivate a cached
    /// object and call back synchronously, or fall back to an asynchronous load that does not touch
    /// the pool. TotalCount tracks precache requests still outstanding. Keys pack id and level, and
    /// the low bit separates heroes from soldiers.
    /// </summary>
    public class MobileUnitGameObjectPool
    {
        /// <summary>
        /// Keyed by GetSoldierKey or GetHeroKey; each queue holds inactive objects for one id and
        /// level.
        /// </summary>
        private Dictionary<int, Queue<GameObject>> pool;
        private Transform parent;
        private GameAssetContext assetContext;

        public MobileUnitGameObjectPool(GameObject pParent, GameAssetContext pAssetContext)
        {
            pool = new Dictionary<int, Queue<GameObject>>();
            this.TotalCount = 0;

            this.parent = pParent.transform;
            this.assetContext = pAssetContext;
        }

        /// <summary>
        /// Raised by each precache request and lowered as each model is pooled, so it reads zero
        /// once every requested model has arrived.
        /// </summary>
        public int TotalCount { get; private set; }

        public void PreCacheSoldier(int pSoldierId, int pLevel, int pCount)
        {
            this.TotalCount += pCount;
            for (int i = 0; i < pCount; ++i)
            {
                SoldierAssetManager.Instance.GetSoldier(pSoldierId, pLevel, this.assetContext, this.AddSoldierToPool);
            }
        }

        public void PreCacheHero(int pHeroId, int pLevel, int pCount)
        {
            this.TotalCount += pCount;
            for (int i = 0; i < pCount; ++i)
            {
                HeroAssetManager.Instance.GetHero(pHeroId, pLevel, this.assetContext, this.AddHeroToPool);
            }
        }

        public void LoadSoldier(int pSoldierId, int pLevel, System.Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> pCallback, bool pIgnoreCache = false)
        {
            int key = this.GetSoldierKey(pSoldierId, pLevel);
            GameObject gameObj = null;

            // With pIgnoreCache set, pooled objects are left in place and a fresh load is always
            // requested.
            if (!pIgnoreCache)
            {
                gameObj = this.DequeueGameObject(key);
            }           

            if (gameObj != null)
            {
                // A cached object is reported with the Battle context, whatever context the pool
                // was built with.
                pCallback(gameObj, new MobileUnitAssetManager.LoadedUnitInfo(pSoldierId, pLevel, GameAssetContext.Battle));
            }
            else
            {
                // Objects loaded on this path are never queued; only the precache callbacks fill
                // the pool.
                SoldierAssetManager.Instance.GetSoldier(pSoldierId, pLevel, this.assetContext, pCallback);
            }
        }

        public void LoadHero(int pHeroId, int pLevel, System.Action<GameObject, MobileUnitAssetManager.LoadedUnitInfo> pCallback, bool pIgnoreCache = false)
        {
            int key = this.GetHeroKey(pHeroId, pLevel);
            GameObject gameObj = null;

            if (!pIgnoreCache)
            {
                gameObj = this.DequeueGameObject(key);
            }           

            if (gameObj != null)
            {
                pCallback(gameObj, new MobileUnitAssetManager.LoadedUnitInfo(pHeroId, pLevel, GameAssetContext.Battle));
            }
            else
            {
                HeroAssetManager.Instance.GetHero(pHeroId, pLevel, this.assetContext, pCallback);
            }
        }

        private GameObject DequeueGameObject(int pKey)
        {
            GameObject gameObj = null;

            if (this.pool.ContainsKey(pKey))
            {
                Queue<GameObject> queue = this.pool[pKey];
                if (queue.Count > 0)
                {
                    gameObj = queue.Dequeue();
                    // Reactivated here because AddUnitToPool deactivated it on entry.
                    gameObj.SetActive(true);
                }
            }

            return gameObj;
        }

        private void AddSoldierToPool(GameObject pGameObject, MobileUnitAssetManager.LoadedUnitInfo pInfo)
        {
            int key = this.GetSoldierKey(pInfo.UnitId, pInfo.UnitLevel);
            this.AddUnitToPool(key, pGameObject);
        }

        private void AddHeroToPool(GameObject pGameObject, MobileUnitAssetManager.LoadedUnitInfo pInfo)
        {
            int key = this.GetHeroKey(pInfo.UnitId, pInfo.UnitLevel);
            this.AddUnitToPool(key, pGameObject);
        }

        private void AddUnitToPool(int pKey, GameObject pGameObject)
        {
            Queue<GameObject> queue = null;
            if (this.pool.ContainsKey(pKey))
            {
                queue = this.pool[pKey];
            }
            else
            {
                queue = new Queue<GameObject>();
                this.pool[pKey] = queue;
            }

            pGameObject.transform.parent = this.parent;
            pGameObject.SetActive(false);
            queue.Enqueue(pGameObject);
            // Each pooled arrival offsets one increment made by a PreCache call.
            TotalCount -= 1;
        }

        private int GetSoldierKey(int pSoldierId, int pLevel)
        {
            // The id sits above 15 bits of level plus a type bit: soldier 3 at level 2 gives
            // ((98304 + 2) << 1) = 196612, and the same hero gives 196613. Levels must stay below
            // 32768 for keys to stay distinct.
            return ((pSoldierId << 15) + pLevel) << 1;
        }

        private int GetHeroKey(int pHeroId, int pLevel)
        {
            return this.GetSoldierKey(pHeroId, pLevel) + 1;
        }
    }
}
