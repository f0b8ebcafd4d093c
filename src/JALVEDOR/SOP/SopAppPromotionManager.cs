/*
 * Fetches a promotion record as JSON, downloads its background image, and publishes the result as
 * shared data through DataCenter. InitData starts the request on the caller's MonoBehaviour, and
 * the SopJsonObject callback then runs HandlePromotionData on MonoBehaviourUtility.Instance. On a
 * zero or missing error code it waits for GetPromotionData and LoadBackgroundImage, then creates
 * the container and calls NotifyChange. The promotion and backgroundImage fields carry results
 * between these coroutines, so overlapping loads share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.SOP;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.SOP
{
	public class SopAppPromotionManager
	{
		private const string ERROR_NUMBER_KEY = "error";
		private const string ERROR_MESSAGE_KEY = "msg";
		private const string RESULT_KEY = "result";
		
		/// <summary>
		/// Replaced by a new container after each successful response, which is then notified.
		/// </summary>
		private DataContainer<PromotionData> sharedDataContainer;
		private SopJsonObject pSopJsonObject;
		private Texture2D backgroundImage;
		private PromotionData promotion;
		
		public void InitData(MonoBehaviour pMonoBehaviour)
		{
			pMonoBehaviour.StartCoroutine(LoadAppPromotionData(pMonoBehaviour));
		}
		
		IEnumerator LoadAppPromotionData(MonoBehaviour pMonoBehaviour)
		{
			string pUrl = SopUrlHelper.getInstance().getAppPromotionUrl();
			pSopJsonObject = new SopJsonObject();
			pSopJsonObject.InitData(pUrl , delegate(string pJsonString) {OnRequestCallback(pJsonString);} , pMonoBehaviour);
			yield break;
		}
		
		void OnRequestCallback(string pJsonString)
		{
			MonoBehaviourUtility.Instance.StartCoroutine(HandlePromotionData(pJsonString));
		}

		IEnumerator HandlePromotionData(string pPromotionJson)
		{
			// The response is expected to decode to a JSON object for this cast.
			Hashtable jsonHashtable = (Hashtable) MiniJSON.jsonDecode(pPromotionJson);
			bool isError = IsError(jsonHashtable);

			if (isError)
			{
				PrintError(jsonHashtable);
			}
			else
			{
				// Waits for the image download so promotion is built before being published; with
				// no result key, promotion keeps its earlier value, null at first.
				yield return MonoBehaviourUtility.Instance.StartCoroutine(GetPromotionData(jsonHashtable));
				
				sharedDataContainer = DataCenter.Instance.CreateData<PromotionData>("JALVEDOR.SharedData.PromotionData", promotion);
				sharedDataContainer.NotifyChange();
			}
		}

		public IEnumerator LoadBackgroundImage(string pBackgroundImageUrl)
		{
			// Cleared first so an empty URL leaves null instead of the previous image.
			backgroundImage = null;
			if (string.IsNullOrEmpty(pBackgroundImageUrl))
			{
				yield break;
			}
			WWW backgroundImageWWW = new WWW(pBackgroundImageUrl);
			yield return backgroundImageWWW;
			backgroundImage = backgroundImageWWW.texture; 
			backgroundImageWWW.Dispose();
		}
		
		private bool IsError(Hashtable pJsonHashtable)
		{
			bool isError = false;

			// A missing error key counts as success; a code of "0" passes, any other number such
			// as "3" marks failure.
			if (pJsonHashtable.Contains(ERROR_NUMBER_KEY))
			{
				int errorNumber = int.Parse(pJsonHashtable[ERROR_NUMBER_KEY].ToString());
				isError = errorNumber != 0;
			}
			
			return isError;
		}
		
		private void PrintError(Hashtable pJsonHashtable)
		{
			if (pJsonHashtable.Contains(ERROR_NUMBER_KEY) && pJsonHashtable.Contains(ERROR_MESSAGE_KEY))
			{
				int errorNumber = int.Parse(pJsonHashtable[ERROR_NUMBER_KEY].ToString());
				string message = (string) pJsonHashtable[ERROR_MESSAGE_KEY];
			}
		}
		
		private IEnumerator GetPromotionData(Hashtable pJsonHashtable)
		{
			if (pJsonHashtable.Contains(RESULT_KEY)) 
			{
				Hashtable result = (Hashtable) pJsonHashtable[RESULT_KEY];
				string id = (string) result["id"];
				string title = (string) result["title"];
				string content = (string) result["content"];
				string img = (string) result["img"];
				string points = (string) result["points"];
				string pointsName = (string) result["points_name"];
				string targetAppSign = (string) result["target_app_sign"];
				string clickUrl = (string) result["click_url"];
				
				// Nested so backgroundImage is set before PromotionData is built from it.
				yield return MonoBehaviourUtility.Instance.StartCoroutine(LoadBackgroundImage(img));
				
				promotion = new PromotionData(id, targetAppSign, title, content, backgroundImage, points,
					pointsName, clickUrl);
			}
		}
	}
}
