/*
 * Lazily created singleton that turns a projectile key into a new scene instance. It loads the
 * prefab from Resources under Prefabs/Projectiles/ and instantiates a fresh copy on every call,
 * which the caller then owns.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class ProjectileAssetManager
    {
        private static ProjectileAssetManager instance;
        private ProjectileAssetManager ()
        {
        }

        public static ProjectileAssetManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ProjectileAssetManager();
                }
                return instance;
            }
        }

        public GameObject LoadProjectile(string pKey)
        {
            GameObject pPrefabObject = Resources.Load<GameObject>("Prefabs/Projectiles/" + pKey);
            GameObject projectileObject = Object.Instantiate(pPrefabObject) as GameObject;
            return projectileObject;
        }
    }
}
