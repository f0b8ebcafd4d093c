/*
 * Inspector data for a bundle: name, version (default 1) and objects.
 */
using UnityEngine;

namespace JALVEDOR.Asset {
	public class AssetBundleDescriptor : MonoBehaviour {

		public string bundleName;
		public int bundleVersion = 1;
		public Object[] bundledObjects;

		private void Awake() {
		}
	}
}
