/*
 * Base for popup subsections. When enabled during a tutorial, it darkens and disables its animated
 * root. Once a window is attached, it writes its title into that window, either from a text entry
 * or from a literal name.
 */
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Tutorial;

namespace JALVEDOR.ZenriTia.UI
{
	public class Subsection : PopupWindowSceneController
	{
		public string TitleName;
		public int TitleTextID;
		
		public SubsectionWindow mSectionWindow;
		
		private void OnEnable()
		{
			if (TutorialManager.IsCreated () && TutorialManager.Instance != null && TutorialManager.Instance.IsTutorialInProgress() && 
				TutorialUICollector.Instance != null)
			{
				TutorialUICollector.Instance.DisableAndDarkenRecursively(animatedRoot);
			}
		}
		
		#region subsection
		public void SetWindow(SubsectionWindow pSectionWindow)
		{
			mSectionWindow = pSectionWindow;
			SetTitle();
		}
		
		protected virtual void SetTitle()
		{
			if(mSectionWindow != null)
			{
				// A TitleTextID of 0 means there is no text entry, so the literal TitleName is
				// shown.
				if(TitleTextID == 0)
				{
					mSectionWindow.SetTitle(TitleName);
				}
				else
				{
					mSectionWindow.SetTitleToTextEntry(TitleTextID);
				}
			}
		}
		#endregion
	}
}
