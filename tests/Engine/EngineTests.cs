// Tests of the engine stand-in's behaviour that the game's managers rely on: lifecycle, coroutines, Invoke, level loads,
// Instantiate, transforms, PlayerPrefs and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Engine
{
	[Collection("Engine")]
	public class EngineTests : IDisposable
	{
		static readonly List<string> Log = new List<string>();

		class Recorder : MonoBehaviour
		{
			public Recorder Other;
			public GameObject Child;
			void Awake() { Log.Add("Awake"); }
			void OnEnable() { Log.Add("OnEnable"); }
			void Start() { Log.Add("Start"); }
			void Update() { Log.Add("Update"); }
			void LateUpdate() { Log.Add("LateUpdate"); }
			void OnDisable() { Log.Add("OnDisable"); }
			void OnDestroy() { Log.Add("OnDestroy"); }
			void Ping() { Log.Add("Ping@" + Time.frameCount); }
		}

		class Routines : MonoBehaviour
		{
			public IEnumerator Outer()
			{
				Log.Add("outer@" + Time.frameCount);
				yield return Inner();
				Log.Add("after-inner@" + Time.frameCount);
				yield return new WaitForSeconds(0.5f);
				Log.Add("after-wait@" + Time.frameCount);
			}

			IEnumerator Inner()
			{
				yield return null;
				Log.Add("inner@" + Time.frameCount);
			}
		}

		public EngineTests()
		{
			EngineLoop.Reset();
			Log.Clear();
		}

		public void Dispose() { EngineLoop.Reset(); }

		[Fact]
		public void LifecycleRunsAwakeAtAddStartBeforeFirstUpdateAndDestroyAtFrameEnd()
		{
			GameObject go = new GameObject("host");
			go.AddComponent<Recorder>();
			Assert.Equal(new[] { "Awake", "OnEnable" }, Log);

			EngineLoop.Frame(0.1f);
			Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate" }, Log);

			Log.Clear();
			go.SetActive(false);
			go.SetActive(true);
			Assert.Equal(new[] { "OnDisable", "OnEnable" }, Log);

			Log.Clear();
			UnityEngine.Object.Destroy(go);
			Assert.True(go != null);
			EngineLoop.Frame(0.1f);
			Assert.Equal(new[] { "Update", "LateUpdate", "OnDisable", "OnDestroy" }, Log);
			Assert.True(go == null);
			Assert.Null(GameObject.Find("host"));
		}

		[Fact]
		public void InactiveObjectGetsAwakeOnlyWhenActivated()
		{
			GameObject parent = new GameObject("parent");
			GameObject child = new GameObject("child");
			child.transform.parent = parent.transform;
			parent.SetActive(false);
			child.AddComponent<Recorder>();
			EngineLoop.Frame(0.1f);
			Assert.Empty(Log);
			parent.SetActive(true);
			Assert.Equal(new[] { "Awake", "OnEnable" }, Log);
			Assert.Same(child, GameObject.Find("parent/child"));
		}

		[Fact]
		public void CoroutineRunsNestedEnumeratorAndWaitForSecondsOverFrames()
		{
			Routines r = new GameObject("r").AddComponent<Routines>();
			EngineLoop.Frame(0.25f);
			r.StartCoroutine(r.Outer());
			Assert.Equal(new[] { "outer@1" }, Log);
			EngineLoop.RunFrames(2, 0.25f);
			Assert.Equal(new[] { "outer@1", "inner@2", "after-inner@2" }, Log);
			EngineLoop.Frame(0.25f);
			Assert.Equal("after-wait@4", Log[3]);
		}

		[Fact]
		public void InvokeAndInvokeRepeatingFireOnGameTime()
		{
			Recorder rec = new GameObject("i").AddComponent<Recorder>();
			EngineLoop.Frame(0.25f);
			Log.Clear();
			rec.Invoke("Ping", 0.5f);
			Assert.True(rec.IsInvoking("Ping"));
			EngineLoop.RunFrames(4, 0.25f);
			Assert.Equal(new[] { "Ping@3" }, Log.FindAll(s => s.StartsWith("Ping")));
			Assert.False(rec.IsInvoking());

			Log.Clear();
			rec.InvokeRepeating("Ping", 0f, 0.5f);
			EngineLoop.RunFrames(3, 0.25f);
			rec.CancelInvoke("Ping");
			EngineLoop.RunFrames(4, 0.25f);
			Assert.Equal(new[] { "Ping@6", "Ping@7" }, Log.FindAll(s => s.StartsWith("Ping")));
		}

		[Fact]
		public void LoadLevelKeepsOnlyDontDestroyOnLoadWhileAdditiveKeepsAll()
		{
			EngineLoop.RegisterScene("Main", () => new GameObject("main-root"));
			EngineLoop.RegisterScene("Hud", () => new GameObject("hud-root"));
			GameObject kept = new GameObject("kept");
			UnityEngine.Object.DontDestroyOnLoad(kept);
			GameObject dropped = new GameObject("dropped");

			Application.LoadLevel("Main");
			Assert.NotNull(GameObject.Find("dropped"));
			EngineLoop.Frame(0.1f);
			Assert.True(dropped == null);
			Assert.NotNull(GameObject.Find("kept"));
			Assert.NotNull(GameObject.Find("main-root"));
			Assert.Equal("Main", Application.loadedLevelName);

			AsyncOperation op = Application.LoadLevelAdditiveAsync("Hud");
			Assert.False(op.isDone);
			EngineLoop.Frame(0.1f);
			Assert.True(op.isDone);
			Assert.NotNull(GameObject.Find("main-root"));
			Assert.NotNull(GameObject.Find("hud-root"));

			Assert.Null(Application.LoadLevelAdditiveAsync("NoSuchScene"));
		}

		[Fact]
		public void InstantiateCopiesHierarchyAndRemapsInnerReferences()
		{
			GameObject prefab = new GameObject("prefab");
			Recorder root = prefab.AddComponent<Recorder>();
			GameObject child = new GameObject("child");
			child.transform.parent = prefab.transform;
			child.transform.localPosition = new Vector3(1, 2, 3);
			Recorder inner = child.AddComponent<Recorder>();
			Recorder outside = new GameObject("outside").AddComponent<Recorder>();
			root.Other = inner;
			root.Child = child;
			inner.Other = outside;
			Log.Clear();

			GameObject copy = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(10, 0, 0), Quaternion.identity);
			Recorder copyRoot = copy.GetComponent<Recorder>();
			Assert.Equal("prefab(Clone)", copy.name);
			Assert.NotSame(root, copyRoot);
			Assert.Same(copy.transform.Find("child").gameObject, copyRoot.Child);
			Assert.Same(copyRoot.Child.GetComponent<Recorder>(), copyRoot.Other);
			Assert.Same(outside, copyRoot.Other.Other);
			Assert.Equal(new Vector3(11, 2, 3), copyRoot.Child.transform.position);
			Assert.Equal(new[] { "Awake", "OnEnable", "Awake", "OnEnable" }, Log);
		}

		[Fact]
		public void TransformConvertsBetweenLocalAndWorld()
		{
			Transform parent = new GameObject("p").transform;
			parent.position = new Vector3(10, 0, 0);
			parent.rotation = Quaternion.Euler(0, 90, 0);
			parent.localScale = new Vector3(2, 2, 2);
			Transform child = new GameObject("c").transform;
			child.SetParent(parent, false);
			child.localPosition = new Vector3(0, 0, 1);

			Assert.True(Vector3.Distance(new Vector3(12, 0, 0), child.position) < 1e-4f);
			Assert.True(Vector3.Distance(Vector3.right, child.forward) < 1e-4f);

			child.position = new Vector3(10, 4, 0);
			Assert.True(Vector3.Distance(new Vector3(0, 2, 0), child.localPosition) < 1e-4f);

			child.SetParent(null, true);
			Assert.True(Vector3.Distance(new Vector3(10, 4, 0), child.position) < 1e-4f);
			Assert.True(Vector3.Distance(new Vector3(2, 2, 2), child.localScale) < 1e-4f);
			Assert.True(Mathf.Abs(child.eulerAngles.y - 90f) < 1e-3f);
		}

		[Fact]
		public void PlayerPrefsSurviveARestartThroughTheFile()
		{
			string dir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
			string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			try
			{
				PlayerPrefs.SetString("Music", "Off");
				PlayerPrefs.SetInt("Level", 7);
				PlayerPrefs.Save();
				PlayerPrefs.SetInt("Unsaved", 1);
				EngineLoop.Reset();
				Assert.Equal("Off", PlayerPrefs.GetString("Music", "On"));
				Assert.Equal(7, PlayerPrefs.GetInt("Level"));
				Assert.False(PlayerPrefs.HasKey("Unsaved"));
				Assert.Contains("Music", File.ReadAllText(Path.Combine(dir, "PlayerPrefs.json")));
			}
			finally
			{
				EngineLoop.Reset();
				Environment.SetEnvironmentVariable("GAME_DATA_DIR", old);
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void ResourcesLoadsTextFilesWithoutExtensionAndGivesTemplatesForMissingPrefabs()
		{
			string dir = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "Resources", "Data"));
			File.WriteAllText(Path.Combine(dir, "Resources", "Data", "items.xml"), "<items count=\"2\"/>");
			string old = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
			Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", dir);
			try
			{
				TextAsset text = Resources.Load("Data/items") as TextAsset;
				Assert.Equal("<items count=\"2\"/>", text.text);
				Assert.Null(Resources.Load("Data/items.xml"));

				GameObject template = (GameObject)Resources.Load("Prefabs/Missing");
				Assert.Equal("Missing", template.name);
				Assert.Null(GameObject.Find("Missing"));
				GameObject live = (GameObject)UnityEngine.Object.Instantiate(template);
				Assert.True(live.activeInHierarchy);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_ASSETS_DIR", old);
				Directory.Delete(dir, true);
			}
		}
	}
}
