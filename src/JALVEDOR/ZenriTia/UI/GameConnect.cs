/*
 * Loading dialog whose label cycles through "Loading" followed by zero to three dots. OpenWindow
 * pushes the GameConnect scene as a dialog with empty parameters, and Update refreshes the label
 * at a fixed interval.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Net;
using JALVEDOR.UI.SDK;

namespace JALVEDOR.ZenriTia.UI
{
	public class GameConnect : Subsection {
	
		public UILabel loadingLabel;
		
		private const string WINDOW_SCENE_NAME = "GameConnect";
		private int dotCount = 0;
		private float timeCount = 0.0f;
		private float timeStep = 0.3f;
		
		
		public GameConnect()
		{
			
		}
		
		public static void OpenWindow()
		{
			var dict = new Dictionary<string, object>();
			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), dict, null);
		}
		
		// Update is called once per frame
		void Update () {
			timeCount += Time.deltaTime;
			
			// The timer is reset to zero rather than reduced by the step, so leftover time is
			// dropped and each refresh takes slightly more than 0.3 seconds.
			if(timeCount > timeStep )
			{
				UpdateLoadingLabel();
				this.timeCount = 0.0f;
			}
		}
		
		private void UpdateLoadingLabel()
		{
			// The text is built before dotCount advances, and the count wraps to 0 after 3, so the
			// sequence is 0, 1, 2, 3, 0 dots.
			string strText = "Loading";
			for(int i = 0; i < dotCount; i++)
			{
				strText += ".";
			}
			this.loadingLabel.text = strText;
			
			dotCount ++;
			
			if(dotCount > 3)
			{
				dotCount = 0;
			}
		}
	}
}
