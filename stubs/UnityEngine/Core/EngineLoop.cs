// Stand-in for the Unity engine: EngineLoop, the frame loop the host drives (lifecycle calls, coroutines, destroys, level loads).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Drives the engine: the host registers scene builders and prefab builders and calls Frame; each frame runs Start
	/// for new behaviours, FixedUpdate, Update, due Invokes, coroutines, LateUpdate, the GUI pass (OnGUI), then
	/// end-of-frame coroutines, destroys and level loads.
	/// </summary>
	public static class EngineLoop
	{
		sealed class PendingLoad
		{
			public string Name;
			public bool Additive;
			public AsyncOperation Operation;
		}

		internal static int s_AssetBuildDepth;
		internal static int s_SuspendActivation;
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<PendingLoad> s_Loads = new List<PendingLoad>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_SceneOrder = new List<string>();
		static readonly Dictionary<string, Action<GameObject>> s_Prefabs = new Dictionary<string, Action<GameObject>>();
		static float s_FixedAccumulator;

		/// <summary>Set by Application.Quit; the host ends its loop when it sees it.</summary>
		public static bool QuitRequested { get; internal set; }

		// ---- registration ----

		/// <summary>Registers the builder that Application.LoadLevel*/LoadLevelAdditive* run for the scene name.</summary>
		public static void RegisterScene(string pName, Action pBuilder)
		{
			if (!s_Scenes.ContainsKey(pName)) s_SceneOrder.Add(pName);
			s_Scenes[pName] = pBuilder;
		}

		/// <summary>
		/// Registers a builder for the prefab that Resources.Load(pPath) returns: it gets a template GameObject (outside the
		/// scene, named after the path's last part) to fill with components and children; Instantiate makes live copies.
		/// </summary>
		public static void RegisterPrefab(string pPath, Action<GameObject> pBuilder)
		{
			s_Prefabs[pPath] = pBuilder;
			Resources.Forget(pPath);
		}

		internal static bool IsSceneRegistered(string pName) { return pName != null && s_Scenes.ContainsKey(pName); }
		internal static int SceneIndex(string pName) { return s_SceneOrder.IndexOf(pName); }
		internal static string SceneName(int pIndex) { return pIndex >= 0 && pIndex < s_SceneOrder.Count ? s_SceneOrder[pIndex] : null; }

		/// <summary>Builds a registered prefab template, or null when none is registered for the path.</summary>
		internal static GameObject BuildPrefab(string pPath)
		{
			Action<GameObject> builder;
			if (!s_Prefabs.TryGetValue(pPath, out builder)) return null;
			GameObject root = NewAsset(pPath);
			s_AssetBuildDepth++;
			try { builder(root); }
			catch (Exception e) { Debug.LogException(e); }
			finally { s_AssetBuildDepth--; }
			return root;
		}

		/// <summary>A blank template GameObject (outside the scene) named after the path's last part.</summary>
		internal static GameObject NewAsset(string pPath)
		{
			s_AssetBuildDepth++;
			try { return new GameObject(pPath.Substring(pPath.LastIndexOf('/') + 1)); }
			finally { s_AssetBuildDepth--; }
		}

		internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }
		internal static void RegisterBehaviour(MonoBehaviour mb) { s_Behaviours.Add(mb); }

		// ---- queries ----

		static bool InScene(GameObject go) { return !go.m_Destroyed && !go.transform.root.gameObject.m_IsAsset; }

		/// <summary>Scene (non-template) GameObjects that are not destroyed, in creation order.</summary>
		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray()) if (InScene(go)) yield return go;
		}

		/// <summary>Live objects of the type: components and GameObjects on active scene objects, or other engine objects.</summary>
		internal static List<Object> FindLiveObjects(Type type, bool includeInactiveAndAssets)
		{
			List<Object> result = new List<Object>();
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
			{
				foreach (GameObject go in s_GameObjects.ToArray())
				{
					if (go.m_Destroyed) continue;
					if (!includeInactiveAndAssets && (!InScene(go) || !go.activeInHierarchy)) continue;
					if (type.IsInstanceOfType(go)) result.Add(go);
					foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) result.Add(c);
				}
			}
			if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				foreach (KeyValuePair<Object, object> pair in Object.s_AllObjects)
				{
					Object o = pair.Key;
					if (o.m_Destroyed || o is GameObject || o is Component || !type.IsInstanceOfType(o)) continue;
					result.Add(o);
				}
			}
			return result;
		}

		// ---- activation ----

		/// <summary>Runs Awake (first time active), OnEnable or OnDisable so the behaviour matches its object's state.</summary>
		internal static void SyncBehaviour(MonoBehaviour mb)
		{
			if (s_SuspendActivation > 0 || mb.m_Destroyed) return;
			GameObject go = mb.gameObject;
			if (!mb.m_Awoken && go.activeInHierarchy)
			{
				mb.m_Awoken = true;
				Messaging.CallLifecycle(mb, "Awake");
			}
			bool shouldBeEnabled = !mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled && go.activeInHierarchy;
			if (shouldBeEnabled && !mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = true;
				Messaging.CallLifecycle(mb, "OnEnable");
			}
			else if (!shouldBeEnabled && mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				Messaging.CallLifecycle(mb, "OnDisable");
			}
		}

		/// <summary>After an active-state or parent change: brings every behaviour under the object up to date.</summary>
		internal static void RefreshActivation(GameObject root)
		{
			if (s_SuspendActivation > 0 || root.m_Destroyed) return;
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				GameObject go = t.gameObject;
				if (go.m_Destroyed) continue;
				bool active = go.activeInHierarchy;
				bool was = go.m_WasActiveInHierarchy;
				go.m_WasActiveInHierarchy = active;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null) continue;
					if (was && !active) Coroutines.StopAll(mb);
					SyncBehaviour(mb);
				}
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Mathf.Max(0f, delay)));
		}

		/// <summary>Destroys at once: GameObjects with their children (OnDisable, OnDestroy), single components, or other objects.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj)) return;
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				List<GameObject> all = new List<GameObject>();
				foreach (Transform t in go.transform.SelfAndDescendants()) all.Add(t.gameObject);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
					g.m_Destroyed = true;
					g.m_WasActiveInHierarchy = false;
				}
				go.transform.Detach();
				return;
			}
			Component comp = obj as Component;
			if ((object)comp != null)
			{
				if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
				DestroyComponent(comp);
				comp.gameObject.m_Components.Remove(comp);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
				if (mb.m_OnEnableCalled)
				{
					mb.m_OnEnableCalled = false;
					Messaging.CallLifecycle(mb, "OnDisable");
				}
				if (mb.m_Awoken) Messaging.CallLifecycle(mb, "OnDestroy");
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
			}
			c.m_Destroyed = true;
		}

		static void ProcessDestroys()
		{
			if (s_Destroys.Count == 0) return;
			float now = Time.time;
			KeyValuePair<Object, float>[] due = s_Destroys.FindAll(p => p.Value <= now).ToArray();
			s_Destroys.RemoveAll(p => p.Value <= now);
			foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
		}

		// ---- level loads ----

		internal static AsyncOperation QueueLoad(string pName, bool pAdditive, bool pAsync)
		{
			if (!IsSceneRegistered(pName))
			{
				Debug.LogError("Level '" + pName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			PendingLoad load = new PendingLoad { Name = pName, Additive = pAdditive, Operation = pAsync ? new AsyncOperation() : null };
			s_Loads.Add(load);
			return load.Operation;
		}

		static void ProcessLoads()
		{
			if (s_Loads.Count == 0) return;
			PendingLoad[] loads = s_Loads.ToArray();
			s_Loads.Clear();
			foreach (PendingLoad load in loads)
			{
				if (!load.Additive)
				{
					foreach (GameObject go in s_GameObjects.ToArray())
						if (InScene(go) && (object)go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
					Time.LevelLoaded();
				}
				Application.s_LoadedLevelName = load.Name;
				Application.s_LoadedLevel = SceneIndex(load.Name);
				try { s_Scenes[load.Name](); }
				catch (Exception e) { Debug.LogException(e); }
				if (load.Operation != null) load.Operation.Complete();
			}
		}

		// ---- the frame ----

		static bool Runs(MonoBehaviour mb) { return !mb.m_Destroyed && mb.m_OnEnableCalled; }

		/// <summary>Runs one frame of pDeltaSeconds (unscaled).</summary>
		public static void Frame(float pDeltaSeconds)
		{
			Time.Advance(pDeltaSeconds);

			// Start, before the first Update, for every enabled behaviour that has not started (also ones made by Starts).
			for (int pass = 0; pass < 16; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (!Runs(mb) || mb.m_Started) continue;
					mb.m_Started = true;
					any = true;
					IEnumerator routine = Messaging.CallLifecycle(mb, "Start") as IEnumerator;
					if (routine != null && Runs(mb)) Coroutines.Start(mb, routine, "Start");
				}
				if (!any) break;
			}

			MonoBehaviour[] behaviours = s_Behaviours.ToArray();
			s_FixedAccumulator += Time.deltaTime;
			int fixedSteps = 0;
			while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps < 10)
			{
				s_FixedAccumulator -= Time.fixedDeltaTime;
				fixedSteps++;
				foreach (MonoBehaviour mb in behaviours) if (Runs(mb) && mb.m_Started) Messaging.CallLifecycle(mb, "FixedUpdate");
			}
			if (fixedSteps == 10) s_FixedAccumulator = 0f;

			foreach (MonoBehaviour mb in behaviours) if (Runs(mb) && mb.m_Started) Messaging.CallLifecycle(mb, "Update");
			Invokes.RunFrame();
			Coroutines.RunFrame();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && mb.m_Started) Messaging.CallLifecycle(mb, "LateUpdate");
			foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Runs(mb) && mb.m_Started) Messaging.CallLifecycle(mb, "OnGUI");

			Coroutines.RunEndOfFrame();
			ProcessDestroys();
			ProcessLoads();
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
		}

		public static void RunFrames(int pCount, float pDeltaSeconds)
		{
			for (int i = 0; i < pCount; i++) Frame(pDeltaSeconds);
		}

		/// <summary>Runs frames until the condition holds (checked before each frame); false if it still fails after pMaxFrames.</summary>
		public static bool RunUntil(Func<bool> pCondition, int pMaxFrames, float pDeltaSeconds)
		{
			for (int i = 0; i < pMaxFrames; i++)
			{
				if (pCondition()) return true;
				Frame(pDeltaSeconds);
			}
			return pCondition();
		}

		/// <summary>Sends OnApplicationPause(pPaused) to every running behaviour (the host's pause/resume).</summary>
		public static void ApplicationPause(bool pPaused)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (Runs(mb)) Messaging.CallLifecycle(mb, "OnApplicationPause", pPaused);
		}

		internal static void ApplicationQuit()
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_Awoken) Messaging.CallLifecycle(mb, "OnApplicationQuit");
		}

		/// <summary>Destroys every object and forgets scenes, prefabs, loaded resources, unsaved PlayerPrefs and the clock (for tests).</summary>
		public static void Reset()
		{
			s_Loads.Clear();
			s_Destroys.Clear();
			// Objects kept by DontDestroyOnLoad live as long as the process, like the statics that hold them.
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && (object)go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			s_GameObjects.RemoveAll(go => go.m_Destroyed);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
			Coroutines.Clear();
			Invokes.Clear();
			s_Scenes.Clear();
			s_SceneOrder.Clear();
			s_Prefabs.Clear();
			s_AssetBuildDepth = 0;
			s_SuspendActivation = 0;
			s_FixedAccumulator = 0f;
			QuitRequested = false;
			Resources.Clear();
			PlayerPrefs.Forget();
			Application.ResetState();
			Time.Reset();
		}
	}
}
