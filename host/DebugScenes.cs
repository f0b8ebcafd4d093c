using System;
using JALVEDOR;
using JALVEDOR.Singleton;
using JALVEDOR.ZenriTia.DebugMenu;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Builders for the developer scenes a run boots by name (--scene NAME, as the editor opens a scene): the developer
	/// login screen and the test scenes, each holding its own component, and the debug menu's overlay prefab.
	/// </summary>
	public static class DebugScenes
	{
		/// <summary>The scene that holds DebugLoad.</summary>
		public const string DEBUG_LOAD = "DebugLoad";

		public static void RegisterAll()
		{
			// The debug menu's touch-capturing overlay: a blank object (it only has to be shown and hidden).
			EngineLoop.RegisterPrefab("Prefabs/Debug/debug_menu_overlay", pOverlay => { });
			EngineLoop.RegisterScene(DEBUG_LOAD, BuildDebugLoad);
			foreach (Type type in new[] { typeof(ContextTest), typeof(AssetManagerTest), typeof(PerformanceTestScene),
				typeof(BlobShadowPerformanceTest), typeof(SkillTestScene), typeof(FXsCharactersTestTool) })
			{
				Type component = type;
				EngineLoop.RegisterScene(type.Name, () => Build(component).SetActive(true));
			}
		}

		/// <summary>
		/// The developer login screen. Its custom server field is set to the stand-in servers' address and chosen, the
		/// platform sign-in off (the choices DebugLoad keeps in PlayerPrefs), and Start is pressed; the platform's login
		/// server list names the stand-in login server (Boot.Start; DebugLoad picks the address only).
		/// </summary>
		private static void BuildDebugLoad()
		{
			PlayerPrefs.SetInt(DebugLoad.PREFKEY_USESOP, 0);
			PlayerPrefs.SetString(DebugLoad.PREFKEY_CUSTOMSERVERIP, Boot.Host);
			PlayerPrefs.SetInt(DebugLoad.PREFKEY_SERVERID, 4);
			GUI.Click("Start");
			Build(typeof(DebugLoad)).SetActive(true);
		}

		private static GameObject Build(Type pComponent)
		{
			new GameObject("SingletonHolder").AddComponent<SingletonHolder>();
			GameObject root = Placeholders.Root(pComponent.Name);
			Placeholders.Add(root, pComponent);
			if (pComponent == typeof(SkillTestScene))
			{
				// The scene names no custom prefab to spawn at once (the field is the designer's option).
				pComponent.GetField("_spawnInPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(root.GetComponent(pComponent), null);
			}
			return root;
		}
	}
}
