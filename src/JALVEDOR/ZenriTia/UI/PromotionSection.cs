/*
 * Shows a promotion dialog with a title, advertisement text, background texture and a link.
 * OpenWindow packs these four values into a dictionary under the PARAM keys and pushes the
 * Promotion scene as a dialog. SetupDialog later reads them back by the same keys and casts them,
 * so a missing key or a value of another type throws there. The download button opens the stored
 * link.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
	public class PromotionSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "Promotion";
		private const string PARAM_ADVERTISEMENT_TEXT = "ADVERTISEMENT_TEXT";
		private const string PARAM_TITLE = "TITLE";
		private const string PARAM_BACKGROUND = "BACKGROUND";
		private const string PARAM_CLICK_URL = "CLICK_URL";

		#region Member Variables (can be edited in Unity Editor)
		[SerializeField]
		private UILabel downloadLabel;
		[SerializeField]
		private UILabel advertisementLabel;
		[SerializeField]
		private UITexture background;
		#endregion Member Variables (can be edited in Unity Editor)
		
		private string clickUrl;
		
		#region Subsection Methods
		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			// The title is read without a null check, unlike the optional labels and texture
			// below.
			mSectionWindow.SetTitle((string)parameters[PARAM_TITLE]);

			if(downloadLabel != null )
			{
				downloadLabel.text = TextHelper.GetText(1962);
			}

			if(advertisementLabel != null )
			{
				advertisementLabel.text = (string)parameters[PARAM_ADVERTISEMENT_TEXT];
			}

			if(background != null )
			{
				background.mainTexture = (Texture2D)parameters[PARAM_BACKGROUND];
			}

			// Kept for OnDownloadClick. The base SetupDialog runs only after every field here is
			// filled.
			clickUrl = (string)parameters[PARAM_CLICK_URL];

			base.SetupDialog(parameters, onSetupDone);
		}
		#endregion Subsection Methods
		
		#region Static Methods
		public static void OpenWindow(string pAdvertisementText, string pTitle, Texture2D pBackground, string pClickUrl)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_ADVERTISEMENT_TEXT] = pAdvertisementText;
			parameters[PARAM_TITLE] = pTitle;
			parameters[PARAM_BACKGROUND] = pBackground;
			parameters[PARAM_CLICK_URL] = pClickUrl;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}
		#endregion Static Methods
		
		#region Callback Methods
		public void OnDownloadClick()
		{
            Application.OpenURL(clickUrl);
		}
		#endregion Callback Methods
	}
}
