/*
 * One row in the gang member list. SetData fills it, and Hide removes it when pooled rows are
 * reused. Clicking the row toggles the shared GangMemberMenu, anchored to this row. Before its
 * data changes, and when it is hidden or destroyed, the row closes the menu if the menu is
 * anchored here, so the menu does not stay on a row that now shows someone else.
 */
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangMemberItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel NameLabel;
        [SerializeField]
        private UILabel TitleLabel;
        [SerializeField]
        private UILabel ReputationLabel;
        [SerializeField]
        private UILabel CoinsLabel;
        [SerializeField]
        private UILabel DaysSinceLoginLabel;

        private long UserID;
		private int jobID;

		[HideInInspector]
		public GangMemberMenu menu;

        public void SetData(
			long pID, 
            string pName,
			int pJobID,
            int pReputation,
            int pCoins,
            int pDaysSinceLastLogin)
        {
			// Closes the menu first because this row may now show a different member.
			ClearMenu();

            UserID = pID;
			jobID = pJobID;
            NameLabel.text = pName;
			TitleLabel.text = UIUtil.GetGangMemberTitle(pJobID);
            ReputationLabel.text = pReputation.ToString("N0");
            CoinsLabel.text = pCoins.ToString("N0");
            DaysSinceLoginLabel.text = string.Empty;
            // A value of zero or less leaves the label empty. A value of 3 gives "3 " followed by
            // the plural text for 3.
            if (pDaysSinceLastLogin > 0)
            {
                 DaysSinceLoginLabel.text = pDaysSinceLastLogin + " " 
                    + TextHelper.GetPluralText(10302, pDaysSinceLastLogin);
            }

            UIUtil.SetActive(gameObject, true);
        }

        public void Hide()
        {
			ClearMenu();

            UIUtil.SetActive(gameObject, false);
        }

        public void setSortableName(int pIndex) {
            gameObject.name = "item_" + pIndex.ToString("D2");
        }

		public void OnBodyClicked()
		{
			// Clicking the row that already holds the menu closes it. Otherwise the menu moves to
			// this row for this member.
			if(menu.isAnchoredTo(transform))
			{
				menu.Hide();
			}
			else
			{
				menu.Show(UserID, NameLabel.text, (GangSharedData.GangJob)jobID, transform);
			}
		}

		private void ClearMenu()
		{
			// The null check is needed because the list assigns menu only after the first SetData
			// call.
			if(menu != null && menu.isAnchoredTo(transform))
			{
				menu.Hide();
			}
		}

		void OnDestroy()
		{
			ClearMenu();
		}
    }
}
