/*
 * Shows an icon while payments wait for server confirmation. A payment-success notification raises
 * a count, but only when purchases are allowed. A server charge-succeeded message, or a store
 * cancel or failure, lowers it, and the icon hides once the count reaches zero. Start subscribes
 * the handlers that OnDestroy removes.
 */
using UnityEngine;
using System;

using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.SOP;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR.ZenriTia.UI
{
	public class PendingWidgit : MonoBehaviour
	{
		[SerializeField] GameObject PendingIcon;
		/// <summary>
		/// Number of unconfirmed payments; never left below zero.
		/// </summary>
		int pendingCount;

		void Start()
		{
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS", this.OnPaySuccess);

			ZenriTiaServerConnection svrConn = ZenriTiaServerConnection.Instance;
			// The handler is registered for the game connection state.
			svrConn.RegisterOnMessageReceivedDelegate<MSG_RESP_CHARGESUCCEEDTOPLAYER>(this.OnMessageReceived_MSG_RESP_CHARGESUCCEEDTOPLAYER, ZenriTiaServerConnection.StateGame);

			Unibiller.onPurchaseCancelled += OnCancel;
			Unibiller.onPurchaseFailed += OnCancel;
		}

		void OnPaySuccess()
		{
			if (JALVEDOR.SOP.SopBillManager.Instance.CanMakePurchase ())
			{
				++pendingCount;
				Show();
			}
		}

		void OnMessageReceived_MSG_RESP_CHARGESUCCEEDTOPLAYER (IMessage pMessage)
		{
			--pendingCount;
			// With a count of 1, two confirmations give 0 and then -1; each is reset to 0 and
			// hides the icon.
			if (pendingCount <= 0)
			{
				pendingCount = 0;
				Hide();
			}
		}

		void OnCancel(PurchasableItem pItem)
		{
			// A cancelled or failed purchase frees one pending slot, the same as a confirmation;
			// the message argument is unused, so null is passed.
			OnMessageReceived_MSG_RESP_CHARGESUCCEEDTOPLAYER(null);
		}

		void Show()
		{
			NGUITools.SetActive(PendingIcon, true);
		}

		void Hide()
		{
			NGUITools.SetActive(PendingIcon, false);
		}

		static Action pw;

		public void Clicked()
		{
			// The callback given to the greeting window pops the top dialog.
			MascotGreeting.OpenWindow(TextHelper.GetText(1525), () => WindowManager.Instance.PopDialog());
		}

		void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Sop.MSG_PAYRESULT_SUCCESS", this.OnPaySuccess);

			ZenriTiaServerConnection svrConn = ZenriTiaServerConnection.Instance;
			svrConn.UnregisterOnMessageReceivedDelegate<MSG_RESP_CHARGESUCCEEDTOPLAYER>(this.OnMessageReceived_MSG_RESP_CHARGESUCCEEDTOPLAYER);

			Unibiller.onPurchaseCancelled -= OnCancel;
			Unibiller.onPurchaseFailed -= OnCancel;
		}
	}
}
