/*
 * Shows pose pictures on UITexture widgets from a per-manager cache and reference-counts them.
 * SetPose loads each pose name from Resources at most once into loaded, adds one to that texture's
 * count in users and puts it on the widget. DisposeStreamedTexture takes the picture off a widget
 * and calls Release, which unloads the texture and drops it from the cache when the last count
 * goes. Create must run first, since DisposeStreamedTexture does nothing while Instance is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// Loads the large character pictures the hero and unit windows show (Resources/Textures/Poses/
	/// {pose}/{id}), keeps each loaded once, and counts the windows using it so the last one to let go
	/// unloads it.
	/// </summary>
	public class TextureImageManager
	{
		private const string POSE_PATH = "Textures/Poses/";

		public static TextureImageManager Instance { get; set; }

		private Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();
		private Dictionary<Texture, int> users = new Dictionary<Texture, int>();

		public static void Create()
		{
			if (Instance == null)
			{
				Instance = new TextureImageManager();
			}
		}

		/// <summary>
		/// Takes the picture off the widget; when no other widget shows it, it is unloaded.
		/// </summary>
		public static void DisposeStreamedTexture(UITexture pTexture)
		{
			if (pTexture == null || Instance == null)
			{
				return;
			}
			Texture texture = pTexture.mainTexture;
			pTexture.mainTexture = null;
			if (texture != null)
			{
				Instance.Release(texture);
			}
		}

		public void SetHeroBasePose(int pHeroID, UITexture pTexture)
		{
			SetPose("HeroBase/" + pHeroID, pHeroID, pTexture, null);
		}

		public void SetHeroHirePose(int pHeroID, UITexture pTexture, Action<int, UITexture> pOnLoaded)
		{
			SetPose("HeroHire/" + pHeroID, pHeroID, pTexture, pOnLoaded);
		}

		public void SetHeroInfoPose(int pHeroID, UITexture pTexture)
		{
			SetPose("HeroInfo/" + pHeroID, pHeroID, pTexture, null);
		}

		public void SetHeroUpgradePose(int pHeroID, UITexture pTexture)
		{
			SetPose("HeroUpgrade/" + pHeroID, pHeroID, pTexture, null);
		}

		public void SetResourcePose(int pResourceID, UITexture pTexture, Action<int, UITexture> pOnLoaded)
		{
			SetPose("Resource/" + pResourceID, pResourceID, pTexture, pOnLoaded);
		}

		/// <summary>pLevelIndex counts from 0.</summary>
		public void SetSoldierPose(int pSoldierID, int pLevelIndex, UITexture pTexture)
		{
			SetPose("Soldier/" + pSoldierID + "_" + pLevelIndex, pSoldierID, pTexture, null);
		}

		private void SetPose(string pName, int pID, UITexture pTexture, Action<int, UITexture> pOnLoaded)
		{
			if (pTexture == null)
			{
				return;
			}
			// The widget's previous picture is released before the new one is counted, so
			// re-setting a widget never leaks a count.
			DisposeStreamedTexture(pTexture);
			Texture2D texture;
			// A cached null (a missing resource) is loaded again on the next request instead of
			// being kept.
			if (!loaded.TryGetValue(pName, out texture) || texture == null)
			{
				texture = Resources.Load<Texture2D>(POSE_PATH + pName);
				loaded[pName] = texture;
			}
			if (texture != null)
			{
				int count;
				// An absent texture leaves count at 0, so its first user stores 1.
				users.TryGetValue(texture, out count);
				users[texture] = count + 1;
			}
			pTexture.mainTexture = texture;
			if (pOnLoaded != null)
			{
				pOnLoaded(pID, pTexture);
			}
		}

		private void Release(Texture pTexture)
		{
			int count;
			// Textures this manager never counted, such as ones set elsewhere, are left alone.
			if (!users.TryGetValue(pTexture, out count))
			{
				return;
			}
			// Two widgets sharing a texture give a count of 2; releasing one stores 1 and keeps it
			// loaded.
			if (count > 1)
			{
				users[pTexture] = count - 1;
				return;
			}
			users.Remove(pTexture);
			string name = null;
			// The cache is keyed by name, so the entry is found by scanning for its value.
			foreach (KeyValuePair<string, Texture2D> entry in loaded)
			{
				if (entry.Value == pTexture)
				{
					name = entry.Key;
				}
			}
			if (name != null)
			{
				loaded.Remove(name);
			}
			Resources.UnloadAsset(pTexture);
		}
	}
}
