/*
 * Shows one modal connection, quit or update popup at a time, through static calls on a single
 * scene instance that Awake registers. OpenWindow stores the type and the two callbacks, shows the
 * panel, fills the labels and button layout from the type, and turns off finger gestures.
 * CloseWindow hides the panel, turns gestures back on and resets the type to None. Button clicks
 * only forward to the stored callbacks, so the popup stays open until a caller closes it, and
 * callers read GetPopupType to decide what a click means.
 */
using UnityEngine;
using System;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.UI;

public class GameConnectPop : MonoBehaviour
{
	public UIPanel popupPanel;
	public UILabel labelContent;
	public UILabel labelButtonOk;
	public UILabel labelButtonCancel;
	public UIButton okButton;
	/// <summary>
	/// Local position of OK when Cancel is shown beside it; okButtonCenterPosition is used when OK
	/// is the only button.
	/// </summary>
	public Vector3 okButtonDefaultPosition;
	public Vector3 okButtonCenterPosition;

	public UIButton cancelButton;
	public UITexture girlSprite;

	private System.Action okButtonClick;
	private System.Action cancelButtonClick;

	private GameConnectPopType popType;

	/// <summary>
	/// Set by Awake. OpenWindow and GetPopupType read it without a null check, so the popup object
	/// must have awoken before they are called.
	/// </summary>
	private static GameConnectPop instance;

	public static void OpenWindow(GameConnectPopType pType, Action pOkClickCallback, Action pCancelClickCallback, string pOverrideContent = "")
	{
		// Prevent open popup during when opening popup.(Because can not push popup. Need to managed in window manager. Ex) WindowAutoRelease option)
		if (IsActive())
		{
			// Closing first turns gestures back on and resets the type. The lines below then
			// overwrite the type and callbacks, so the earlier popup's callbacks are dropped, not
			// queued.
			CloseWindow();
		}

		instance.popType = pType;
		instance.okButtonClick = pOkClickCallback;
		instance.cancelButtonClick = pCancelClickCallback;
		NGUITools.SetActive(instance.popupPanel.gameObject, true);
		// Runs after popType is stored, because the switch reads popType.
		instance.UpdateUIByType(pOverrideContent);

		FingerGesturesController.Instance.enabled = false;
	}

	public static void CloseWindow()
	{
		if (instance != null)
		{
			FingerGesturesController.Instance.enabled = true;
			NGUITools.SetActive(instance.popupPanel.gameObject, false);
			// Callbacks that call GetPopupType after closing see None.
			instance.popType = GameConnectPopType.None;
		}
	}

	public static GameConnectPopType GetPopupType()
	{
		return instance.popType;
	}

	public static bool IsActive()
	{
		// Reads activeSelf on the panel, so it reports the panel's own flag even when a parent
		// object is inactive.
		if(instance != null)
			return instance.popupPanel.gameObject.activeSelf;
		return false;
	}

	private void Awake()
	{
		// Starts hidden with type None, the same state CloseWindow leaves.
		NGUITools.SetActive(popupPanel.gameObject, false);
		popType = GameConnectPopType.None;
		// An instance that awakes later replaces an earlier one.
		instance = this;
	}

	/// <summary>
	/// Shows or hides Cancel and moves OK between its side and centre positions.
	/// </summary>
	private void SetButtonMode(bool pIsShowCancelButton)
	{
		if (pIsShowCancelButton)
		{
			NGUITools.SetActive(cancelButton.gameObject, true);
			okButton.transform.localPosition = okButtonDefaultPosition;
		}
		else
		{
			NGUITools.SetActive(cancelButton.gameObject, false);
			okButton.transform.localPosition = okButtonCenterPosition;
		}
	}
	
	/// <summary>
	/// Types not listed, such as None, leave the labels, sprite and buttons as they were.
	/// pOverrideContent is shown only for Maintenance, RecommendUpdate, ForceUpdate and
	/// Advertising; the other types take their text from text ids.
	/// </summary>
	private void UpdateUIByType(string pOverrideContent = "")
	{
		switch (popType)
		{
			case GameConnectPopType.NoInternet:
				{
					// The character image is shown only for the three connection-failure types.
					NGUITools.SetActive(girlSprite.gameObject, true);

					SetButtonMode(true);
					labelContent.text = TextHelper.GetText(1884);
					labelButtonOk.text = TextHelper.GetText(1890);
					labelButtonCancel.text = TextHelper.GetText(1886);

					string currentContentName = JALVEDOR.GameContext.GameContextManager.Instance.GetCurrentContentName();
					// Opening this type also broadcasts that an internet reconnect is needed,
					// tagged with the current content name; Reconnect and GameServerLoginFailed
					// send the server variant instead.
					NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_INTERNET_RECONNECT_NEEDED", currentContentName);
					break;
				}
			case GameConnectPopType.Reconnect:
				{
					NGUITools.SetActive(girlSprite.gameObject, true);

					SetButtonMode(true);
					labelContent.text = TextHelper.GetText(551);
					labelButtonOk.text = TextHelper.GetText(66);
					labelButtonCancel.text = TextHelper.GetText(1886);

					string currentContentName = JALVEDOR.GameContext.GameContextManager.Instance.GetCurrentContentName();
					NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_SERVER_RECONNECT_NEEDED", currentContentName);
					break;
				}
			case GameConnectPopType.GameServerLoginFailed:
				{
					NGUITools.SetActive(girlSprite.gameObject, true);

					SetButtonMode(true);
					labelContent.text = TextHelper.GetText(555);
					labelButtonOk.text = TextHelper.GetText(66);
					labelButtonCancel.text = TextHelper.GetText(1886);

					string currentContentName = JALVEDOR.GameContext.GameContextManager.Instance.GetCurrentContentName();
					NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_SERVER_RECONNECT_NEEDED", currentContentName);
					break;
				}
			case GameConnectPopType.QuitGame:
				{
					NGUITools.SetActive(girlSprite.gameObject, false);

					SetButtonMode(true);
					labelContent.text = TextHelper.GetText(7);
					labelButtonOk.text = TextHelper.GetText(1);
					labelButtonCancel.text = TextHelper.GetText(2);
					break;
				}
			case GameConnectPopType.Maintenance:
                {
                    NGUITools.SetActive(girlSprite.gameObject, false);

					SetButtonMode(true);
                    labelContent.text = pOverrideContent;
                    labelButtonOk.text = TextHelper.GetText(1885);
					labelButtonCancel.text = TextHelper.GetText(1886);
                    break;
                }
			case GameConnectPopType.RecommendUpdate:
				{
					NGUITools.SetActive(girlSprite.gameObject, false);

					SetButtonMode(true);
					labelContent.text = pOverrideContent;
					labelButtonOk.text = TextHelper.GetText(9);
					labelButtonCancel.text = TextHelper.GetText(59);
					break;
				}
			case GameConnectPopType.ForceUpdate:
				{
					NGUITools.SetActive(girlSprite.gameObject, false);

					// Single-button mode hides Cancel, so the cancel label is left untouched here
					// and in Advertising.
					SetButtonMode(false);
					labelContent.text = pOverrideContent;
					labelButtonOk.text = TextHelper.GetText(9);
					break;
				}
			case GameConnectPopType.Advertising:
				{
					NGUITools.SetActive(girlSprite.gameObject, false);

					SetButtonMode(false);
					labelContent.text = pOverrideContent;
					labelButtonOk.text = TextHelper.GetText(1707);
					break;
				}
		}
	}
	
	public void OnOkButtonClick()
	{
		// With no OK callback the click does nothing, not even the notification.
		if (okButtonClick != null)
		{
			// The manual-attempt notice is sent before the callback, because the callback may
			// close the popup and reset popType to None.
			if (popType == GameConnectPopType.Reconnect)
			{
				string currentContentName = JALVEDOR.GameContext.GameContextManager.Instance.GetCurrentContentName();
				NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_MANUAL_SERVER_RECONNECT_ATTEMPTED", currentContentName);
			}
			else if (popType == GameConnectPopType.NoInternet)
			{
				string currentContentName = JALVEDOR.GameContext.GameContextManager.Instance.GetCurrentContentName();
				NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_MANUAL_INTERNET_RECONNECT_ATTEMPTED", currentContentName);
			}

			okButtonClick();
		}
	}

	public void OnCancelButtonClick()
	{
		// Like OK, Cancel never closes the popup by itself.
		if (cancelButtonClick != null)
		{
			cancelButtonClick();
		}
	}
}
