/*
 * Lists battle report entries and sends the player from a selected entry to a result view, a
 * player-base view or an attack. SetupDialog subscribes to BattleReportData changes and to
 * notification events, then asks for page 0. Each data change builds one item per entry on the
 * current page. Item clicks come back through OnDelegateReport, which tracks the selected item
 * that the view and attack buttons read. Before leaving for another context, the window saves a
 * restore callback that reopens it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;
namespace JALVEDOR.ZenriTia.UI
{
	public class ReportsSection : ReplaySubsection
	{
		private const string WINDOW_SCENE_NAME = "BattleReport";

		[SerializeField]
		private GameObject gameObjectReportItemPrefab;

		[SerializeField]
		private UIGrid pUIGrid;

		/// <summary>
		/// A single view button is shared by all items; OnDelegateReport moves it to the clicked
		/// item's row instead of each item owning one.
		/// </summary>
		[SerializeField]
		private GameObject gameObjectViewButton;

		[SerializeField]
		private GameObject NoReportsLabel;

		private DataContainer<BattleReportData> battleReportDataContainer;

		/// <summary>
		/// Set by a ShowButton click and replaced on later ones. The view and attack buttons call
		/// GetUserID on it, so they throw a NullReferenceException while it is still null.
		/// </summary>
		private BattleReportItem pBattleReportItemSelected;

		public static void OpenWindow()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader("BattleReport"), dictionary, null);
		}

		/// <summary>
		/// Subscribing comes before the page-0 request, so a data change caused by that request
		/// reaches OnBattleReportDataGetChanged. base.SetupDialog runs last, after the title is
		/// set.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			this.battleReportDataContainer = DataCenter.Instance.GetData<BattleReportData>("JALVEDOR.SharedData.BattleReportData");
			this.battleReportDataContainer.OnDataChanged += this.OnBattleReportDataGetChanged;
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS", new NotifyDelegate(this.OnFinishViewingBattleNotification));
			NotificationCenter.Instance.AddListener<ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_START", new NotifyDelegate<ReplayConstants.BattleType>(this.OnReplayStart));
			this.OnRequestEmailInformation(0);
			base.SetTitle();
			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// Adds one report item per entry in the current page map and shows the empty label only
		/// when no entry was added. The keys are copied into a list first, so the loop walks a
		/// fixed snapshot of the page's email IDs.
		/// </summary>
		private void OnBattleReportDataGetChanged(BattleReportData pBattleReportData)
		{
			Dictionary<int, MSG_RESP_EMAILINFO_TEMP> currentPageEmailInfoMap = pBattleReportData.GetCurrentPageEmailInfoMap();
			int addedCount = 0;
			List<int> emailIds = new List<int>(currentPageEmailInfoMap.Keys);
			for (int i = 0; i < emailIds.Count; i++)
			{
				int emailId = emailIds[i];
				if (currentPageEmailInfoMap.ContainsKey(emailId))
				{
					MSG_RESP_EMAILINFO_TEMP emailInfo = currentPageEmailInfoMap[emailId];
					this.InstantiateMailItem(emailInfo, pBattleReportData.GetWinFlag(emailInfo.WinFlag), pBattleReportData.FormateTimeTrim(emailInfo.DateTime, 1));
					addedCount++;
				}
			}
			this.UIGridResetPosition();
			NGUITools.SetActive(this.NoReportsLabel, addedCount == 0);
		}

		private void InstantiateMailItem(MSG_RESP_EMAILINFO_TEMP pEmailInfo, ReportWinFlag pReportWinFlag, string strTime)
		{
			GameObject gameObject = NGUITools.AddChild(this.pUIGrid.gameObject, this.gameObjectReportItemPrefab);
			BattleReportItem component = gameObject.GetComponent<BattleReportItem>();
			// The name subtracts AutoId from 9999999999 and pads to ten digits, so higher AutoIds
			// get alphabetically lower names. For example, AutoId 5 gives BattleReport9999999994
			// and AutoId 123 gives BattleReport9999999876.
			gameObject.name = "BattleReport" + (9999999999L - pEmailInfo.AutoId).ToString("D10");
			// The item reports its clicks back through this delegate, passing a click type that
			// OnDelegateReport dispatches on.
			component.pDelegateItemGetClick += new BattleReportItem.DelegateBattleItemGetClick(this.OnDelegateReport);
			component.InitReportData(pEmailInfo, pReportWinFlag, strTime);
		}

		private void OnDelegateReport(BattleReportItem pBattleReportItem, ReportUIClickType pReportUIClickType)
		{
			if (pReportUIClickType == ReportUIClickType.ShowButton)
			{
				this.gameObjectViewButton.SetActive(true);
				Vector3 localPosition = this.gameObjectViewButton.transform.localPosition;
				// Keeps the button's own x but takes the clicked item's local y, placing the
				// button beside that row.
				this.gameObjectViewButton.transform.localPosition = new Vector3(localPosition.x, pBattleReportItem.transform.localPosition.y, 0f);
				if (this.pBattleReportItemSelected == null)
				{
					this.pBattleReportItemSelected = pBattleReportItem;
				}
				else
				{
					// Only a different item is reset, so clicking the selected item again leaves
					// its selected look in place.
					if (this.pBattleReportItemSelected.GetEmailID() != pBattleReportItem.GetEmailID())
					{
						this.pBattleReportItemSelected.ResetSelected();
					}
					this.pBattleReportItemSelected = pBattleReportItem;
				}
			}
			else if (pReportUIClickType == ReportUIClickType.UnShowButton)
			{
				this.gameObjectViewButton.SetActive(false);
			}
			else if (pReportUIClickType == ReportUIClickType.ViewBattleResult)
			{
				this.RequestReadingEmailInformation(pBattleReportItem.GetEmailID());
			}
			else if (pReportUIClickType == ReportUIClickType.ViewBattleVideo)
			{
			}
		}

		private void UIGridResetPosition()
		{
			this.pUIGrid.Reposition();
		}

		private void OnRequestEmailInformation(int nPageId)
		{
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_EMAILINFO", nPageId);
		}

		private void OnFinishViewingBattleNotification()
		{
			// Undoes the hiding done in RequestReadingEmailInformation once the battle results
			// have been viewed.
			NGUITools.SetActive(this.animatedRoot, true);
		}

		/// <summary>
		/// A static restore callback: it reopens the window through OpenWindow, which pushes a new
		/// dialog rather than touching this instance.
		/// </summary>
		private static void OnWindowRestored()
		{
			ReportsSection.OpenWindow();
		}

		public void OnButtonViewUserGetClick()
		{
			// Saves the menu state with OnWindowRestored as its callback before the player-base
			// view is requested, so the saved state can reopen this report list.
			NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", new Action(ReportsSection.OnWindowRestored));
			NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", this.pBattleReportItemSelected.GetUserID(), 0);
			NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Context.GameScene.ENEMY_BASE_VIEWED", "Report View Player");
		}

		private void RequestReadingEmailInformation(int pID)
		{
			// Hides this window's root while the BattleHud scene is loaded additively on top, then
			// asks for the chosen email to be read.
			NGUITools.SetActive(this.animatedRoot, false);
			Application.LoadLevelAdditive("BattleHud");
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_REQUEST_READEMAIL", pID);
		}

		public void OnButtonAttackUserGetClick()
		{
			long userID = this.pBattleReportItemSelected.GetUserID();
			// The attack request carries OnPvpAttackConfirmed, which saves the same reopen
			// callback when it is invoked.
			NotificationCenter.Instance.Notify<long, Action>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE", userID, new Action(this.OnPvpAttackConfirmed));
			NotificationCenter.Instance.Notify("PLAYERVIEW_REVENGE_ATTACK_ATTEMPTED");
		}

		private void OnPvpAttackConfirmed()
		{
			NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", new Action(ReportsSection.OnWindowRestored));
		}

		private void OnReplayStart(ReplayConstants.BattleType pType)
		{
			// Any replay start saves the reopen callback; the battle type itself is ignored.
			NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", new Action(ReportsSection.OnWindowRestored));
		}

		private void OnDestroy()
		{
			// Undoes each subscription made in SetupDialog.
			this.battleReportDataContainer.OnDataChanged -= this.OnBattleReportDataGetChanged;
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS", new NotifyDelegate(this.OnFinishViewingBattleNotification));
			NotificationCenter.Instance.RemoveListener<ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_START", new NotifyDelegate<ReplayConstants.BattleType>(this.OnReplayStart));
		}
	}
}
