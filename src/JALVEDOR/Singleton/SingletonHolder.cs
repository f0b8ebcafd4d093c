/*
 * Awake publishes this object's transform as the shared parent for permanent objects and keeps the
 * object across scene loads; before then the property is null.
 */
using UnityEngine;

namespace JALVEDOR.Singleton
{
    public class SingletonHolder : MonoBehaviour
    {
        private void Awake()
        {
            PermanentGameObjectParent = gameObject.transform;
            DontDestroyOnLoad(gameObject);
        }
        public static Transform PermanentGameObjectParent { get; private set; }
    }
}
