/*
 * Keeps a reference-counted cache of asset bundles keyed by path, shared through the bundleData
 * dictionary. The first Retain for a path creates a BundleInfo and starts a coroutine download,
 * and Release decrements the count and unloads the bundle at zero. RetrieveBundle and LoadAsset
 * answer at once when the bundle is present. They queue on the BundleInfo while it is still
 * loading, and the load callback then flushes those queues. Callers must Retain a path before
 * asking for it, or they get null straight back. Coroutines run on MonoBehaviourUtility.Instance.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using JALVEDOR.Util;

using Object = UnityEngine.Object;

namespace JALVEDOR.Asset {	

    public class AssetBundleHelper {

        /// <summary>
        /// One entry per bundle path, existing from the first Retain until the count drops to zero
        /// or the download fails.
        /// </summary>
        private Dictionary<string, BundleInfo> bundleData;

		public AssetBundleHelper() {
            bundleData = new Dictionary<string, BundleInfo>();
        }

		/// <summary>
		/// Only the first retain of a path starts a download; later ones only bump the count, and
		/// their version and crc are ignored.
		/// </summary>
		public void Retain(string bundlePath, int pVersion, uint pCrc, bool unloadAllAssets = true) {
			BundleInfo info = null;
			if(bundleData.ContainsKey(bundlePath)) {
				info = bundleData[bundlePath];
			} else {
				info = new BundleInfo(bundlePath, pVersion, pCrc);
				bundleData[bundlePath] = info;
				LoadBundle(info);
			}

			info.refCount++;
			// The flag is ANDed, so a single retain with false keeps loaded assets alive on final
			// unload; for example, true then false leaves false.
			info.unloadAllAssetsOnRelease = info.unloadAllAssetsOnRelease && unloadAllAssets;
		}

		public void Release(string bundlePath) {
			if(bundleData.ContainsKey(bundlePath)) {
				BundleInfo info = bundleData[bundlePath];
				info.refCount--;

				// The entry is removed even when the load is still running, so a later Retain
				// creates a fresh entry and download.
				if(info.refCount <= 0) {
					// Bundle may still be null here if the count hits zero before loading
					// completes; it is then unloaded once loading finishes.
					if(info.bundle != null) {
						info.bundle.Unload(info.unloadAllAssetsOnRelease);
					}
					bundleData.Remove(bundlePath);
				}
			}
		}

        /// <summary>
        /// An unknown path replies null synchronously, and a loaded bundle replies synchronously.
        /// Otherwise the callback waits for the load to finish and then receives the bundle or
        /// null.
        /// </summary>
        public void RetrieveBundle(string pBundlePath, Action<AssetBundle> pCallback) {
            if (bundleData.ContainsKey(pBundlePath)) {
                BundleInfo info = bundleData[pBundlePath];

                if (info.bundle != null) {
                    pCallback(info.bundle);
                }
                else {
                    info.bundleLoadedCallback += pCallback;
                }
            }
            else {
                pCallback(null);
            }
        }

        /// <summary>
        /// Each asset request becomes its own CallbackInfo, so several assets can wait on the same
        /// pending bundle and each gets its own coroutine.
        /// </summary>
        public void LoadAsset(string pBundlePath, string pAssetPath, Action<Object> pCallback) {
            if (bundleData.ContainsKey(pBundlePath)) {
                BundleInfo info = bundleData[pBundlePath];

                CallbackInfo cInfo = new CallbackInfo();
                cInfo.callback = pCallback;
                cInfo.assetPath = pAssetPath;

                if (info.bundle != null) {
                    LoadAsset(info.bundle, cInfo);
                }
                else {
                    info.callbacks.Add(cInfo);
                }
            }
            else {
                pCallback(null);
            }
        }

        private void LoadBundle(BundleInfo pBundleInfo) {
            // On failure the entry is dropped and queued callbacks receive null; a later
            // Retain starts a fresh load.
            LoadBundle(pBundleInfo.BundlePath, pBundleInfo.Version, pBundleInfo.Crc, (AssetBundle pBundle) => {
				// Everything was released during the download: the bundle is unloaded at once and
				// queued requests are not answered, since Release already dropped the entry.
				if(pBundle != null && pBundleInfo.refCount <= 0) {
					pBundle.Unload(pBundleInfo.unloadAllAssetsOnRelease);
					return;
				}
				if(pBundle != null) {
					pBundleInfo.bundle = pBundle;
					if (pBundleInfo.bundleLoadedCallback != null) {
						pBundleInfo.bundleLoadedCallback(pBundle);
						// Cleared after invoking so the multicast delegate cannot fire twice.
						pBundleInfo.bundleLoadedCallback = null;
					}

					foreach (var cInfo in pBundleInfo.callbacks) {
						LoadAsset(pBundle, cInfo);
					}
					pBundleInfo.callbacks.Clear();
				} else {
					// A failed entry is removed so the next Retain retries from scratch rather
					// than finding a null bundle.
					bundleData.Remove(pBundleInfo.BundlePath);
					if (pBundleInfo.bundleLoadedCallback != null) {
						pBundleInfo.bundleLoadedCallback(null);
						pBundleInfo.bundleLoadedCallback = null;
					}

					foreach (var cInfo in pBundleInfo.callbacks) {
						cInfo.callback(null);
					}
					pBundleInfo.callbacks.Clear();
				}
            });
        }

        private void LoadAsset(AssetBundle bundle, CallbackInfo cInfo) {
            MonoBehaviourUtility.Instance.StartCoroutine(PerformAssetLoading(cInfo.assetPath, bundle, cInfo.callback));
        }

        /// <summary>
        /// Loads one asset asynchronously, typed as UnityEngine.Object, and hands the request's
        /// asset to the callback.
        /// </summary>
        private IEnumerator PerformAssetLoading(string assetName, AssetBundle bundle, Action<Object> callback) {
            AssetBundleRequest assetRequest = bundle.LoadAsync(assetName, typeof(UnityEngine.Object));

            yield return assetRequest;

            callback(assetRequest.asset);
        }

        private void LoadBundle(string path, int pVersion, uint pCrc, Action<AssetBundle> callback) {
            MonoBehaviourUtility.Instance.StartCoroutine(PerformBundleLoading(path, pVersion, pCrc, callback));
        }


        private IEnumerator PerformBundleLoading(string path, int pVersion, uint pCrc, Action<AssetBundle> callback) {
            // The version and crc are passed to Unity's cache; the WWW is disposed only after the
            // callback has run.
            using (WWW loader = WWW.LoadFromCacheOrDownload(path, pVersion, pCrc)) {
                yield return loader;

                AssetBundle bundle = null;

                // Both a non-empty error and an exception from reading assetBundle leave the
                // bundle null, which the caller treats as failure.
                if (string.IsNullOrEmpty(loader.error)) {
                    try {
                        bundle = loader.assetBundle;
                    } catch (Exception) {
                    }
                }

                callback(bundle);
            }
        }

        /// <summary>
        /// Per-path load state: the count, pending asset requests, pending bundle callbacks and the
        /// unload flag, which starts true.
        /// </summary>
        private class BundleInfo {
			public int refCount;
            public List<CallbackInfo> callbacks;
            public AssetBundle bundle;
            public Action<AssetBundle> bundleLoadedCallback;
			public bool unloadAllAssetsOnRelease;

			public BundleInfo(string path, int pVersion, uint pCrc) {
                this.callbacks = new List<CallbackInfo>();
                this.refCount = 0;
				this.unloadAllAssetsOnRelease = true;

                BundlePath = path;
				Version = pVersion;
				Crc = pCrc;
            }

            public string BundlePath { get; private set; }

			public int Version { get; private set; }
			public uint Crc { get; private set; }
        }

        /// <summary>
        /// Pairs one asset path with the callback that receives the loaded object.
        /// </summary>
        private struct CallbackInfo {
            public Action<Object> callback;
            public string assetPath;
        }
    }
}
