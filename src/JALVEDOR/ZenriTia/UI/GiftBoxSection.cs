using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The gift box: a Gifts page (rewards waiting in GiftBoxData), a Mail page (MailBoxData) and an
	/// Events page (the daily login, DailyLoginSubSection). Each tab shows how many of its entries can
	/// be claimed. OpenWindowToEvents opens on the daily login page.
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

		public GameObject GiftsRoot;
		public GameObject MailRoot;
		public GameObject EventsRoot;
		public UILabel GiftsCountLabel;
		public UILabel MailCountLabel;
		public UILabel MailListLabel;

		private DataContainer<GiftBoxData> giftBoxDataContainer;
		private DataContainer<MailBoxData> mailBoxDataContainer;

		public static void OpenWindow()
		{
			OpenWindowToPage(Page.Gifts);
		}

		public static void OpenWindowToEvents()
		{
			OpenWindowToPage(Page.Events);
		}

		private static void OpenWindowToPage(Page pPage)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_PAGE] = pPage;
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
			ShowPage((parameters != null && parameters.TryGetValue(PARAM_PAGE, out page)) ? (Page)page : Page.Gifts);
			base.SetupDialog(parameters, onSetupDone);
		}

		public void ShowPage(Page pPage)
		{
			UIUtil.SetActive(GiftsRoot, pPage == Page.Gifts);
			UIUtil.SetActive(MailRoot, pPage == Page.Mail);
			UIUtil.SetActive(EventsRoot, pPage == Page.Events);
		}

		public void OnGiftsTabPress()
		{
			ShowPage(Page.Gifts);
		}

		public void OnMailTabPress()
		{
			ShowPage(Page.Mail);
		}

		public void OnEventsTabPress()
		{
			ShowPage(Page.Events);
		}

		private void OnGiftBoxDataChanged(GiftBoxData pData)
		{
			if (GiftsCountLabel != null && pData != null)
			{
				GiftsCountLabel.text = pData.DataCountCanBeGained > 0 ? pData.DataCountCanBeGained.ToString() : string.Empty;
			}
		}

		/// <summary>
		/// Mail count on the tab, and the messages that can still be claimed, one a line.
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
			if (MailListLabel != null)
			{
				List<string> lines = new List<string>();
				foreach (MailBoxData.MailBoxItemData item in pData.GetList())
				{
					MailBoxData.MailBoxItemData entry = item;
					if (MailBoxData.CanClaimMailBoxItem(ref entry))
					{
						lines.Add(entry.Message);
					}
				}
				MailListLabel.text = string.Join("\n", lines.ToArray());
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
		}
	}
}
