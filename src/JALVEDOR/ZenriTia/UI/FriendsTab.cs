/*
 * Shows the friend list from a fixed pool of 30 pre-built items, refilled whenever the shared
 * friend data changes. View-base and private-chat clicks on an item are re-raised as this tab's
 * own events. Remove clicks open one shared confirm box beside the item; confirming broadcasts a
 * remove-friend request and hides the box. Enabling the tab asks for fresh online status.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class FriendsTab : MonoBehaviour
	{
		public GameObject removeConfirmPrefab;
		private RemoveFriendConfirm removeConfirm;
		
		public GameObject friendItem;
		public UIGrid grid;
		
		private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;
		
		private List<FriendItem> friendItems = new List<FriendItem>();
		
		public event Action<long, string> OnPrivateChat;
		public event Action<long, string> OnViewPlayerBase;
		
		private void Awake()
		{
			// Fetched in Awake because Start reads it for the first fill.
			chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
			
			// A single hidden confirm box, created under the grid and reused for every removal.
			GameObject removeConfirmObj = NGUITools.AddChild(grid.gameObject, removeConfirmPrefab);
			NGUITools.SetActive(removeConfirmObj, false);
			removeConfirm = removeConfirmObj.GetComponent<RemoveFriendConfirm>();
			removeConfirm.OnRemoveConfirm += OnRemoveFriendConfirmed;
		}
		
		private void Start()
		{
			// The pool size of 30 must match the cap in RefreshLog. Friends beyond it are never
			// shown.
			for (int i = 0; i < 30; i++)
			{
				GameObject itemObj = NGUITools.AddChild(grid.gameObject, friendItem);
				NGUITools.SetActive(itemObj, false);
				// Names the items "01_fid" through "30_fid".
				itemObj.name = (i + 1).ToString("d2") + "_fid";
				FriendItem fi = itemObj.GetComponent<FriendItem>();
				friendItems.Add(fi);
				
				fi.OnViewPlayerBase    += OnViewPlayerBase_Relay;
				fi.OnPrivateChat       += OnPrivateChat_Relay;
				fi.OnRemoveFriend      += OnTryRemoveFriend;
			}
			
			// The first fill runs before subscribing, so the list shows current data without
			// waiting for a change.
			RefreshLog(chatFriendsDataContainer.Data);
			chatFriendsDataContainer.OnDataChanged += RefreshLog;
		}
		
		void OnEnable()
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_CHECKFRIENDSONLINE");
		}
		
		private void OnDisable()
		{
			// Hides the confirm box so it is not still open when the tab is shown again.
			NGUITools.SetActive(removeConfirm.gameObject, false);
		}
		
		private void OnViewPlayerBase_Relay(long id, string name)
		{
			if (OnViewPlayerBase != null)
			{
				OnViewPlayerBase(id, name);		
			}
		}
		
		private void OnPrivateChat_Relay(long id, string name)
		{
			if (OnPrivateChat != null)
			{
				OnPrivateChat(id, name);		
			}
		}
		
		private void OnTryRemoveFriend(FriendItem fi)
		{
			Vector3 newPos = fi.transform.position;
			// Places the box one world unit to the right of the clicked item.
			newPos += Vector3.right*1f;
			removeConfirm.transform.position = newPos;
			// Captures the item's id and name now, so the box confirms this friend even if the
			// list refreshes.
			removeConfirm.SetRemoveUser(fi.FriendId, fi.FriendName);
			NGUITools.SetActive(removeConfirm.gameObject, true);
		}
		
		private void OnRemoveFriendConfirmed(long id, string name)
		{
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.Chat.CHAT_RemoveFriend", id);
			NGUITools.SetActive(removeConfirm.gameObject, false);
		}
		
		private void RefreshLog(ChatFriendSharedData data)
		{
			foreach (FriendItem fi in friendItems)
			{
				NGUITools.SetActive(fi.gameObject, false);
			}
			
			int i = 0;
			// Fills items in the enumeration order of Friends.Values. After 30 friends the loop
			// continues but changes nothing.
			foreach (FriendData fd in data.Friends.Values)
			{
				if (i < 30)
				{
					FriendItem fi = friendItems[i];
					fi.SetFriend(fd.Id, fd.Name, fd.Online);
					i++;
					NGUITools.SetActive(fi.gameObject, true);
				}
			}
			grid.Reposition();
		}
		
		private void OnDestroy()
		{
			chatFriendsDataContainer.OnDataChanged -= RefreshLog;
		}
	}
}
