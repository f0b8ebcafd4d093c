using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JALVEDOR.Singleton;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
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
			EngineLoop.RegisterScene("MainHud", BuildMainHud);
			// The environment scenes Resources/EnvironmentScenes names (one set for every season: the seasons differ in art only).
			foreach (string stage in new[] { "PlayerBaseStage", "PlayerViewStage", "PvPStage", "MissionStage", "ArenaStage" })
			{
				string name = stage;
				EngineLoop.RegisterScene(name, () => BuildEnvironment(name));
			}
			RegisterWindowScenes();
			EngineLoop.RegisterPrefab("Prefabs/Audio/MusicSet", pPrefab => Placeholders.Add<JALVEDOR.ZenriTia.Audio.MusicDataSet>(pPrefab));
			// The over-screen text: a UI camera root and the line it clones for each text.
			EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverText", pRoot => Placeholders.Child(pRoot, "Camera").AddComponent<UICamera>());
			EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverTextLine", pLine =>
			{
				pLine.AddComponent<UILabel>();
				pLine.AddComponent<TweenAlpha>();
				pLine.SetActive(false);
			});
			RegisterBuildingPrefabs();
			DebugScenes.RegisterAll();
		}

		/// <summary>
		/// Every building prefab the asset index lists (bundle entries named "&lt;level AssetName&gt;_base_prefab") gets a
		/// builder: a blank model with the components the building code looks up on it.
		/// </summary>
		private static void RegisterBuildingPrefabs()
		{
			TextAsset index = Resources.Load<TextAsset>(JALVEDOR.Asset.AssetManager.RESOURCES_DEFAULT_INDEX_PATH);
			foreach (object entry in (List<object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(index.text))["asset_info"])
			{
				string name = (string)((Dictionary<string, object>)entry)["asset_path"];
				if (name.EndsWith("_base_prefab"))
				{
					EngineLoop.RegisterPrefab(name, pPrefab => BuildBuilding(pPrefab, name));
				}
			}
		}

		private static void BuildBuilding(GameObject pPrefab, string pName)
		{
			BuildingDataBag data = GameData.Instance.BuildingData;
			int id = data.GetBuildingIds().First(pId => Enumerable.Range(0, data.GetBuildingLevelCount(pId))
				.Any(pLevel => data.GetBuildingLevelData(pId, pLevel).AssetName + "_base_prefab" == pName));
			BaseBuildingData building = data.GetBaseBuildingDataById(id);
			float side = (building.Lattice2 * 2 + building.Lattice1) * 0.5f;
			pPrefab.AddComponent<BoxCollider>().size = new Vector3(side, 1, side);
			Placeholders.Add<BuildingEntityGraphics>(pPrefab);
			Placeholders.Add<BuildingEntityInput>(pPrefab);
			Placeholders.Add<SelectableBuildingGraphics>(pPrefab);
			switch (BuildingDataBag.GetBuildingType(id))
			{
				case BuildingDataBag.BuildingType.Wall:
					// A segment to the south and one to the east (each a model and its shadow), and the post.
					WallEntityHelper wall = Placeholders.Add<WallEntityHelper>(pPrefab);
					foreach (GameObject part in new[] { wall.southWall, wall.eastWall, wall.post })
					{
						Placeholders.Child(part, "Model").AddComponent<MeshRenderer>();
						Placeholders.Child(part, "Shadow").AddComponent<MeshRenderer>();
					}
					break;
				case BuildingDataBag.BuildingType.GoldMine:
				case BuildingDataBag.BuildingType.ManaMine:
					Placeholders.Add<FactoryReadyToCollectNotificationGraphics>(pPrefab);
					break;
			}
		}

		/// <summary>The boot scene: SingletonHolder and Main.</summary>
		public static void BuildBootScene()
		{
			new GameObject("SingletonHolder").AddComponent<SingletonHolder>();
			new GameObject("Main").AddComponent<Main>();
			// The scene object that answers a detected cheat (nothing in the code creates it).
			new GameObject("CheatResponder").AddComponent<JALVEDOR.ZenriTia.Cheat.CheatResponder>();
		}

		private static void BuildGameLoadingScreen()
		{
			// The connection popup is a root of its own: the loader destroys its own object when loading is done, and the
			// popup serves the whole session.
			GameObject popup = Placeholders.Root("GameConnectPop");
			Placeholders.Add<GameConnectPop>(popup);
			GameObject root = Placeholders.Root("GameLoadingScreen");
			Placeholders.Add<GameLoaderScreenHandler>(root);
			popup.SetActive(true);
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
			Placeholders.Add<SceneProxy>(cameraObject);
			GameObject ground = Placeholders.Child(root, "Ground");
			ground.AddComponent<BoxCollider>().size = new Vector3(84, 0.1f, 84);
			Placeholders.Add<GroundCollider>(ground);
			// The developer's debug menu (F1 or four touches), in every context's logic scene.
			Placeholders.Child(root, "DebugMenu").AddComponent<JALVEDOR.ZenriTia.DebugMenu.DebugMenuController>();
			Sender(root, LOGIC_SCENE + "LOADED", NotificationSender.Parameter.GameObject);
			Sender(cameraObject, LOGIC_SCENE + "CAMERA_LOADED", NotificationSender.Parameter.GameObject);
			Sender(ground, LOGIC_SCENE + "GROUND_COLLIDER_LOADED", NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		/// <summary>The HUD: the main menu, and the subsection manager that starts the window manager with its overlay.</summary>
		private static void BuildMainHud()
		{
			GameObject root = Placeholders.Root("MainHud");
			Placeholders.Add<MainMenu>(root);
			Placeholders.Add<SubsectionManager>(Placeholders.Child(root, "SubsectionManager"));
			// The menus, timers and meters over the base's buildings; a collection's burst has one unit per collected resource.
			Placeholders.Add<TargetFollowingUIManager>(Placeholders.Child(root, "TargetFollowingUIManager"));
			HudResourcesCollectionAnim burst = Resources.Load<GameObject>(Placeholders.TemplatePath(typeof(TargetFollowingUIManager), "ResourcesCollectionAnimPrefab")).GetComponent<HudResourcesCollectionAnim>();
			burst.animUnits = new[] { BuildingDataBag.BuildingType.GoldMine, BuildingDataBag.BuildingType.ManaMine, BuildingDataBag.BuildingType.Debris }
				.Select(pType => new CollectionAnimUnit { BuildingType = pType, AnimPrefab = Placeholders.Child(burst.gameObject, pType.ToString()), CollectionStartSFX_ID = "", CollectionPopSFX_ID = "" }).ToList();
			burst.animUnits.ForEach(pUnit => { pUnit.AnimPrefab.SetActive(false); pUnit.AnimPrefab.AddComponent<HudResourcesCollectionAnimItem>(); });
			Sender(root, "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED", NotificationSender.Parameter.GameObject);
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
			MissionSection missions = root.GetComponent<MissionSection>();
			if (missions != null)
			{
				// The mission screen has one chapter button per chapter of the mission data.
				missions.MissionSelectArray = GameData.Instance.DungenData.GetDungeonIds().Select(pId => Placeholders.Add<MissionSelectItem>(Placeholders.Child(root, "Mission" + pId))).ToArray();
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
