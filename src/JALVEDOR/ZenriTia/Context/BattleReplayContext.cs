using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Database.Language;
using JALVEDOR.NC;
using JALVEDOR.NC.ZenriTia;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.UI;
using JALVEDOR.Util;
using UnityEngine;
using JALVEDOR.ZenriTia.BattleCore.Managers.Battle;

namespace JALVEDOR.ZenriTia.Context
{
	public class BattleReplayContext : ZenriTiaContext
	{
		public const string HUD_SCENE = "Replay";
		PlayerBaseReplayData replayData;
		bool SceneLoadingHasFinished;
		Camera BattleCamera;

		public BattleReplayManager BattleManager { get; private set; }

		string ReplayFilePath { get; set; }

		public BattleReplayContext(string pFilePath)
		{
			ReplayFilePath = pFilePath;

			ParentObject = new GameObject("BattleReplayContext");
		}

		public BattleReplayContext(PlayerBaseReplayData pData)
		{
			ParentObject = new GameObject("BattleReplayContext");

			replayData = pData;
			ReplayFilePath = null;
		}

		protected override void OnStart()
		{
			// Cleared so that SetupUIBattleCamera waits for the camera of this load.
			BattleCamera = null;

			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT", OnRequestExit);

			MusicManager.Instance.Enqueue(Music.Battle, 1f, 1f, true);

			// Set false before LoadScene so that only the load callback can set it true.
			SceneLoadingHasFinished = false;
			LoadScene(delegate { 
				SceneLoadingHasFinished = true;
				if (BattleManager != null)
				{
					BattleManager.IsSceneLoaded = true;
				}
			});


			// A file path takes precedence. The data constructor sets the path to null so that the
			// passed data is used instead. If both are null, no manager is created.
			if (ReplayFilePath != null)
			{
				// we are playing this from a file, just start the coroutine, it will handle 
				MonoBehaviourUtility.Instance.StartCoroutine(LoadReplayFromFile());
			}
			else if (replayData != null)
			{
				// the replay has been passed through, this is when we've launched it from the battle report dialog

				BattleManager = new BattleReplayManager(ParentObject, replayData);
				// The scene-load callback only sets IsSceneLoaded if a manager already exists, so
				// copy the flag here in case loading finished before the manager was created.
				BattleManager.IsSceneLoaded = SceneLoadingHasFinished;

				// prepare all battle data to play, this may contain errors
				BattleManager.StartLoading();

				// we've loaded the scene, use the load event to grab the Battle Camera to use in the GUI
				SetupUIBattleCamera();
			}

			base.OnStart();
		}

		IEnumerator LoadReplayFromFile()
		{
			// wait one frame while the battle scene loads
			yield return null;
			
			// This local hides the replayData field; only the file path fills it.
			ReplayData replayData;
			var result = ReplayData.DeserializeFromFile(ReplayFilePath, out replayData);

			var baseReplayData = replayData as PlayerBaseReplayData;

			// If we deserialized properly, then we should create the battle manager and start the process
			if (result == ReplayData.SerializationResult.Success && replayData != null)
			{
				BattleManager = new BattleReplayManager(ParentObject, baseReplayData);
				// The same as above: loading may have finished during the frame waited, so copy
				// the flag in case it did.
				BattleManager.IsSceneLoaded = SceneLoadingHasFinished;

				// prepare all battle data to play, this may contain errors
				BattleManager.StartLoading();

				// we've loaded the scene, use the load event to grab the Battle Camera to use in the GUI
				SetupUIBattleCamera();
			}
		}

		/// <summary>
		/// The camera and the manager can arrive in either order. This is called both when the
		/// camera scene loads and after the manager is created, and acts only once both are set.
		/// </summary>
		void SetupUIBattleCamera()
		{
			if (BattleCamera != null && BattleManager != null)
			{
				BattleManager.SetUIReferenceToBattleCamera(BattleCamera);
			}
		}

		protected override void OnActivate()
		{
			ParentObject.SetActive(true);
			OnActivateDone();
		}

		protected override void OnDeactivate()
		{
			string someString = GameContext.GameContextManager.Instance.GetCurrentContentName();

			ParentObject.SetActive(false);

			OnDeactivateDone();
		}

		protected override void OnFinish()
		{
			ParentObject.SetActive(false);
			GameObject.Destroy(ParentObject);
			// Nulled after Destroy so the destroyed object is not used again.
			ParentObject = null;
			
			if (BattleManager != null)
			{
				BattleManager.Dispose();
			}

			// Removes the exit listener added in OnStart, so it does not stay registered after
			// this context ends.
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT", OnRequestExit);

            SoundFXManager.Instance.StopAllChannels();
			base.OnFinish();
		}

		void LoadScene(System.Action pOnSceneLoaded)
		{
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded);

			InitializeOnContextLoadedNotification(pOnSceneLoaded);

			// The HUD, environment and logic scenes load additively alongside the scene that is
			// already loaded.
			Application.LoadLevelAdditiveAsync(HUD_SCENE);
			EnvironmentSceneLoader.LoadEnvironment(EnvironmentSceneLoader.EnvironmentType.Mission);

			Application.LoadLevelAdditiveAsync("DefaultGameLogicScene");
		}

		void OnRequestExit()
		{
			// remove this context
			GameContext.GameContextManager.Instance.PopContext();

			// make sure to tell the underlying context that we are exiting (ie Main menu needs to reload to stop instances of the mesh deserializing all over the place and consuming memory!) 
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.IS_EXITING");

			// if there are battle reward dialogs in this, remove them
			WindowManager.Instance.PopAllDialogs();
		}

		void OnGameSceneObjectLoaded(GameObject pObject)
		{
			// Parenting loaded scene objects under ParentObject lets OnFinish remove them by
			// destroying that one object.
			pObject.transform.parent = ParentObject.transform;
		}

		void OnCameraSceneLoaded(GameObject pCameraObject)
		{
			BattleCamera = pCameraObject.camera;

			SetupUIBattleCamera();
		}

		/// <summary>
		/// pCallback is hooked to a JointNotification over the four loading notifications listed,
		/// including MENU_LOADED and the ground collider.
		/// </summary>
		public void InitializeOnContextLoadedNotification(System.Action pCallback)
		{
			JointNotification lManager = new JointNotification();
			lManager.ListenTo<GameObject>(new string[]
			{
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED",
				"JALVEDOR.NC.Context.BattleReplayContext.MENU_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED"
			});

			lManager.Callback += delegate { 
				pCallback.Invoke();
			};
		}
	}
}
