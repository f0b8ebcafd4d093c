using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.GameContext;
using JALVEDOR.Utility;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The loading screen shown between contexts. When it covers the view it runs the opener's action
	/// (which usually pushes a context); it then follows the LoadingManager that context creates,
	/// fills its bar from LoadingSharedData and closes itself once that loading is done, telling when it starts to
	/// hide and when it is hidden.
	/// </summary>
	public class LoadingSection : PopupWindowSceneController
	{
		private const string WINDOW_SCENE_NAME = "Loading";
		private const string PARAM_ON_OPENED = "OnOpened";
		private const string FRESH_LOADING_MANAGER = "JALVEDOR.NC.Manager.UI.FRESH_LOADING_MANAGER";

		public UIProgressBar ProgressBar;

		private Action onOpened;
		private bool isFollowingLoading;
		private bool isClosing;
		private DataContainer<LoadingSharedData> loadingDataContainer;

		public static void OpenWindow()
		{
			OpenWindow(null, null);
		}

		public static void OpenWindow(Action pOnOpened)
		{
			OpenWindow(pOnOpened, null);
		}

		/// <summary>
		/// pOnStateChanged hears every state of the window, HideAnimationFinished last.
		/// </summary>
		public static void OpenWindow(Action pOnOpened, Action<DialogInfo> pOnStateChanged)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_ON_OPENED] = pOnOpened;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, pOnStateChanged);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			object opened;
			onOpened = (parameters != null && parameters.TryGetValue(PARAM_ON_OPENED, out opened)) ? opened as Action : null;
			NotificationCenter.Instance.AddListener(FRESH_LOADING_MANAGER, OnFreshLoadingManager);
			// Opened with no action (a reload), the loading it shows was started right after the open call.
			if (onOpened == null && LoadingManager.Instance != null)
			{
				OnFreshLoadingManager();
			}
			SetProgress(0f);
			base.SetupDialog(parameters, onSetupDone);
		}

		protected override void ShowAnimationFinished()
		{
			base.ShowAnimationFinished();
			Action action = onOpened;
			onOpened = null;
			if (action != null)
			{
				action();
			}
		}

		private void OnFreshLoadingManager()
		{
			StopFollowing();
			loadingDataContainer = DataCenter.Instance.GetData<LoadingSharedData>(LoadingSharedData.LOADING_DATA_ID);
			if (loadingDataContainer != null)
			{
				loadingDataContainer.OnDataChanged += OnLoadingDataChanged;
			}
			isFollowingLoading = true;
		}

		private void OnLoadingDataChanged(LoadingSharedData pData)
		{
			if (pData == null)
			{
				return;
			}
			int count = 0;
			int maxCount = 0;
			foreach (LoadingAssetType type in Enum.GetValues(typeof(LoadingAssetType)))
			{
				count += pData.GetCount(type);
				maxCount += pData.GetMaxCount(type);
			}
			SetProgress(maxCount > 0 ? (float)count / maxCount : 0f);
		}

		private void Update()
		{
			if (isFollowingLoading && !isClosing && LoadingManager.Instance != null && LoadingManager.Instance.IsLoadingDone())
			{
				isClosing = true;
				SetProgress(1f);
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.LOADING_SCREEN_WILL_BE_HIDDEN");
				WindowManager.Instance.PopDialog();
			}
		}

		protected override void HideAnimationFinished()
		{
			base.HideAnimationFinished();
			NotificationCenter.Instance.Notify(UIManagerNotificationName.LOADING_SCREEN_IS_HIDDEN);
		}

		private void SetProgress(float pValue)
		{
			if (ProgressBar != null)
			{
				ProgressBar.value = pValue;
			}
		}

		private void StopFollowing()
		{
			if (loadingDataContainer != null)
			{
				loadingDataContainer.OnDataChanged -= OnLoadingDataChanged;
				loadingDataContainer = null;
			}
			isFollowingLoading = false;
		}

		private void OnDestroy()
		{
			StopFollowing();
			NotificationCenter.Instance.RemoveListener(FRESH_LOADING_MANAGER, OnFreshLoadingManager);
		}
	}
}
