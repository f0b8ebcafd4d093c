/*
 * On start, loads the default index, then the core bundles, and instantiates one prefab once its
 * load callback fires.
 */
using JALVEDOR.Asset;
using UnityEngine;

public class AssetManagerTest : MonoBehaviour
{
    public GameObject testPrefab;

    void Start()
    {
        AssetManager.LoadDefaultIndex();

        AssetManager.Instance.LoadCoreBundles(() =>
        {
            // Nested in the core-bundle callback, so this request starts only after that load
            // completes.
            AssetManager.Instance.LoadAsset("001_crib_1_base_prefab", (obj) =>
            {
                Debug.Log("Instantiating " + obj);
                Instantiate(obj);
            }, false);
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
