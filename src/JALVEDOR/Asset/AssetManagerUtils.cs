/*
 * Path helpers around Unity's data and StreamingAssets folders. The project path is dataPath with
 * its last segment removed. Other paths are joined onto it or stripped back to be relative to it.
 */
using System.IO;

namespace JALVEDOR.Asset {

	public class AssetManagerUtils {

		public AssetManagerUtils() {

		}

		public static string GetStreamingAssetFilePath(string pSubPath, string pFileName) {
			var fullPath = UnityEngine.Application.streamingAssetsPath + pSubPath + pFileName;

			return fullPath;
		}

		/// <summary>
		/// Pass the extension without a dot: "png" becomes "*.png"; null or empty lists every file.
		/// </summary>
		public static string[] GetAssetsAtPath(string pFolderPath, string pExtensionType = null) {
			string absoluteFolderPath = GetOSAssetPath(pFolderPath);

			string[] files = null;

			if (!string.IsNullOrEmpty(pExtensionType)) {
				files = Directory.GetFiles(absoluteFolderPath, "*." + pExtensionType);
			}else {
				files = Directory.GetFiles(absoluteFolderPath);
			}

			return files;
		}

		public static string GetOSAssetPath(string pFilePath) {
			// With dataPath "/p/Assets", "Assets/a" resolves to "/p/Assets/a".
			return Path.Combine(UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.LastIndexOf("/")),
				                pFilePath);
		}

		public static string GetAssetPath(string pAbsolutePath) {
			var projectPath = GetProjectPath();

			// Paths outside the project return null.
			if (pAbsolutePath.StartsWith(projectPath)) {
				// "/p/Assets/a" with project "/p" yields "Assets/a" after the leading slash is
				// dropped.
				var path = pAbsolutePath.Substring(projectPath.Length, pAbsolutePath.Length - projectPath.Length);

				// Remove Slash
				if(path.StartsWith("/") || path.StartsWith("\\")) {
					path = path.Substring(1, path.Length - 1);
				}

				return path;
			}

			return null;
		}

        public static string GetBundleStreamingAssetsPath(string pFullPath) {
            var folderName = "StreamingAssets";
            var streamingAssetsIndex = pFullPath.IndexOf(folderName);

            string subPath = null;
            if (streamingAssetsIndex >= 0) {
                // The +1 skips the separator after the folder name: ".../StreamingAssets/a/b"
                // gives "a/b". Without the folder the result is null.
                subPath = pFullPath.Substring(streamingAssetsIndex + folderName.Length + 1);
            }

            return subPath;
        }

		private static string GetProjectPath() {
			return UnityEngine.Application.dataPath.Substring(0, UnityEngine.Application.dataPath.LastIndexOf("/"));
		}
	}
}
