/*
 * Lazily created singleton that shares one ProjectilePool per pairing of asset name and creation
 * callback. Its constructor listens for both the mission and the PvP battle-finished
 * notifications. Either one disposes and forgets every pool, unsubscribes both listeners and
 * clears the singleton, so the next battle starts with an empty manager.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Battle
{
    public class ProjectilePoolManager
    {
        /// <summary>
        /// Compared with default struct equality over both fields; delegates match only for the
        /// same method and target, so one asset with two different callbacks gets two separate
        /// pools.
        /// </summary>
        struct PoolKeyTuple
        {
            public string AssetName;
            public ProjectilePool.CreateProjectileEntityCallback Callback;
        }


        private ProjectilePoolManager ()
        {
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BattleResultData>(MissionBattleNotifications.MISSION_BATTLE_HAS_FINISHED, CleanupOnBattleFinish);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<BattleResultData>(PVPBattleNotifications.PVP_BATTLE_HAS_FINISHED, CleanupOnBattleFinish);
        }


        static ProjectilePoolManager instance = null;
        public static ProjectilePoolManager Instance
        {
            get
            {
                return instance = instance ?? new ProjectilePoolManager();
            }
        }

        Dictionary<PoolKeyTuple, ProjectilePool> battleProjectilePools = new Dictionary<PoolKeyTuple, ProjectilePool>();

        public ProjectilePool GetCreateProjectilePool(string pProjectileAssetName, ProjectilePool.CreateProjectileEntityCallback pProjectileCreationMethod)
        {
            PoolKeyTuple pKeys = new PoolKeyTuple() { AssetName = pProjectileAssetName, Callback = pProjectileCreationMethod };
            if (battleProjectilePools.ContainsKey(pKeys))
            {
                return battleProjectilePools[pKeys];
            }

            // A new pool preloads one projectile, its default initial count.
            ProjectilePool projectilePool = new ProjectilePool(pProjectileAssetName, pProjectileCreationMethod);
            battleProjectilePools.Add(pKeys, projectilePool);
            return projectilePool;
        }


        public void ReleasePoolResources()
        {
            // Pools are disposed and removed from the dictionary, so a later request for the same key
            // creates a fresh pool.
            foreach (var pool in battleProjectilePools)
            {
                // Each pool destroys its idle entities; shots still flying are destroyed as they
                // expire.
                pool.Value.Dispose();
            }
            battleProjectilePools.Clear();
        }

        void CleanupOnBattleFinish(BattleResultData x)
        {
            this.ReleasePoolResources();
            // Listeners are removed after the finish; the next access to Instance creates a new
            // manager that subscribes again for later battles.
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BattleResultData>(MissionBattleNotifications.MISSION_BATTLE_HAS_FINISHED, CleanupOnBattleFinish);
            JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<BattleResultData>(PVPBattleNotifications.PVP_BATTLE_HAS_FINISHED, CleanupOnBattleFinish);
            // Clears the singleton only when it still refers to this manager, leaving any newer
            // instance alone.
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
