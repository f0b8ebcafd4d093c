/*
 * Drives first, back, next and last page buttons over 1-based pages, where 0 as the current or max
 * page disables everything. Each press updates currentPage, then either locks all buttons when
 * LockUntilResponse is set or redraws at once, and then passes the new page to pageChangeCallback.
 * With locking on, the caller re-enables the buttons through PageDataReceived.
 */
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI {
	public class UIPageController : MonoBehaviour {
		[SerializeField]
		UILabel PageLabel;
		[SerializeField]
		UISprite FirstButtonSprite;
		[SerializeField]
		UISprite BackButtonSprite;
		[SerializeField]
		UISprite NextButtonSprite;
		[SerializeField]
		UISprite LastButtonSprite;
		[SerializeField]
		bool LockUntilResponse = false;

		private int currentPage = 0;
		private int maxPage = 0;


		public System.Action<int> pageChangeCallback = null;
		

		/// <summary>
		/// Page 0 or max 0 disables all four buttons. Page 1 disables first and back, and the max
		/// page disables next and last, so page 1 of 1 disables all four.
		/// </summary>
		public void SetUIToPage ( int pCurrentPage, int pMaxPage ) {
			currentPage = pCurrentPage;
			maxPage = pMaxPage;
			PageLabel.text = TextHelper.GetDividedText(currentPage, maxPage);
			
			UIUtil.SetButtonEnabled (FirstButtonSprite, !(currentPage == 0 || maxPage == 0 ||currentPage == 1));
			UIUtil.SetButtonEnabled (BackButtonSprite, !(currentPage == 0 || maxPage == 0 ||currentPage == 1));
			UIUtil.SetButtonEnabled (NextButtonSprite, !(currentPage == 0 || maxPage == 0 ||currentPage == maxPage));
			UIUtil.SetButtonEnabled (LastButtonSprite, !(currentPage == 0 || maxPage == 0 ||currentPage == maxPage));
		}

		/// <summary>
		/// Redraws with the stored page. After a locked change, this re-enables the buttons without
		/// moving the page.
		/// </summary>
		public void PageDataReceived () {
			PageDataReceived(currentPage, maxPage);
		}

		public void PageDataReceived ( int pCurrentPage, int pMaxPage ) {
			SetUIToPage(pCurrentPage, pMaxPage);
		}
		
		private void LockButtons () {
			UIUtil.SetButtonEnabled (FirstButtonSprite, false);
			UIUtil.SetButtonEnabled (BackButtonSprite, false);
			UIUtil.SetButtonEnabled (NextButtonSprite, false);
			UIUtil.SetButtonEnabled (LastButtonSprite, false);
		}

		public void FirstPagePressed () {
			if( currentPage == 0 || maxPage == 0 ||currentPage == 1 ) return;
			currentPage = 1;
			OnPageChanged();
		}
		
		public void PreviousPagePressed () {
			if( currentPage == 0 || maxPage == 0 ||currentPage == 1 ) return;
			// The guard already excludes page 1, and the Max keeps the result at 1 or above.
			currentPage = Mathf.Max(1, currentPage-1);
			OnPageChanged();
		}

		public void NextPagePressed () {
			if( currentPage == 0 || maxPage == 0 ||currentPage == maxPage ) return;
			currentPage = Mathf.Min(currentPage+1, maxPage);
			OnPageChanged();
		}

		public void LastPagePressed () {
			if( currentPage == 0 || maxPage == 0 ||currentPage == maxPage ) return;
			currentPage = maxPage;
			OnPageChanged();
		}

		private void OnPageChanged () {
			// While locked, the buttons stay disabled until PageDataReceived is called.
			if ( LockUntilResponse ) {
				LockButtons();
			} else {
				SetUIToPage (currentPage, maxPage);
			}

			// The callback receives the page after currentPage has already been updated.
			if (pageChangeCallback != null) {
				pageChangeCallback (currentPage);
			}
		}
	}
}
