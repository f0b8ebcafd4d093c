using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The gift box: a Gifts page (a row for each gift task and cash reward of GiftBoxData not yet
	/// claimed; pressing one asks GIFTBOX_REQUEST_REWARD), a Mail page (a row for each mail of
	/// MailBoxData that can be claimed; pressing one sends MAILBOX_CLAIM_MESSAGE_ASSET) and an Events
	/// page (the daily login, DailyLoginSubSection, and an EventCarnivalItem for each open platform
	/// event). Each tab shows how many of its entries can be claimed. OpenWindowToEvents is the box
	/// the base opens on login, on the daily login page: it sends GIFTBOX_DESTROYED_ON_LOGIN when it
	/// closes.
	/// </summary>
	public class GiftBoxSection : Subsection
	{
		public enum Page
		{
			Gifts,
			Mail,
			Events,
		}

		private const string WINDOW_SCENE_NAME = "GiftBox";
		private const string PARAM_PAGE = "Page";
		private const string PARAM_ON_LOGIN = "OnLogin";
		private const string GIFTBOX_REQUEST_REWARD = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD";
		private const string GIFTBOX_DESTROYED_ON_LOGIN = "JALVEDOR.NC.Manager.GiftBox.GIFTBOX_DESTROYED_ON_LOGIN";
		private const string MAILBOX_RELOAD_LIST_OF_MAILS = "JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_RELOAD_LIST_OF_MAILS";
		private const string MAILBOX_CLAIM_MESSAGE_ASSET = "JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_CLAIM_MESSAGE_ASSET";

		public GameObject GiftsRoot;
		public GameObject MailRoot;
		public GameObject EventsRoot;
		public UILabel GiftsCountLabel;
		public UILabel MailCountLabel;
		public GameObject GiftItemPrefab;
		public GameObject MailItemPrefab;
		public GameObject EventItemPrefab;

		private DataContainer<GiftBoxData> giftBoxDataContainer;
		private DataContainer<MailBoxData> mailBoxDataContainer;
		private List<UILabel> giftItems = new List<UILabel>();
		private List<UILabel> mailItems = new List<UILabel>();
		private List<EventCarnivalItem> eventItems = new List<EventCarnivalItem>();
		private bool openedOnLogin;

		public static void OpenWindow()
		{
			OpenWindowToPage(Page.Gifts, false);
		}

		public static void OpenWindowToEvents()
		{
			OpenWindowToPage(Page.Events, true);
		}

		private static void OpenWindowToPage(Page pPage, bool pOnLogin)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_PAGE] = pPage;
			parameters[PARAM_ON_LOGIN] = pOnLogin;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			giftBoxDataContainer = DataCenter.Instance.GetData<GiftBoxData>(GiftBoxData.GIFT_BOX_DATA_ID);
			if (giftBoxDataContainer != null)
			{
				giftBoxDataContainer.OnDataChanged += OnGiftBoxDataChanged;
				OnGiftBoxDataChanged(giftBoxDataContainer.Data);
			}
			mailBoxDataContainer = DataCenter.Instance.GetData<MailBoxData>(MailBoxData.MAIL_BOX_DATA_ID);
			if (mailBoxDataContainer != null)
			{
				mailBoxDataContainer.OnDataChanged += OnMailBoxDataChanged;
				OnMailBoxDataChanged(mailBoxDataContainer.Data);
			}
			object page;
			openedOnLogin = parameters != null && parameters.TryGetValue(PARAM_ON_LOGIN, out page) && (bool)page;
			ShowPage((parameters != null && parameters.TryGetValue(PARAM_PAGE, out page)) ? (Page)page : Page.Gifts);
			base.SetupDialog(parameters, onSetupDone);
		}

		public void ShowPage(Page pPage)
		{
			UIUtil.SetActive(GiftsRoot, pPage == Page.Gifts);
			UIUtil.SetActive(MailRoot, pPage == Page.Mail);
			UIUtil.SetActive(EventsRoot, pPage == Page.Events);
			if (pPage == Page.Events)
			{
				ShowEvents();
			}
		}

		public void OnGiftsTabPress()
		{
			ShowPage(Page.Gifts);
		}

		/// <summary>
		/// Shows the mail page and asks the server for the mails again.
		/// </summary>
		public void OnMailTabPress()
		{
			ShowPage(Page.Mail);
			NotificationCenter.Instance.Notify(MAILBOX_RELOAD_LIST_OF_MAILS);
		}

		public void OnEventsTabPress()
		{
			ShowPage(Page.Events);
		}

		private void OnGiftBoxDataChanged(GiftBoxData pData)
		{
			if (pData == null)
			{
				return;
			}
			if (GiftsCountLabel != null)
			{
				GiftsCountLabel.text = pData.DataCountCanBeGained > 0 ? pData.DataCountCanBeGained.ToString() : string.Empty;
			}
			int count = 0;
			foreach (ExtendTaskSharedData task in pData.GetExtendTaskSharedDataMap().Values)
			{
				TaskLevelInfo level = task.GetCurrentLevelInfo();
				if (task.IsVisible && task.Status != GiftBoxDataStatus.Claimed && level != null)
				{
					ShowItem(giftItems, count++, GiftsRoot, GiftItemPrefab, task.Id, OnGiftItemPress, task.Name + " " + task.Num + "/" + level.MaxNum + " +" + level.RewardAmount);
				}
			}
			foreach (CashRewardSharedData reward in pData.GetCashRewardSharedDataMap().Values)
			{
				if (reward.IsVisible && reward.Status != GiftBoxDataStatus.Claimed)
				{
					ShowItem(giftItems, count++, GiftsRoot, GiftItemPrefab, reward.Id, OnGiftItemPress, reward.Comment + " " + reward.CompletedLabel + " +" + reward.RewardAmount);
				}
			}
			UIUtil.TrimList(giftItems, count);
		}

		/// <summary>
		/// Mail count on the tab, and a row for each message that can be claimed.
		/// </summary>
		private void OnMailBoxDataChanged(MailBoxData pData)
		{
			if (pData == null)
			{
				return;
			}
			if (MailCountLabel != null)
			{
				MailCountLabel.text = pData.NewMessageCount > 0 ? pData.NewMessageCount.ToString() : string.Empty;
			}
			int count = 0;
			foreach (MailBoxData.MailBoxItemData item in pData.GetList())
			{
				MailBoxData.MailBoxItemData entry = item;
				if (MailBoxData.CanClaimMailBoxItem(ref entry))
				{
					ShowItem(mailItems, count++, MailRoot, MailItemPrefab, entry.ItemId, OnMailItemPress, entry.Message + " +" + entry.AssetValue);
				}
			}
			UIUtil.TrimList(mailItems, count);
		}

		/// <summary>
		/// The row at pIndex shows pText; pressing it calls pOnPress with the row, which carries pId.
		/// </summary>
		private void ShowItem(List<UILabel> pItems, int pIndex, GameObject pRoot, GameObject pPrefab, int pId, UIEventListener.VoidDelegate pOnPress, string pText)
		{
			UILabel item = UIUtil.GetItem(pItems, pIndex, pRoot, pPrefab);
			item.text = pText;
			UIEventListener listener = UIEventListener.Get(item.gameObject);
			listener.parameter = pId;
			listener.onClick = pOnPress;
		}

		private void OnGiftItemPress(GameObject pItem)
		{
			NotificationCenter.Instance.Notify<int>(GIFTBOX_REQUEST_REWARD, (int)UIEventListener.Get(pItem).parameter);
		}

		private void OnMailItemPress(GameObject pItem)
		{
			NotificationCenter.Instance.Notify<int>(MAILBOX_CLAIM_MESSAGE_ASSET, (int)UIEventListener.Get(pItem).parameter);
		}

		/// <summary>
		/// An item for each event the platform answered, while its event centre is open.
		/// </summary>
		private void ShowEvents()
		{
			UIUtil.TrimList(eventItems, 0);
			EventCarnivalData events = DataCenter.Instance.GetData<EventCarnivalData>(EventCarnivalData.EVENT_CARNIVAL_DATA_ID).Data;
			if (events == null || !events.IsOpen)
			{
				return;
			}
			List<EventCarnivalItemData> list = events.GetList();
			for (int i = 0; i < list.Count; i++)
			{
				UIUtil.GetItem(eventItems, i, EventsRoot, EventItemPrefab).InitData(list[i]);
			}
		}

		private void OnDestroy()
		{
			if (giftBoxDataContainer != null)
			{
				giftBoxDataContainer.OnDataChanged -= OnGiftBoxDataChanged;
			}
			if (mailBoxDataContainer != null)
			{
				mailBoxDataContainer.OnDataChanged -= OnMailBoxDataChanged;
			}
			if (openedOnLogin)
			{
				NotificationCenter.Instance.Notify(GIFTBOX_DESTROYED_ON_LOGIN);
			}
		}
	}
}
