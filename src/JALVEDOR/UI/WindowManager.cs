/*
 * Singleton state machine that queues dialog requests, loads them one at a time onto a stack, and
 * shows a gameplay overlay beneath them. Update, driven by State, hides the current top, brings up
 * the overlay, and in DialogsHidden dequeues the next request. That request is loaded through its
 * IWindowLoader, then OnWindowLoaded, SetupDialog and the show animation follow through callbacks
 * that finally set Idle or WaitingForDialog. Popping plays the hide animation and unloads the
 * window. Update then reshows the dialog below or hides the overlay. Fixed dialogs keep the
 * overlay up and rest in WaitingForDialog instead of Idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Singleton;

namespace JALVEDOR.UI
{
	/// <summary>
	/// Class responsible for pushing and popping dialogs, which are the 3D
	/// representations of UI Scenes from the WindowSceneController folder.
	/// It also manages the hiding of the main gameplay when dialogs
	/// are present on screen.
	/// </summary>
	public class WindowManager : MonoBehaviour
	{
		/// <summary>
		/// This singleton's internal state.
		/// </summary>
		enum DialogManagerState
		{
			/// <summary>
			/// No dialog or a fixed dialog is shown; waiting for new dialogs.
			/// </summary>
			WaitingForDialog,
			/// <summary>
			/// A regular dialog is shown on top of the stack.
			/// </summary>
			Idle,
			/// <summary>
			/// The top dialog has been hidden; queued dialogs can be loaded.
			/// </summary>
			DialogsHidden,
			/// <summary>
			/// A dialog is being loaded and pushed on top of this singleton's stack.
			/// </summary>
			PushingDialog,
			/// <summary>
			/// A dialog already on the stack is being shown again.
			/// </summary>
			RepushingDialog,
			/// <summary>
			/// A dialog's hide animation is running.
			/// </summary>
			PopingDialog,
			/// <summary>
			/// The gameplay overlay is being hidden.
			/// </summary>
			HidingOverlay,
			/// <summary>
			/// The gameplay overlay is being shown.
			/// </summary>
			ShowingOverlay
		}

		/// <summary>
		/// Plain wrapper over _state; every transition in the class goes through it.
		/// </summary>
		DialogManagerState State
		{
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// Requests waiting to load, in push order; loadedDialogs holds the loaded dialogs with the
		/// visible one on top.
		/// </summary>
		Queue<DialogInfo> dialogsToBeLoaded = new Queue<DialogInfo>();
		Stack<DialogInfo> loadedDialogs = new Stack<DialogInfo>();

		/// <summary>
		/// Base camera depth; the first dialog on an empty stack gets this value plus 2.
		/// </summary>
		int startingCameraDepth = 0;

		DialogManagerState _state = DialogManagerState.WaitingForDialog;

		IScreenOverlay overlayHandler;
	
		static WindowManager _instance;
	
		public static WindowManager Instance
		{
			get { return _instance; }
		}
	
		/// <summary>
		/// Must run before Instance is used: it creates a persistent GameObject under the permanent
		/// parent and stores the overlay and the base depth on the new component.
		/// </summary>
		public static void Init(IScreenOverlay pGameplayOverlay, int pStartingDepth)
		{
			GameObject lObject = new GameObject("_WindowManager");
			DontDestroyOnLoad(lObject);
			lObject.transform.parent = SingletonHolder.PermanentGameObjectParent;

			_instance = (WindowManager)lObject.AddComponent<WindowManager>();
			_instance.startingCameraDepth = pStartingDepth;
			_instance.overlayHandler = pGameplayOverlay;
		}

		/// <summary>
		/// Only three states are acted on here; every other state waits for an asynchronous
		/// callback to move State on.
		/// </summary>
		void Update()
		{
			if (State == DialogManagerState.DialogsHidden)
			{
				// A queued request takes priority, and LoadDialog has already switched State to
				// PushingDialog.
				if (LoadDialog())
				{

				}
				else if (loadedDialogs.Count > 0)
				{
					DialogInfo lDialog = loadedDialogs.Peek();

					// A Fixed dialog below is given its input back without any animation, and
					// HideGameplayOverlay reactivates it.
					if (lDialog.type == DialogInfo.DialogType.Fixed)
					{
						EnableInput(lDialog, true);
						HideGameplayOverlay();
					}
					else
					{
						// A Regular dialog below skips SetupDialog: it is activated again and
						// replays its show animation.
						State = DialogManagerState.RepushingDialog;
                        GetSetupDialogCallback(lDialog)();
					}
				}
				else
				{
					// Nothing is queued or loaded, so the overlay fades away.
					HideGameplayOverlay();
				}
			}
			else if (State == DialogManagerState.WaitingForDialog)
			{
				if (dialogsToBeLoaded.Count > 0)
				{
					// A request arriving with nothing or only a Fixed dialog showing brings up the
					// overlay, which leads to DialogsHidden.
					ShowGameplayOverlay();
				}
			}
			else if (State == DialogManagerState.Idle)
			{
				if (dialogsToBeLoaded.Count > 0)
				{
					// A new request while a Regular dialog is shown hides that dialog first; it
					// stays on the stack.
					HideDialog();
				}
			}
		}

		void HideGameplayOverlay()
		{
			// With a Fixed top, the overlay stays and the window is reactivated at once. With an
			// empty stack, the overlay's hide callback sets WaitingForDialog later.
			State = DialogManagerState.HidingOverlay;

			if (loadedDialogs.Count > 0 && loadedDialogs.Peek().type == DialogInfo.DialogType.Fixed)
			{
				DialogInfo dInfo = loadedDialogs.Peek();

				Action lWhenFinishedHidingGameplayOverlay = () =>
							{
								State = DialogManagerState.WaitingForDialog;
								dInfo.dialogSceneController.ActivateWindow(true);
							};
				lWhenFinishedHidingGameplayOverlay();
			}
			else if (loadedDialogs.Count == 0)
			{
				Action lWhenFinishedHidingGameplayOverlay = () =>
							{
								State = DialogManagerState.WaitingForDialog;
							};
				overlayHandler.HideOverlay(lWhenFinishedHidingGameplayOverlay);
			}
		}

		void ActivateGameplay()
		{
		}

		void DectivateGameplay()
		{
		}

		void ShowGameplayOverlay()
		{
			State = DialogManagerState.ShowingOverlay;

			Action lFinishedCallback = () =>
						{
							if (dialogsToBeLoaded.Count > 0 || loadedDialogs.Count > 0)
							{
								State = DialogManagerState.DialogsHidden;
							}
						};

			if (loadedDialogs.Count == 0)
			{
				overlayHandler.ShowOverlay(lFinishedCallback);
			}
			else
			{
				DialogInfo lTopDialog = loadedDialogs.Peek();
				// With a fixed dialog on top the overlay is already shown, so it only deactivates
				// that window and moves the state on at once.
				if (lTopDialog.type == DialogInfo.DialogType.Fixed)
				{
					lTopDialog.dialogSceneController.ActivateWindow(false);
					lFinishedCallback();
				}
				else
				{
					//Something's wrong!
				}
			}
		}

		/// <summary>
		/// Shorthand for pushing a Regular dialog.
		/// </summary>
		public void PushDialog(IWindowLoader pWindowLoader, Dictionary<string, object> parameters, Action<DialogInfo> callback = null)
		{
			PushDialog(pWindowLoader, parameters, DialogInfo.DialogType.Regular, callback);
		}

		/// <summary>
		/// Acts only in Idle or WaitingForDialog. Every dialog below the top is unloaded, the
		/// request is queued and the top is popped, so after its hide animation Update loads the
		/// new dialog onto an otherwise empty stack.
		/// </summary>
		public void PushDialogToRoot(IWindowLoader pWindowLoader, Dictionary<string, object> parameters, DialogInfo.DialogType dialogType = DialogInfo.DialogType.Regular, Action<DialogInfo> callback = null)
		{
			if (State == DialogManagerState.Idle || State == DialogManagerState.WaitingForDialog)
			{
				if (loadedDialogs.Count > 0)
				{
					// Popped first so the loop skips it, then pushed back as the only entry.
					DialogInfo mostTopDialog = loadedDialogs.Pop();
					foreach (DialogInfo dInfo in loadedDialogs)
					{
						dInfo.windowLoader.UnloadWindow();
					}
					loadedDialogs.Clear();
					loadedDialogs.Push(mostTopDialog);

					DialogInfo dialogInfo = new DialogInfo();

					dialogInfo.windowLoader = pWindowLoader;
					dialogInfo.name = GetNameOfDialog(pWindowLoader);
					dialogInfo.type = dialogType;
					dialogInfo.parameters = parameters;
					dialogInfo.callbackFunc = callback;

					dialogsToBeLoaded.Enqueue(dialogInfo);

					PopDialog();
				}
				else
				{
					PushDialog(pWindowLoader, parameters, dialogType, callback);
				}
			}
			else
			{
				//Something's wrong!
			}
		}

		/// <summary>
		/// Only a WindowSceneLoader supplies a name, its scene name; other loaders give an empty
		/// string.
		/// </summary>
		static string GetNameOfDialog (IWindowLoader pGenericWindowLoader)
		{
			string s = string.Empty;
			
			WindowSceneLoader wsl = pGenericWindowLoader as WindowSceneLoader;
			if (wsl != null)
			{
				s = wsl.SceneName;
			}
			
			return s;
		}

		/// <summary>
		/// Queues the request, then asks the current top to hide, or starts the overlay if nothing
		/// is showing. The rest happens in Update and the callbacks, and enabling the component
		/// makes sure Update runs.
		/// </summary>
		public void PushDialog(IWindowLoader pWindowLoader, Dictionary<string, object> parameters, DialogInfo.DialogType dialogType, Action<DialogInfo> callback = null)
		{
			DialogInfo dialogInfo = new DialogInfo();

			dialogInfo.windowLoader = pWindowLoader;
			dialogInfo.name = GetNameOfDialog(pWindowLoader);
			dialogInfo.type = dialogType;
			dialogInfo.parameters = parameters;
			dialogInfo.callbackFunc = callback;

			dialogsToBeLoaded.Enqueue(dialogInfo);

			HideDialog();

			if (State == DialogManagerState.WaitingForDialog)
			{
				ShowGameplayOverlay();
			}

			enabled = true;
		}

		/// <summary>
		/// Hides without popping: the callback gets shouldKillDialog false, so the window stays
		/// loaded for reshowing from Update.
		/// </summary>
		void HideDialog()
		{
			if (loadedDialogs.Count > 0)
			{
				DialogInfo dInfo = loadedDialogs.Peek();

				// In Idle, the top's hide animation starts. With a Fixed top in WaitingForDialog,
				// only its input is turned off. Any other state leaves it untouched.
				if (State == DialogManagerState.Idle)
				{
					dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
					// dInfo.Callback is called after each change of dInfo.state.
					dInfo.Callback();

					State = DialogManagerState.PopingDialog;
					dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, false));
				}
				else if (State == DialogManagerState.WaitingForDialog && dInfo.type == DialogInfo.DialogType.Fixed)
				{
					EnableInput(dInfo, false);
				}
			}
		}

		void EnableInput(DialogInfo dInfo, bool enable)
		{
			dInfo.dialogSceneController.EnableInput(enable);
		}

		public int GetLoadedDialogsCount()
		{
			return loadedDialogs.Count;
		}
	
		/// <summary>
		/// Pops all dialogs from the loadedDialogs stack.
		/// If there are no opened dialogs hide gameplay overlay immediately
		/// </summary>		
		public void PopAllDialogs()
		{
			// In Idle, or with a Fixed top in WaitingForDialog, every dialog below the top is
			// disposed, the queue is cleared and the top is popped with its animation. When
			// dialogs are hidden and the top is Regular, all are disposed at once without
			// animation. Any other state ignores the call.
			if (loadedDialogs.Count > 0)
			{
				DialogInfo activeDialog = loadedDialogs.Peek();
				if(State == DialogManagerState.Idle
				   || (State == DialogManagerState.WaitingForDialog && activeDialog.type == DialogInfo.DialogType.Fixed)
				)
				{
					foreach (DialogInfo dInfo in loadedDialogs)
					{
						if(dInfo != activeDialog)
						{
							dInfo.Dispose();
						}
					}
					loadedDialogs.Clear();
					loadedDialogs.Push(activeDialog);
					dialogsToBeLoaded.Clear();
					PopDialog();
				}
				else if(State == DialogManagerState.DialogsHidden && activeDialog.type == DialogInfo.DialogType.Regular)
				{
					foreach (DialogInfo dInfo in loadedDialogs)
					{
						dInfo.Dispose();
					}
					loadedDialogs.Clear();
					dialogsToBeLoaded.Clear();
				}
			}
		}

		/// <summary>
		/// Pops only loaded dialogs; queued requests stay and are loaded by Update once the hide
		/// finishes.
		/// </summary>
		public void PopDialog()
		{
			if (loadedDialogs.Count > 0)
            {
                DialogInfo dInfo = null;

                    // Pops the top unless it is still loading (no controller yet) or a hide
                    // animation is already running.
                    if (State != DialogManagerState.WaitingForDialog && State != DialogManagerState.PopingDialog
                        && loadedDialogs.Peek().dialogSceneController != null)
                    {
                        dInfo = loadedDialogs.Pop();

                        dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
                        dInfo.Callback();

                        State = DialogManagerState.PopingDialog;
                        dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, true));
                    }
                    else if (State == DialogManagerState.WaitingForDialog && loadedDialogs.Peek().type == DialogInfo.DialogType.Fixed)
					{
						DialogInfo dInfoTemp = GetMostTopDialog(DialogInfo.DialogType.Fixed);

						dInfo = loadedDialogs.Pop();

						if (dInfoTemp != null)
						{
							dInfoTemp.dialogSceneController.ActivateWindow(true);
						}
						else
						{
							overlayHandler.ShowOverlayImmediately();
						}

						// Same hide sequence as the first branch, ending in DialogsHidden when the
						// animation finishes.
						dInfo.state = DialogInfo.DialogState.HideAnimationBegun;
						dInfo.Callback();
						
						State = DialogManagerState.PopingDialog;
						dInfo.dialogSceneController.BeginHideAnimation(GetBeginHideAnimationCallback(dInfo, true));
					}
			}
		}
		
		/// <summary>
		/// Depth 0 is the top, since Stack.ToArray lists items in pop order. A depth past the end
		/// gives null, and a negative depth throws.
		/// </summary>
		public DialogInfo GetDialogAtDepth(int pDepth)
		{
			DialogInfo lReturnValue = null;
			
			DialogInfo[] lDialogInfoArray = loadedDialogs.ToArray();
			
			if (pDepth < lDialogInfoArray.Length)
			{
				lReturnValue = lDialogInfoArray[pDepth];
			}
			
			return lReturnValue;
		}

		/// <summary>
		/// Returns the count-th dialog of the given type counting from the top, or null if there
		/// are fewer. Example: with Fixed A, Regular B, Fixed C from the top, count 1 gives C.
		/// </summary>
		DialogInfo GetMostTopDialog(DialogInfo.DialogType type, int count = 0)
		{
			DialogInfo[] dInfos = loadedDialogs.ToArray();
			for (int i = 0; i < dInfos.Length; i++)
			{
				if (dInfos[i].type == type)
				{
					if (count == 0)
					{
						return dInfos[i];
					}
					count--;
				}
			}
            return null;
		}

		/// <summary>
		/// shouldKillDialog true, from popping, unloads the window; false, from hiding under a new
		/// dialog, keeps it loaded. Either way the window is deactivated and State becomes
		/// DialogsHidden so Update can continue.
		/// </summary>
		Action GetBeginHideAnimationCallback(DialogInfo dInfo, bool shouldKillDialog)
		{
			Action lReturnValue = () =>
					{
						dInfo.state = DialogInfo.DialogState.HideAnimationFinished;
						dInfo.Callback();
					
						dInfo.dialogSceneController.ActivateWindow(false);
						
						if (shouldKillDialog)
						{
							dInfo.windowLoader.UnloadWindow();
						}

						State = DialogManagerState.DialogsHidden;
					};

			return lReturnValue;
		}

		/// <summary>
		/// The depth is computed before the push, so it builds on the previous top. The push comes
		/// before loading, so OnWindowLoaded finds the dialog with Peek.
		/// </summary>
		bool LoadDialog()
		{
			bool foundDialog = false;

			if (dialogsToBeLoaded.Count > 0)
			{
				DialogInfo dInfo = dialogsToBeLoaded.Dequeue();
				dInfo.state = DialogInfo.DialogState.Loading;
				dInfo.cameraDepth = GetNextCameraDepth();

				loadedDialogs.Push(dInfo);
				dInfo.Callback();

				State = DialogManagerState.PushingDialog;
				// OnWindowLoaded is passed as the completion callback; State stays PushingDialog
				// until then.
				dInfo.windowLoader.LoadWindow(OnWindowLoaded);
				foundDialog = true;
			}

			return foundDialog;
		}

		IEnumerator LoadLevel(string pSceneName)
		{
			Application.LoadLevelAdditive(pSceneName);

			yield return null;
		}

		/// <summary>
		/// Each dialog sits one depth above the previous, or two above a Fixed one. Example: with
		/// startingCameraDepth 0, the first dialog gets 2, a dialog on a Regular at 2 gets 3, and
		/// one on a Fixed at 3 gets 5.
		/// </summary>
		int GetNextCameraDepth()
		{
			if (loadedDialogs.Count > 0)
			{
				DialogInfo dInfo = loadedDialogs.Peek();

				if (dInfo.type == DialogInfo.DialogType.Fixed)
				{
					return dInfo.cameraDepth + 2;
				}
				else
				{
					return dInfo.cameraDepth + 1;
				}
			}

			return startingCameraDepth + 2;
		}

		/// <summary>
		/// Relies on the loading dialog being the stack top. The window stays inactive until
		/// SetupDialog finishes, when the setup callback activates it and starts its show
		/// animation.
		/// </summary>
		public void OnWindowLoaded(IWindowLoader pWindowLoader)
		{
			DialogInfo dInfo = loadedDialogs.Peek();
			dInfo.state = DialogInfo.DialogState.Loaded;
			
			dInfo.dialogSceneController = pWindowLoader.GetWindowController();

			dInfo.dialogSceneController.SetCameraDepth(dInfo.cameraDepth);
			dInfo.dialogSceneController.ActivateWindow(false);
			dInfo.Callback();

			dInfo.dialogSceneController.SetupDialog(dInfo.parameters, GetSetupDialogCallback(dInfo));
		}

		Action GetSetupDialogCallback(DialogInfo dInfo)
		{
			Action lReturnValue = () => 
							{
								dInfo.state = DialogInfo.DialogState.ShowAnimationBegun;
								dInfo.Callback();
								dInfo.dialogSceneController.ActivateWindow(true);
								dInfo.dialogSceneController.BeginShowAnimation(GetBeginShowAnimationCallback(dInfo));
							};

			return lReturnValue;
		}

		/// <summary>
		/// Ends a push: a Fixed dialog leaves WaitingForDialog, so a new request only disables its
		/// input instead of hiding it, and a Regular one sets Idle. Unlike the other steps, this
		/// state change is not followed by dInfo.Callback.
		/// </summary>
		Action GetBeginShowAnimationCallback(DialogInfo dInfo)
		{
			Action lReturnValue = () => 
							{
								dInfo.state = DialogInfo.DialogState.ShowAnimationFinished;
								if (dInfo.type == DialogInfo.DialogType.Fixed)
								{
									State = DialogManagerState.WaitingForDialog;
								}
								else
								{
									State = DialogManagerState.Idle;
								}
							};

			return lReturnValue;
		}
	}

}
