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

		/// <summary>The mission editor's scene.</summary>
		public const string MISSION_EDITOR = "MissionEditor";

		public static void RegisterAll()
		{
			// The debug menu's touch-capturing overlay: a blank object (it only has to be shown and hidden).
			EngineLoop.RegisterPrefab("Prefabs/Debug/debug_menu_overlay", pOverlay => { });
			EngineLoop.RegisterScene(DEBUG_LOAD, BuildDebugLoad);
			EngineLoop.RegisterScene(MISSION_EDITOR, BuildMissionEditor);
			foreach (Type type in new[] { typeof(ContextTest), typeof(AssetManagerTest), typeof(PerformanceTestScene),
				typeof(BlobShadowPerformanceTest), typeof(SkillTestScene), typeof(FXsCharactersTestTool), typeof(Tests.Test_BossReviveWhenItDead) })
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

		/// <summary>
		/// The mission editor: MissionEditor with its menu (the menu's widgets are placeholders), over the logic scene's
		/// camera and ground. The editor reads the buildings of the game data, which this scene loads.
		/// </summary>
		private static void BuildMissionEditor()
		{
			JALVEDOR.ZenriTia.Data.GameData.Instance.LoadAsynchronous();
			Application.LoadLevelAdditive("DefaultGameLogicScene");
			Build(typeof(JALVEDOR.ZenriTia.Tools.MissionEditor.MissionEditor)).SetActive(true);
		}

		private static GameObject Build(Type pComponent)
		{
			new GameObject("SingletonHolder").AddComponent<SingletonHolder>();
			GameObject root = Placeholders.Root(pComponent.Name);
			Placeholders.Add(root, pComponent);
			if (pComponent == typeof(FXsCharactersTestTool))
			{
				BuildFxCharacter(root.GetComponent<FXsCharactersTestTool>());
			}
			if (pComponent == typeof(SkillTestScene))
			{
				// The scene's buttons are shown, and it spawns one unit of the asset picked.
				System.Reflection.BindingFlags field = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
				pComponent.GetField("_enableGUI", field).SetValue(root.GetComponent(pComponent), true);
				pComponent.GetField("_numberToSpawn", field).SetValue(root.GetComponent(pComponent), 1);
			}
			if (pComponent == typeof(Tests.Test_BossReviveWhenItDead))
			{
				// The test scene's own camera (its Start puts an AudioListener on the main camera).
				Placeholders.Child(root, "Main Camera").AddComponent<Camera>().tag = "MainCamera";
			}
			return root;
		}

		/// <summary>
		/// The character the FX tool animates: its legacy animation with the four looping clips the tool plays, and for each
		/// clip one blank effect on a bone, on from the start to the middle of each loop. Attack is ticked.
		/// </summary>
		private static void BuildFxCharacter(FXsCharactersTestTool pTool)
		{
			Animation animation = pTool.gameObject.AddComponent<Animation>();
			foreach (string clip in new[] { "Attack", "Die", "Idle", "Walk" })
			{
				animation.AddClip(new AnimationClip { length = 1f, wrapMode = WrapMode.Loop }, clip);
				Type tool = typeof(FXsCharactersTestTool);
				tool.GetField(clip + "Particles").SetValue(pTool, new[] { Placeholders.Child(pTool.gameObject, clip + "Effect").AddComponent<ParticleSystem>() });
				tool.GetField("BoneFor" + clip).SetValue(pTool, new[] { Placeholders.Child(pTool.gameObject, clip + "Bone").transform });
				tool.GetField(clip + "ParticlesTiming").SetValue(pTool, new[] { 0f });
				tool.GetField(clip + "ParticlesFinishTiming").SetValue(pTool, new[] { 0.5f });
			}
			pTool.playAttackAnimation = true;
		}
	}
}
