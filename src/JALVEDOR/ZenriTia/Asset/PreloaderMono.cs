/*
 * Waits for a tutorial notification, then waits until game data and the core bundle are loaded. It
 * then preloads the assets of its AssetPreloadDefinition and destroys its own GameObject, so each
 * instance preloads only once.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SocialConnector.Manager;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Asset
{
	public class PreloaderMono : MonoBehaviour
	{
		[SerializeField]
		private UITextureDefinition uiTextureDefinition;
		[SerializeField]
		private AssetPreloadDefinition assetPreloadDefinition;
			
		private void Awake()
		{
			NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.Manager.Tutorial.NEED_PRELOAD_TUTORIAL_MISSION", OnTutorialMissionPreload);
		}

		private void OnTutorialMissionPreload()
		{
			StartCoroutine(StartPreloadingAsset());
		}

		private System.Collections.IEnumerator StartPreloadingAsset()
		{
			//wait until local and core data has been loaded
			while(!Data.GameData.Instance.IsLoaded || !JALVEDOR.Asset.AssetManager.Instance.IsCoreBundleLoaded) 
			{
				// Checked once per frame until both flags are set.
				yield return null;
			}
			
			AssetPreloader.PreloadAsset(assetPreloadDefinition);
			Destroy(this.gameObject);
		}
	}
}
