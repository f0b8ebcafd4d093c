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
			RegisterModeScenes();
			EngineLoop.RegisterPrefab("Prefabs/Audio/MusicSet", pPrefab => Placeholders.Add<JALVEDOR.ZenriTia.Audio.MusicDataSet>(pPrefab));
			// The over-screen text: a UI camera root and the line it clones for each text.
			EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverText", pRoot => Placeholders.Child(pRoot, "Camera").AddComponent<UICamera>());
			EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/Popups/OverTextLine", pLine =>
			{
				pLine.AddComponent<UILabel>();
				pLine.AddComponent<TweenAlpha>();
				pLine.SetActive(false);
			});
			// The battle's tombstone managers, with blank soldier and hero tombstones.
			foreach (string side in new[] { "Attacker", "Defender" })
			{
				EngineLoop.RegisterPrefab("Prefabs/Graphics/" + side + "TombstoneManager", pPrefab => Placeholders.Add<TombstoneManager>(pPrefab));
			}
			RegisterBuildingPrefabs();
			DebugScenes.RegisterAll();
		}

		/// <summary>
		/// Every prefab the asset index lists gets a builder: a building's (bundle entries named "&lt;level AssetName&gt;_&lt;context&gt;_prefab")
		/// a blank model with the components the building code looks up on it, a unit's (bundle "units") its blank mesh and parts,
		/// a hero skill's effect ("uifx_" and the skill's icon) a particle system.
		/// </summary>
		private static void RegisterBuildingPrefabs()
		{
			TextAsset index = Resources.Load<TextAsset>(JALVEDOR.Asset.AssetManager.RESOURCES_DEFAULT_INDEX_PATH);
			foreach (object entry in (List<object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(index.text))["asset_info"])
			{
				string name = (string)((Dictionary<string, object>)entry)["asset_path"];
				if (name.EndsWith("_prefab") && (string)((Dictionary<string, object>)entry)["bundle_name"] == "units")
				{
					EngineLoop.RegisterPrefab(name, BuildUnit);
				}
				else if (name.StartsWith("uifx_"))
				{
					EngineLoop.RegisterPrefab(name, pPrefab => pPrefab.AddComponent<ParticleSystem>());
				}
				else if (name.EndsWith("_prefab"))
				{
					EngineLoop.RegisterPrefab(name, pPrefab => BuildBuilding(pPrefab, name.Substring(0, name.LastIndexOf('_', name.Length - "_prefab".Length - 1))));
				}
			}
			EngineLoop.RegisterPrefab("Prefabs/FXs/soldier_dispatching_fx", pPrefab => pPrefab.AddComponent<ParticleSystem>());
		}

		/// <summary>A unit's art (soldier or hero): a mesh with its renderer and animator, and the unit parts the battle finds on it.</summary>
		private static void BuildUnit(GameObject pPrefab)
		{
			pPrefab.AddComponent<MeshFilter>();
			pPrefab.AddComponent<MeshRenderer>();
			foreach (Type part in new[] { typeof(SubtargetLocator), typeof(MeshAnimator), typeof(MeshAnimatorEvent), typeof(MeshAnimatorEffectPlayer), typeof(PathFollower),
				typeof(AttributeChangeEffectPlayer), typeof(MobileUnitDamageEffectPlayer), typeof(MobileUnitSkillEffectPlayer), typeof(MeshAnimatorSoundFXPlayer) })
			{
				Component component = Placeholders.Add(pPrefab, part);
				// Effect definitions as an empty serialized asset loads: lists empty, then OnEnable.
				foreach (FieldInfo field in part.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && f.GetValue(component) == null))
				{
					ScriptableObject definition = (ScriptableObject)Activator.CreateInstance(field.FieldType, true);
					foreach (FieldInfo list in field.FieldType.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
					{
						list.SetValue(definition, Activator.CreateInstance(list.FieldType));
					}
					field.FieldType.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(definition, null);
					field.SetValue(component, definition);
				}
			}
		}

		/// <summary>A building's prefab (base, battle or loading) for the level asset pAsset.</summary>
		private static void BuildBuilding(GameObject pPrefab, string pAsset)
		{
			BuildingDataBag data = GameData.Instance.BuildingData;
			int id = data == null ? 0 : data.GetBuildingIds().FirstOrDefault(pId => Enumerable.Range(0, data.GetBuildingLevelCount(pId))
				.Any(pLevel => data.GetBuildingLevelData(pId, pLevel).AssetName == pAsset));
			if (id == 0)
			{
				// A model no building of the game data names (a test scene's, with no game data loaded): a blank object.
				return;
			}
			BaseBuildingData building = data.GetBaseBuildingDataById(id);
			float side = (building.Lattice2 * 2 + building.Lattice1) * 0.5f;
			pPrefab.AddComponent<BoxCollider>().size = new Vector3(side, 1, side);
			// The ground plane under the model and its mesh, batched in battle.
			Placeholders.Add<GroundPlaneGraphic>(pPrefab).GroundPlaneRenderer.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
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
						Placeholders.Child(part, "Model").AddComponent<MeshRenderer>().gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
						Placeholders.Child(part, "Shadow").AddComponent<MeshRenderer>().gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
					}
					break;
				case BuildingDataBag.BuildingType.GoldMine:
				case BuildingDataBag.BuildingType.ManaMine:
					Placeholders.Add<FactoryReadyToCollectNotificationGraphics>(pPrefab);
					break;
				case BuildingDataBag.BuildingType.Barrack:
					// The hire step's first item: selecting the barrack (then its menu's hire button, then a unit).
					TutorialBuildingStepItem step = pPrefab.AddComponent<TutorialBuildingStepItem>();
					step.TutorialStep = JALVEDOR.ZenriTia.Tutorial.TutorialManager.GameTutorial.HIRE;
					step.GuideStep = 1;
					step.ItemRoot = pPrefab;
					break;
				case BuildingDataBag.BuildingType.BombTrap:
				case BuildingDataBag.BuildingType.HeroTrap:
				case BuildingDataBag.BuildingType.AirTrap:
					// The trap's animations, played by an animator (there is no baked mesh art).
					TrapAnimationPlayer trap = Placeholders.Add<TrapAnimationPlayer>(pPrefab);
					typeof(JALVEDOR.Animation.AdaptableAnimationPlayer).GetField("animationFormat", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(trap, JALVEDOR.Animation.AdaptableAnimationPlayer.AnimationFormat.Animator);
					((JALVEDOR.Animation.AdaptableAnimationPlayer.BuildingAnimationSourceData)typeof(JALVEDOR.Animation.AdaptableAnimationPlayer).GetField("animationSource", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(trap)).animatorComponent = pPrefab.AddComponent<Animator>();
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
			GameObject cameraObject = WorldCamera(root);
			Placeholders.Add<SceneProxy>(cameraObject);
			GameObject ground = Ground(root);
			// The developer's debug menu (F1 or four touches), in every context's logic scene.
			Placeholders.Child(root, "DebugMenu").AddComponent<JALVEDOR.ZenriTia.DebugMenu.DebugMenuController>();
			Sender(root, LOGIC_SCENE + "LOADED", NotificationSender.Parameter.GameObject);
			Sender(cameraObject, LOGIC_SCENE + "CAMERA_LOADED", NotificationSender.Parameter.GameObject);
			Sender(ground, LOGIC_SCENE + "GROUND_COLLIDER_LOADED", NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		/// <summary>The ground the taps hit: a collider over the 84×84 grid.</summary>
		private static GameObject Ground(GameObject pRoot)
		{
			GameObject ground = Placeholders.Child(pRoot, "Ground");
			ground.AddComponent<BoxCollider>().size = new Vector3(84, 0.1f, 84);
			Placeholders.Add<GroundCollider>(ground);
			return ground;
		}

		/// <summary>The camera rig the controller climbs: movement, perspective offset, rotation, zoom, camera.</summary>
		private static GameObject WorldCamera(GameObject pRoot)
		{
			GameObject rig = pRoot;
			foreach (string part in new[] { "Movement", "PerspectiveOffset", "Rotation", "Zoom" })
			{
				rig = Placeholders.Child(rig, part);
			}
			GameObject cameraObject = Placeholders.Child(rig, "WorldCamera");
			cameraObject.AddComponent<Camera>().tag = "MainCamera";
			// Taps and clicks reach the buildings and the ground through the world camera.
			cameraObject.AddComponent<UICamera>();
			Placeholders.Add<WorldCameraController>(cameraObject);
			return cameraObject;
		}

		/// <summary>The HUD: the main menu, and the subsection manager that starts the window manager with its overlay.</summary>
		private static void BuildMainHud()
		{
			GameObject root = Placeholders.Root("MainHud");
			MainMenu menu = Placeholders.Add<MainMenu>(root);
			HudResourcesDisplay counters = menu.ResourcesMenu;
			// The tutorial's skip button, shown while a step runs.
			Placeholders.Add<TutorialSkipButton>(Placeholders.Child(menu.MenuRoot, "TutorialSkipButton"));
			Placeholders.Add<SubsectionManager>(Placeholders.Child(root, "SubsectionManager"));
			// The menus, timers and meters over the base's buildings; a collection's burst has one unit per collected resource.
			Placeholders.Add<TargetFollowingUIManager>(Placeholders.Child(root, "TargetFollowingUIManager"));
			// The selected wall row's menu (its rotate and level-up buttons).
			Placeholders.Add<BuildingMenu>(Placeholders.Child(root, "BuildingMenu"));
			HudResourcesCollectionAnim burst = Resources.Load<GameObject>(Placeholders.TemplatePath(typeof(TargetFollowingUIManager), "ResourcesCollectionAnimPrefab")).GetComponent<HudResourcesCollectionAnim>();
			burst.animUnits = new[] { BuildingDataBag.BuildingType.GoldMine, BuildingDataBag.BuildingType.ManaMine, BuildingDataBag.BuildingType.Debris }
				.Select(pType => new CollectionAnimUnit { BuildingType = pType, AnimPrefab = Placeholders.Child(burst.gameObject, pType.ToString()), CollectionStartSFX_ID = "", CollectionPopSFX_ID = "" }).ToList();
			burst.animUnits.ForEach(pUnit => { pUnit.AnimPrefab.SetActive(false); pUnit.AnimPrefab.AddComponent<HudResourcesCollectionAnimItem>(); });
			// The counter icon a collected unit flies to plays its "Pop" on arrival.
			Array.ForEach(new[] { counters.MoneyIcon, counters.BoozeIcon, counters.GoldIcon }, pIcon => pIcon.AddComponent<Animator>());
			Sender(root, "JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED", NotificationSender.Parameter.GameObject);
			root.SetActive(true);
		}

		private static void BuildEnvironment(string pName)
		{
			GameObject root = Placeholders.Root(pName);
			string loaded = ENVIRONMENT_LOADED;
			if (pName == "ArenaStage")
			{
				BuildArena(root);
				loaded = FIGHT_CLUB + "ENVIRONMENT_LOADED";
			}
			Sender(root, loaded, NotificationSender.Parameter.GameObject);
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
			if (pType == typeof(ChatSection))
			{
				// The chat window polls the server's chat while it is open.
				root.AddComponent<ChatPolling>();
			}
			MissionSection missions = root.GetComponent<MissionSection>();
			if (missions != null)
			{
				// The mission screen has one chapter button per chapter of the mission data.
				missions.MissionSelectArray = GameData.Instance.DungenData.GetDungeonIds().Select(pId => Placeholders.Add<MissionSelectItem>(Placeholders.Child(root, "Mission" + pId))).ToArray();
				// Each chapter's battle set (the prefab its button loads): an item per battle of the chapter, with the collider its tap hits and a flame per star.
				foreach (int chapter in GameData.Instance.DungenData.GetDungeonIds())
				{
					int id = chapter;
					EngineLoop.RegisterPrefab("Prefabs/UIPrefabs/SubSections/Mission/mission_battle_set_" + id, pSet =>
					{
						foreach (EctypeItemData battle in GameData.Instance.DungenData.GetDungeon(id).GetDungeonBattles().Where(pBattle => pBattle.ID > 0))
						{
							GameObject child = Placeholders.Child(pSet, "Battle" + battle.ID);
							MissionSelectBattleItem item = child.AddComponent<MissionSelectBattleItem>();
							item.MissionBattleID = battle.ID;
							item.itemCollider = child.AddComponent<BoxCollider>();
							Placeholders.Add<MissionSelectBattleItem>(child);
							Placeholders.Items(item, "FlameSprites", 3);
						}
					});
				}
			}
			HBGSection hbg = root.GetComponent<HBGSection>();
			if (hbg != null)
			{
				// A tier list per game mode (the array is indexed by the mode), a main tab per tab the section switches between, a ranking tab per ranking.
				Placeholders.Items(hbg, "UIReferences", Enum.GetValues(typeof(JALVEDOR.ZenriTia.SharedData.HBGMode)).Length - 1);
				// The tier item's trophy shows its icon (a level deeper than the placeholders reach).
				Array.ForEach(hbg.UIReferences, pReference => Placeholders.Add<TrophyItem>(pReference.TierItemPrefab.Trophy.gameObject));
				Placeholders.Items(hbg.MainTabController, "tabItems", Enum.GetValues(typeof(HBGSection.CustomTab)).Length - 1);
				Placeholders.Items(hbg.RankingTabController, "tabItems", Enum.GetValues(typeof(JALVEDOR.ZenriTia.SharedData.HBGRanking)).Length - 1);
			}
			FightClubSection arena = root.GetComponent<FightClubSection>();
			if (arena != null)
			{
				// A row per report the server's arena info carries.
				Placeholders.Items(arena, "ReportItemList", new MSG_RESP_RACINGINFO().ReportData.Length);
				// An opponent's tile shows its selection mark once clicked.
				arena.pObjectPrefab.GetComponent<FightClubItem>().objectShowSelected.SetActive(false);
			}
			HeroConsumeSection consume = root.GetComponent<HeroConsumeSection>();
			if (consume != null)
			{
				// A slot per hero the window can pick to consume (its DevourHeroIDs).
				Placeholders.Items(consume, "HeroBeConsumedList", ((int[])typeof(HeroConsumeSection).GetField("DevourHeroIDs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(consume)).Length);
			}
			// A sprite effect (a hero's star pulse) plays at least one frame.
			foreach (SpriteUIFXPlayer effect in root.GetComponentsInChildren<SpriteUIFXPlayer>(true))
			{
				typeof(SpriteUIFXPlayer).GetField("FrameNumbers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(effect, new[] { 0 });
			}
			ShopSection shop = root.GetComponentInChildren<ShopSection>(true);
			if (shop != null)
			{
				// The shop's choice page has a button per category.
				shop.ChoiceButtons = Enum.GetValues(typeof(ShopSection.ShopCatagoryType)).Cast<ShopSection.ShopCatagoryType>().Select(pType =>
				{
					ShopChoiceButton button = Placeholders.Add<ShopChoiceButton>(Placeholders.Child(shop.ChoiceRoot, pType.ToString()));
					button.ButtonType = pType;
					return button;
				}).ToArray();
			}
			DailyLoginSubSection daily = root.GetComponentInChildren<DailyLoginSubSection>(true);
			if (daily != null)
			{
				DailyLogin(daily);
			}
			root.SetActive(true);
		}

		/// <summary>
		/// The gift box's daily login page: the scroll panel its grid lies in, a cell for each day of a page the data has (each with the
		/// hero and resource atlases), and the detail panel: its icon, resource and hero backing atlases, a reveal effect
		/// for each hero quality, and the claim button (its collider) that holds the claim sprite.
		/// </summary>
		private static void DailyLogin(DailyLoginSubSection pDaily)
		{
			Func<object, string, object> field = (pOwner, pName) => pOwner.GetType().GetField(pName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pOwner);
			pDaily.gameObject.AddComponent<UIPanel>();
			GameObject grid = ((UIGrid)field(pDaily, "gridDailyLoginItemGrid")).gameObject;
			int days = Math.Min(GameData.Instance.DailyLoginData.GetDataList().Count, new JALVEDOR.ZenriTia.SharedData.DailyLoginSharedData().MaxItemCount);
			for (int day = 0; day < days; day++)
			{
				Placeholders.Items(Placeholders.Add<DailyLoginItem>(Placeholders.Child(grid, "Day" + day)), "uiAtlas", 2);
			}
			DailyLoginItemDetail detail = (DailyLoginItemDetail)field(pDaily, "DailyLoginItemSelected");
			Placeholders.Items(detail, "uiAtlas", 3);
			Placeholders.Items(detail, "dailyLoginHeroFXs", 3);
			UIButton claim = (UIButton)field(detail, "buttonClaim");
			claim.gameObject.AddComponent<BoxCollider>();
			((UISprite)field(detail, "spriteClaim")).transform.parent = claim.transform;
		}

		private const string FIGHT_CLUB = "JALVEDOR.NC.Context.FightClubContext.";

		/// <summary>
		/// The HUDs of the player view, battle, replay, HBG and fight club contexts, the battles' results screens and the
		/// fight club's logic page: each scene's own controller (the HUD root it destroys on exit is the scene root) and
		/// the notices it sends.
		/// </summary>
		private static void RegisterModeScenes()
		{
			Hud<PlayerViewMenu>("PlayerViewHud", "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED", (pMenu, pRoot) => { });
			Hud<BattleMenu>("BattleHud", "JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED", (pMenu, pRoot) => { pMenu.HUDRoot = pRoot; Placeholders.Add<DeployUnitItem>(pMenu.DeployUnitPrefab); });
			Hud<BattleResutlsFX>("BattleResultsFX", null, (pFx, pRoot) => pFx.UIRoot = pRoot);
			Hud<ReplayMenu>("Replay", REPLAY_MENU_LOADED, ReplayHudRoot);
			Hud<HBGBattleMenu>("HereBeGangstersHud", null, (pMenu, pRoot) => pMenu.HUDRoot = pRoot);
			Hud<TutorialUITracer>("TutorialTracer", null, (pTracer, pRoot) => pTracer.ScaledRoot = pRoot);
			Hud<HBGBattleResultsFX>("HereBeGangstersResultsFX", null, (pFx, pRoot) => pFx.UIRoot = pRoot);
			// The pre-battle HUD deploys the hero picked in its list on the attacker's spawn spot a tap picks.
			Hud<FightClubBattleHud>("FightClubPreBattleHud", FIGHT_CLUB + "MENU_LOADED", (pHud, pRoot) => Placeholders.Child(pRoot, "SpawnLocationSelector").AddComponent<HeroSpawnLocationSelector>());
			Hud<FightClubDefenseHud>("FightClubDefenseHud", FIGHT_CLUB + "MENU_LOADED", (pHud, pRoot) => { });
			Hud<ReplayMenu>("ReplayArena", REPLAY_MENU_LOADED, (pMenu, pRoot) =>
			{
				ReplayHudRoot(pMenu, pRoot);
				FieldInfo type = typeof(ReplayMenu).GetField("type", BindingFlags.Instance | BindingFlags.NonPublic);
				type.SetValue(pMenu, Enum.Parse(type.FieldType, "ARENAREPLAY"));
				// The two fighters' name and health bars: the player's, then the opponent's.
				Placeholders.Items(pMenu, "ArenaFightersUI", 2);
			});
			EngineLoop.RegisterScene("FightClubLogicPage", () =>
			{
				GameObject root = Placeholders.Root("FightClubLogicPage");
				GameObject cameraObject = WorldCamera(root);
				GameObject ground = Ground(root);
				Sender(root, FIGHT_CLUB + "LOGIC_SCENE_LOADED", NotificationSender.Parameter.GameObject);
				Sender(cameraObject, FIGHT_CLUB + "LOGIC_SCENE_CAMERA_LOADED", NotificationSender.Parameter.Camera);
				Sender(ground, FIGHT_CLUB + "LOGIC_SCENE_GROUND_COLLIDER_LOADED", NotificationSender.Parameter.GameObject);
				root.SetActive(true);
			});
		}

		private const string REPLAY_MENU_LOADED = "JALVEDOR.NC.Context.BattleReplayContext.MENU_LOADED";

		/// <summary>The replay menu destroys its HUD root on exit: the scene's root.</summary>
		private static void ReplayHudRoot(ReplayMenu pMenu, GameObject pRoot)
		{
			typeof(ReplayMenu).GetField("hudRoot", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pMenu, pRoot);
		}

		private static void Hud<T>(string pScene, string pLoadedKey, Action<T, GameObject> pWire) where T : Component
		{
			EngineLoop.RegisterScene(pScene, () =>
			{
				GameObject root = Placeholders.Root(pScene);
				pWire(Placeholders.Add<T>(root), root);
				if (pLoadedKey != null)
				{
					Sender(root, pLoadedKey, NotificationSender.Parameter.GameObject);
				}
				root.SetActive(true);
			});
		}

		/// <summary>
		/// The arena's marks: each team's base at its end of the field, three lanes (each with its waypoint in the middle)
		/// and three spawn spots per lane, front to back away from the middle.
		/// </summary>
		private static void BuildArena(GameObject pRoot)
		{
			foreach (JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team team in Enum.GetValues(typeof(JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team)))
			{
				float side = team == JALVEDOR.ZenriTia.FightClub.FightClubConsts.Team.Attacker ? -1 : 1;
				// A base can fall: its mark carries a building's graphics part, as a building's prefab does.
				Placeholders.Add<BuildingEntityGraphics>(Mark<JALVEDOR.ZenriTia.FightClub.BaseLocation>(pRoot, "Base" + team, new Vector3(side * 16, 0, 0), ("team", team)).gameObject);
				for (int lane = 0; lane < JALVEDOR.ZenriTia.FightClub.FightClubConsts.DEPLOYMENT_POSITION_COUNT; lane++)
				{
					for (int depth = 0; depth < JALVEDOR.ZenriTia.FightClub.FightClubConsts.SUB_POSITION_COUNT; depth++)
					{
						Mark<JALVEDOR.ZenriTia.FightClub.SpawnLocation>(pRoot, "Spawn" + team + lane + depth, new Vector3(side * (4 + depth * 2), 0, (1 - lane) * 6),
							("team", team), ("lane", (JALVEDOR.ZenriTia.FightClub.FightClubConsts.DeploymentPosition)lane), ("depth", (JALVEDOR.ZenriTia.FightClub.FightClubConsts.SubPosition)depth));
					}
				}
			}
			for (int lane = 0; lane < JALVEDOR.ZenriTia.FightClub.FightClubConsts.DEPLOYMENT_POSITION_COUNT; lane++)
			{
				Mark<JALVEDOR.ZenriTia.FightClub.WaypointLocation>(pRoot, "Waypoint" + lane, new Vector3(0, 0, (1 - lane) * 6), ("lane", (JALVEDOR.ZenriTia.FightClub.FightClubConsts.DeploymentPosition)lane));
			}
		}

		private static T Mark<T>(GameObject pRoot, string pName, Vector3 pPosition, params (string Field, object Value)[] pFields) where T : Component
		{
			GameObject mark = Placeholders.Child(pRoot, pName);
			mark.transform.position = pPosition;
			T component = mark.AddComponent<T>();
			foreach ((string Field, object Value) field in pFields)
			{
				typeof(T).GetField(field.Field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, field.Value);
			}
			return component;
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
