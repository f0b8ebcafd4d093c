/*
 * Fetches event carnival JSON, fills the EventCarnivalData container registered with DataCenter,
 * and copies the open flag into SopGameProperty. The constructor registers the container. InitData
 * starts a coroutine that builds a SopJsonObject for the URL at LoadEventUrlIndex and passes it
 * OnRequestCallback. An empty reply moves to the next URL index and tries again. A non-empty reply
 * becomes one EventCarnivalItemData per ActivityReport entry, with its icon and task codes turned
 * into text, sprite names and task types.
 */
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.SOP {
	public class SopEventCarnivalManager {
		private DataContainer<EventCarnivalData> sharedDataContainer;
		private int LoadEventUrlIndex;
		private SopJsonObject pSopJsonObject;

		public SopEventCarnivalManager() {
			LoadEventUrlIndex = 0;
			EventCarnivalData data = new EventCarnivalData();
			sharedDataContainer = DataCenter.Instance.CreateData<EventCarnivalData>("JALVEDOR.SharedData.EventCarnivalData", data);
		}

		public void InitData(MonoBehaviour pMonoBehaviour) {
			// StartCoroutine runs the coroutine up to its first yield at once, so the request is
			// set up before InitData returns.
			pMonoBehaviour.StartCoroutine(LoadEventCarnivalData(pMonoBehaviour));
		}

		private IEnumerator LoadEventCarnivalData(MonoBehaviour pMonoBehaviour) {
			string pUrl = SopUrlHelper.getInstance().getEventCarnivalUrl(LoadEventUrlIndex);
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(pUrl, OnRequestCallback, pMonoBehaviour);
			yield break;
		}

		private void DebugLog(string str) {
			SopDebugLog.Log(str);
		}

		/// <summary>
		/// Null or empty text counts as a failed attempt. At index 0, 1 and 2 the index is bumped
		/// and the load repeats, so URL indexes 0 to 3 are tried, four requests at most. A failure
		/// at index 3 just returns and leaves the data untouched. With a null MonoBehaviour the
		/// index still moves, but no new request starts.
		/// </summary>
		private void OnRequestCallback(string pJsonString, MonoBehaviour pMonoBehaviour) {
			if (string.IsNullOrEmpty(pJsonString)) {
				if (LoadEventUrlIndex < 3) {
					LoadEventUrlIndex = LoadEventUrlIndex + 1;
					if (pMonoBehaviour != null) {
						pMonoBehaviour.StartCoroutine(LoadEventCarnivalData(pMonoBehaviour));
					}
				}
				return;
			}
			HandleEventCarnivalData(pJsonString);
		}

		private void HandleEventCarnivalData(string pString) {
			if (sharedDataContainer.Data == null) {
				return;
			}
			DebugLog("GetEventData:" + pString);
			try {
				// Any failure here, such as a cast to the wrong type, lands in
				// the catch below and turns the event flag off.
				Hashtable maintanceInfo = (Hashtable)MiniJSON.jsonDecode(pString);
				if (maintanceInfo.Contains("isOpen")) {
					// Only the exact string "1" opens the event; "0", "true" or null give false,
					// and a non-string value throws into the catch.
					bool flag = string.Equals((string)maintanceInfo["isOpen"], "1");
					sharedDataContainer.Data.SetEventIsOpen(flag);
					SopGameProperty.Instance.SetEventIsOpen(flag);
				}
				if (maintanceInfo.Contains("ActivityReport")) {
					ArrayList arrayList = (ArrayList)maintanceInfo["ActivityReport"];
					if (arrayList != null) {
						Hashtable reportInfo = null;
						// A missing key reads as null from the Hashtable, so absent fields stay
						// null instead of failing; an entry that is not a Hashtable throws.
						for (int i = 0; i < arrayList.Count; i++) {
							reportInfo = (Hashtable)arrayList[i];
							EventCarnivalItemData data = new EventCarnivalItemData();
							data.Name = (string)reportInfo["Name"];
							data.Comment = (string)reportInfo["Comment"];
							data.EventTime = (string)reportInfo["Time"];
							data.RewardComment = (string)reportInfo["RewardComment"];
							data.TaskId = (string)reportInfo["TaskID"];
							data.ImageIcon = (string)reportInfo["ImageIcon"];
							data.SmallIcon = (string)reportInfo["SmallIcon"];
							data.Url = (string)reportInfo["Url"];
							data.StartTime = (string)reportInfo["StartTime"];
							data.EndTime = (string)reportInfo["EndTime"];
							// A missing Url leaves data.Url null, and the signed key step is
							// skipped.
							if (data.Url != null && data.Url.Contains("{signed_key}")) {
								data.Url = data.Url.Replace("{signed_key}", SopGameProperty.Instance.SignedKey);
							}
							data.Remark = (string)reportInfo["Remark"];
							// SmallIcon codes 1 to 3 pick a text id; any other value, null
							// included, leaves the type text empty.
							if (data.SmallIcon == "1") {
								data.EventTypeComment = TextHelper.GetText(1875);
							} else if (data.SmallIcon == "2") {
								data.EventTypeComment = TextHelper.GetText(1876);
							} else if (data.SmallIcon == "3") {
								data.EventTypeComment = TextHelper.GetText(1877);
							} else {
								data.EventTypeComment = string.Empty;
							}
							// Ids 1 and 2 also set the button text; 0 and any unknown or missing
							// id fall back to Normal, and ButtonComment is left unset.
							if (data.TaskId == "0") {
								data.Type = EventTaskType.Normal;
							} else if (data.TaskId == "1") {
								data.ButtonComment = TextHelper.GetText(1878);
								data.Type = EventTaskType.Shop;
							} else if (data.TaskId == "2") {
								data.ButtonComment = TextHelper.GetText(1879);
								data.Type = EventTaskType.Web;
							} else {
								data.Type = EventTaskType.Normal;
							}
							// ImageIcon arrives as a code and is replaced by a sprite name, e.g.
							// "4" becomes "icon_event_bossshard".
							data.ImageIcon = GetEventTitleImage(data.ImageIcon);
							sharedDataContainer.Data.AddEventCarnivalData(data);
						}
					}
				}
			} catch (Exception e) {
				// Only the container flag is cleared; SopGameProperty keeps any value set before
				// the failure, and items added before the bad entry are not withdrawn here.
				sharedDataContainer.Data.SetEventIsOpen(false);
				DebugLog("[sopevent] Get error!!!" + e.Message);
			}
		}

		/// <summary>
		/// Returns false while server UTC time is before the start or after the end; an empty bound
		/// is ignored. Both ends are inclusive, so a time equal to StartTime or EndTime is valid.
		/// Convert.ToDateTime uses the current culture and throws on text it cannot read.
		/// </summary>
		private bool IsValidByCheckingDataLimit(string pStartTime, string pEndTime) {
			bool flag = true;
			DateTime utcNow = ServerTime.DateTimeUtc;
			if (!string.IsNullOrEmpty(pStartTime)) {
				DateTime dateTime = Convert.ToDateTime(pStartTime);
				if (utcNow < dateTime) {
					return false;
				}
			}
			if (!string.IsNullOrEmpty(pEndTime)) {
				DateTime dateTime2 = Convert.ToDateTime(pEndTime);
				if (utcNow > dateTime2) {
					flag = false;
				}
			}
			return flag;
		}

		/// <summary>
		/// A null or unknown code goes to default, and the empty result is then replaced by
		/// "icon_event_eventcenter", so the result is never empty.
		/// </summary>
		private string GetEventTitleImage(string pIndex) {
			string text = string.Empty;
			switch (pIndex) {
				case "1": {
						text = "icon_event_eventcenter";
						break;
					}
				case "2": {
						text = "icon_event_gold";
						break;
					}
				case "3": {
						text = "icon_event_bosses";
						break;
					}
				case "4": {
						text = "icon_event_bossshard";
						break;
					}
				case "5": {
						text = "icon_event_streetcred";
						break;
					}
				case "6": {
						text = "icon_event_forum";
						break;
					}
				case "7": {
						text = "icon_event_web";
						break;
					}
				case "8": {
						text = "icon_event_facebook";
						break;
					}
				default: {
						text = string.Empty;
						break;
					}
			}
			if (text == string.Empty) {
				text = "icon_event_eventcenter";
			}
			return text;
		}
	}
}
