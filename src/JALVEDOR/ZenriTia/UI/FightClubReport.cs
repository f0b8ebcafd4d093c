/*
 * A report row shows the report text. A click starts an animated loading label and hands the
 * report id to ButtonClickCallback. The owner disables or enables the replay button through
 * SetButton. The animation runs only while isLoading is true and the row is not destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using DataTable;

using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	/**
	 * The 'Dispatch Report' item that allows the player to view the replay of a fight club battle.
	 **/
	public class FightClubReport : MonoBehaviour
	{
		const int TEXT_ID_LOADING = 22;

		public Action<uint> ButtonClickCallback;

		public UILabel labelContext;
		public UILabel labelLoading;

		[SerializeField] UISprite ReplayIcon;
		[SerializeField] BoxCollider ReplayIconCollider;

		uint ReportId;

		bool isDisposed;
		bool isLoading;

		public void InitData(RacingReportEntity pData)
		{
			ReportId = pData.ReportId;
            labelContext.text = pData.txtContent;
			// Resets the flags, so a running loading animation stops at its next tick.
			labelLoading.enabled = false;

			isDisposed = false;
			isLoading = false;
		}

		void OnDestroy() {
			ButtonClickCallback = null;
			isDisposed = true;
		}
		
		public void ButtonGetClick() {
			if(ButtonClickCallback != null) {
				// isLoading is set before the coroutine starts so its loop runs at least once.
				isLoading = true;
				StartCoroutine(UpdateLabelLoading());
				ButtonClickCallback(ReportId);
			}
		}

		public void SetButton(bool isActive) {
			ReplayIcon.IsGrayscaled = !isActive;
			ReplayIconCollider.enabled = isActive;
			// Disabling the button also marks the row as loading, and enabling it ends any running
			// animation.
			isLoading = !isActive;
		}

		IEnumerator UpdateLabelLoading() {
			labelLoading.enabled = true;
			
			StringBuilder strBuilder = new StringBuilder();
			string loadingStr = TextHelper.GetText(TEXT_ID_LOADING);
			strBuilder.Append(loadingStr);
			int dotCount = 0;
			labelLoading.text = strBuilder.ToString();
			
			// A dot is added every 0.75 s. When a fourth dot would appear, dotCount reaches 4 and
			// the text resets to the base string. The label therefore cycles through base, one,
			// two and three dots.
			while(!isDisposed && isLoading) {
				yield return new WaitForSeconds(0.75f);
				dotCount++;
				strBuilder.Append(".");
				
				if(dotCount > 3) {
					strBuilder.Clear();
					strBuilder.Append(loadingStr);
					dotCount = 0;
				}
				
				labelLoading.text = strBuilder.ToString();
			}

			// The label is hidden once loading ends or the row is destroyed.
			labelLoading.enabled = false;
		}

	}
}
