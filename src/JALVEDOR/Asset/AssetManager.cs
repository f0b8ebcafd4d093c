/*
 * Singleton that resolves asset names through a GameAssetIndex and loads them from bundles under
 * StreamingAssets via an AssetBundleHelper. Load or LoadDefaultIndex must run first, because
 * Instance stays null until then. Core bundles are retained with unloadAllAssets false and are
 * never released here. Each LoadAsset call retains its bundle and releases it once the asset
 * callback returns.
 */
using System;

namespace JALVEDOR.Asset {

    public class AssetManager {

        public const string RESOURCES_DEFAULT_INDEX_PATH = "asset_manager_index";

        private static AssetManager instance;

        private GameAssetIndex assetIndex;
        private AssetBundleHelper bundleHelper;

        private AssetManager() {
            bundleHelper = new AssetBundleHelper();
        }

        public static AssetManager Instance {
            get { return instance; }
        }

        /// <summary>
        /// Reads the index text asset from Resources and builds the singleton from it.
        /// </summary>
        public static void LoadDefaultIndex() {
            var asset = UnityEngine.Resources.Load(RESOURCES_DEFAULT_INDEX_PATH) as UnityEngine.TextAsset;
            Load(asset.text);
        }

        public static void Load(string pIndexData) {
            // Each call replaces the instance with one that has a new bundle helper, so previously
            // retained bundles are no longer tracked.
            instance = new AssetManager();
            instance.assetIndex = GameAssetIndex.DeserializeIndex(pIndexData);
        }

        public bool IsCoreBundleLoaded { get; private set; }

        public void LoadCoreBundles(Action pBundlesLoaded) {
            IsCoreBundleLoaded = false;

            var coreNames  = assetIndex.CoreBundles;

            // Countdown shared by the closures. With three core bundles the completion callback
            // runs after the third reply. Failed loads (null) still count down, so completion does
            // not mean success.
            int coreBundleLoadingCount = coreNames.Count;

            foreach (var name in coreNames) {
                GameAssetIndex.BundleInfo bInfo = assetIndex.GetBundleInfo(name);
                string path = GetBundlePath(bInfo.Path);

                bundleHelper.Retain(path, bInfo.Version, bInfo.Crc, false);

                bundleHelper.RetrieveBundle(path, (UnityEngine.AssetBundle pBundle) => {
                    --coreBundleLoadingCount;

                    if (coreBundleLoadingCount <= 0) {
                        IsCoreBundleLoaded = true;

                        if (pBundlesLoaded != null) {
                            pBundlesLoaded();
                        }
                    }
                });
            }

            // With no core bundles no reply ever arrives, so completion is signalled directly.
            if (coreNames.Count <= 0) {
                IsCoreBundleLoaded = true;

                if (pBundlesLoaded != null) {
                    pBundlesLoaded();
                }
            }
        }
        public void LoadAsset(string pAssetName, Action<UnityEngine.Object> pAssetLoadedCallback, bool pReleaseBundle = false) {
            var info = assetIndex.GetAssetInfo(pAssetName);

            if (info != null) {
                var bundledAsset = info as GameAssetIndex.BundledAssetInfo;
                if (bundledAsset != null) {
                    LoadBundledAsset(bundledAsset, pAssetLoadedCallback, pReleaseBundle);
                }
            }else {
                // Unknown asset names get null synchronously.
                pAssetLoadedCallback(null);
            }
        }

        private void LoadBundledAsset(GameAssetIndex.BundledAssetInfo pBundleAssetInfo, Action<UnityEngine.Object> pAssetLoadedCallback, bool pReleaseBundle = false) {
            GameAssetIndex.BundleInfo bInfo = assetIndex.GetBundleInfo(pBundleAssetInfo.BundleName);
            string bundlePath = GetBundlePath(bInfo.Path);

            // pReleaseBundle becomes the helper's unloadAllAssets flag, not a choice of whether to
            // release.
            bundleHelper.Retain(bundlePath, bInfo.Version, bInfo.Crc, pReleaseBundle);

            bundleHelper.LoadAsset(bundlePath, pBundleAssetInfo.AssetPath, (UnityEngine.Object obj) => {
                pAssetLoadedCallback(obj);

                // Release comes after the callback, so the bundle stays retained while the caller
                // handles the object.
                bundleHelper.Release(bundlePath);
            });
        }

        /// <summary>
        /// Builds streamingAssetsPath + "/" + file name, e.g. ".../StreamingAssets/ui.bundle".
        /// </summary>
        private string GetBundlePath(string pFileName) {
            string fullPath = null;

            var streamingPath = "/";
            fullPath = AssetManagerUtils.GetStreamingAssetFilePath(streamingPath, pFileName);

            return fullPath;
        }
    }
}
