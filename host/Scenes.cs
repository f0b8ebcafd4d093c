using System;
using System.Linq;
using System.Reflection;
using JALVEDOR.Singleton;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Builders for the scenes the game loads by name. No scene file is written: each builder creates the objects the
	/// game's code looks up in that scene (the project's own components, blank placeholders for art, and the
	/// NotificationSender notices the scene would send).
	/// </summary>
	public static class Scenes
	{
		private const string ENVIRONMENT_LOADED = "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED";
		private const string LOGIC_SCENE = "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_";

		public static void RegisterAll()
		{
			EngineLoop.RegisterScene("GameLoadingScreen", BuildGameLoadingScreen);
			EngineLoop.RegisterScene("DefaultGameLogicScene", BuildLogicScene);
			EngineLoop.RegisterScene("MainHud", () => BuildHud("MainHud", typeof(MainMenu), "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED"));
			EngineLoop.RegisterScene("PlayerBaseStage", () => BuildEnvironment("PlayerBaseStage"));
			RegisterWindowScenes();
			EngineLoop.RegisterPrefab("Prefabs/Audio/MusicSet", pPrefab => Placeholders.Add<JALVEDOR.ZenriTia.Audio.MusicDataSet>(pPrefab));
		}

		/// <summary>The boot scene: SingletonHolder and Main.</summary>
		public static void BuildBootScene()
		{
			new GameObject("SingletonHolder").AddComponent<SingletonHolder>();
			new GameObject("Main").AddComponent<Main>();
		}

		private static void BuildGameLoadingScreen()
		{
			GameObject root = Placeholders.Root("GameLoadingScreen");
			Placeholders.Add<GameConnectPop>(Placeholders.Child(root, "GameConnectPop"));
			Placeholders.Add<GameLoaderScreenHandler>(root);
			root.SetActive(true);
		}

		private static void BuildLogicScene()
		{
			GameObject root = Placeholders.Root("DefaultGameLogicScene");
			// The camera rig the controller climbs: movement, perspective offset, rotation, zoom, camera.
			GameObject rig = root;
			foreach (string part in new[] { "Movement", "PerspectiveOffset", "Rotation", "Zoom" })
			{
				rig = Placeholders.Child(rig, part);
			}
			GameObject cameraObject = Placeholders.Child(rig, "WorldCamera");
			cameraObject.AddComponent<Camera>().tag = "MainCamera";
			Placeholders.Add<WorldCameraController>(cameraObject);
			GameObject ground = Placeholders.Child(root, "Ground");
			ground.AddComponent<BoxCollider>().size = new Vector3(84, 0.1f, 84);
			Placeholders.Add<GroundCollider>(ground);
			Sender(root, LOGIC_SCENE + "LOADED", NotificationSender.Parameter.GameObject);
			Sender(cameraObject, LOGIC_SCENE + "CAMERA_LOADED", NotificationSender.Parameter.GameObject);
			Sender(ground, LOGIC_SCENE + "GROUND_COLLIDER_LOADED", NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		private static void BuildHud(string pName, Type pMenu, string pLoadedKey)
		{
			GameObject root = Placeholders.Root(pName);
			Placeholders.Add(root, pMenu);
			Sender(root, pLoadedKey, NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		private static void BuildEnvironment(string pName)
		{
			GameObject root = Placeholders.Root(pName);
			Sender(root, ENVIRONMENT_LOADED, NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		/// <summary>
		/// Every window the game opens through WindowSceneLoader: the scene holds the class that names it in its
		/// WINDOW_SCENE_NAME, the window controller that class is or lives under, and the widgets it looks up.
		/// </summary>
		private static void RegisterWindowScenes()
		{
			foreach (Type type in typeof(WindowManager).Assembly.GetTypes().Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract))
			{
				FieldInfo field = type.GetField("WINDOW_SCENE_NAME", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
				if (field == null || field.FieldType != typeof(string))
				{
					continue;
				}
				Type windowType = type;
				EngineLoop.RegisterScene((string)field.GetValue(null), () => BuildWindow(windowType));
			}
		}

		private static void BuildWindow(Type pType)
		{
			GameObject root = Placeholders.Root(pType.Name);
			root.AddComponent<Camera>();
			if (!typeof(WindowSceneController).IsAssignableFrom(pType))
			{
				Placeholders.Add<SubsectionWindow>(root);
				Placeholders.Add(Placeholders.Child(root, pType.Name), pType);
			}
			else
			{
				Placeholders.Add(root, pType);
			}
			root.SetActive(true);
		}

		private static void Sender(GameObject pObject, string pKey, NotificationSender.Parameter pParameter)
		{
			NotificationSender sender = pObject.AddComponent<NotificationSender>();
			sender.notificationToSend = pKey;
			sender.parameter = pParameter;
			sender.moment = NotificationSender.Moment.Start;
		}
	}
}
