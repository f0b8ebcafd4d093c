/*
 * A gang search dialog in which the player types a name, the name is sent as a rank request
 * through the notification center, and the first gang returned is shown in a single join item
 * whose button sends a join request. SetupDialog runs InitData, which subscribes the two response
 * listeners and the shared gang data change event; OnDestroy removes all three. Join results
 * become a text id pushed as on-screen text. Once shared data reports that the player has a gang,
 * every dialog is popped and the gang management window opens.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI {
	using JALVEDOR.NC;

	public class GangSearchSection : Subsection {
		private const string WINDOW_SCENE_NAME = "GangSearch";
		private const string GANG_SHARED_DATA_NAME = "JALVEDOR.SharedData.GangSharedData";
		private const string GANG_RESP_RANK = "JALVEDOR.NC.Manager.GangManager.GANG_RESP_RANK";
		private const string GANG_RESP_JOIN2 = "JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2";
		private const string GANG_REQUEST_JOIN2 = "JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_JOIN2";
		private const string GANG_REQUEST_RANK = "JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_RANK";
		/// <summary>
		/// Sent as the first argument of the rank request in OnButtonRearchGang.
		/// </summary>
		private const int USER_INDEX_MASTER = 0;

		private const int TID_THE_GANG_TARGET_INFO_IS_NOT_EXIST = 2554;
		private const int TID_SUCCESSFUL = 2555;
		private const int TID_INPUT_TEXT = 2562;
		private const int TID_GANG_ALREADY_JOIN_A_GUILD = 2563;
		private const int TID_ALREADY_SENT_THREE_REQUESTS = 2564;
		private const int TID_GANG_SEARCH_NOT_FOUND = 2569;

		public GameObject ButtonBack;
		public GangJoinItem GangItemSearch;

		public UILabel labelSearchResult;
		public UILabel labelSearchName;

		/// <summary>
		/// Assigned in InitData and read by UpdateGangSearchingUI for the player's gang status; its
		/// change event is unsubscribed in OnUnRegisterMessage.
		/// </summary>
		private JALVEDOR.DC.DataContainer<SharedData.GangSharedData> GangSharedDataContainer;

		#region Scene/Window Controls
		/// <summary>
		/// The dialog is pushed with an empty parameter dictionary, and its scene is loaded by
		/// name.
		/// </summary>
		public static void OpenWindow() {
			Dictionary<string, object> xWindowParameters = new Dictionary<string, object>();

			JALVEDOR.UI.WindowManager.Instance.PushDialog(JALVEDOR.UI.WindowSceneLoader.Loader(WINDOW_SCENE_NAME), xWindowParameters);
		}

		/// <summary>
		/// The title is set before the base setup runs, and InitData runs only after
		/// base.SetupDialog returns.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone) {
			SetTitle();
			base.SetupDialog(parameters, onSetupDone);

			InitData();
		}

		void OnDestroy() {
			OnUnRegisterMessage();
		}
		#endregion
		#region Notification Center
		private void OnRegisterMessage() {
			NotificationCenter.Instance.AddListener<SharedData.GangSharedData.GangList>(GANG_RESP_RANK, OnGangResponseRank);
			NotificationCenter.Instance.AddListener<int>(GANG_RESP_JOIN2, OnGangResponseJoin);
		}

		/// <summary>
		/// Removes exactly what OnRegisterMessage and InitData added, so no handler is left
		/// pointing at a destroyed dialog.
		/// </summary>
		private void OnUnRegisterMessage() {
			GangSharedDataContainer.OnDataChanged -= OnGangSharedDataGetChanged;
			
			NotificationCenter.Instance.RemoveListener<SharedData.GangSharedData.GangList>(GANG_RESP_RANK, OnGangResponseRank);
			NotificationCenter.Instance.RemoveListener<int>(GANG_RESP_JOIN2, OnGangResponseJoin);
		}
		#endregion
		#region Private, Local Functions
		private void InitData() {
			OnRegisterMessage();

			GangSharedDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<SharedData.GangSharedData>(GANG_SHARED_DATA_NAME);
			GangSharedDataContainer.OnDataChanged += OnGangSharedDataGetChanged;

			GangItemSearch.ButtonCallBack = OnButtonApplyJoinGang;
		}

		private void OnGangResponseJoin(int pResult) {
			// Starts as the success text, so a result code that matches no case falls to the
			// default branch and still shows the success text.
			int xText = TID_SUCCESSFUL;
			switch (pResult) {
			case (int)SharedData.GangSharedData.GangManageResult.Success:
				xText = TID_SUCCESSFUL;
				break;
			case (int)SharedData.GangSharedData.GangManageResult.TargetHaveAlready:
				xText = TID_GANG_ALREADY_JOIN_A_GUILD;
				break;
			case (int)SharedData.GangSharedData.GangManageResult.You2Many:
				xText = TID_ALREADY_SENT_THREE_REQUESTS;
				break;
			case (int)SharedData.GangSharedData.GangManageResult.NotExist:
				xText = TID_THE_GANG_TARGET_INFO_IS_NOT_EXIST;
				break;
			default:
				break;
			}

			// Every result, success included, is pushed with the Error intention.
			OverScreenText.Push(TextHelper.GetText(xText), OverScreenText.Intention.Error);
		}

		/// <summary>
		/// Runs on every change of the shared gang data. Popping all dialogs first means the
		/// management window is opened on an emptied dialog stack.
		/// </summary>
		private void OnGangSharedDataGetChanged(SharedData.GangSharedData pData) {
			if (pData.IsPlayerHaveGang) {
				JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
				GangManagementSection.OpenWindow();
			}
		}

		private void UpdateGangSearchingUI(SharedData.GangSharedData.GangList pList) {
			// An empty list shows the not-found text and leaves the item untouched.
			// OnButtonRearchGang hides the item before each search, so after an empty result the
			// item stays hidden.
			if (pList.GangInfos.Count == 0) {
				labelSearchResult.text = TextHelper.GetText(TID_GANG_SEARCH_NOT_FOUND);
				return;
			}

			// Only the first match is shown, and any further entries are ignored. The player's
			// current gang status is passed along with the info.
			SharedData.GangSharedData.GangInfo xInfo = pList.GangInfos[0];
			GangItemSearch.SetData(xInfo, GangSharedDataContainer.Data.IsPlayerHaveGang);
			UIUtil.SetActive(GangItemSearch.gameObject, true);

		}

		private void OnGangResponseRank(SharedData.GangSharedData.GangList pList) {
			UpdateGangSearchingUI(pList);
		}

		/// <summary>
		/// Wired as the item's button callback in InitData. It forwards the gang id unchanged as
		/// the join request.
		/// </summary>
		private void OnButtonApplyJoinGang(int pId) {
			NotificationCenter.Instance.Notify<int>(GANG_REQUEST_JOIN2, pId);
		}
		#endregion

		public void OnButtonBack() {
			JALVEDOR.UI.WindowManager.Instance.PopDialog();
		}

		public void OnButtonRearchGang() {
			// Empty input shows a prompt in the result label and sends no request.
			if (string.IsNullOrEmpty(labelSearchName.text)) {
				labelSearchResult.text = TextHelper.GetText(TID_INPUT_TEXT);
				return;
			}

			// The previous result is hidden until the rank response arrives.
			UIUtil.SetActive(GangItemSearch.gameObject, false);
			string xGangName = labelSearchName.text;
			// The typed name goes out as the third argument, and the second argument is fixed at
			// 0.
			NotificationCenter.Instance.Notify<int, int, string>(GANG_REQUEST_RANK, USER_INDEX_MASTER, 0, xGangName);
			// The input is cleared only after its text has been copied into xGangName.
			labelSearchName.text = string.Empty;
		}
		
	}
}
