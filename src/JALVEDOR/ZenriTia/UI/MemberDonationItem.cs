/*
 * Fills one row of a member donation list. Set writes the rank, name, job title, shards and coins,
 * renames the GameObject after the rank and shows the row. Hide deactivates it.
 */
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI {
	public class MemberDonationItem : MonoBehaviour {
		[SerializeField]
		UILabel RankLabel;
		[SerializeField]
		UILabel PlayerNameLabel;
		[SerializeField]
		UILabel PlayerTitleLabel;
		[SerializeField]
		UILabel ShardsLabel;
		[SerializeField]
		UILabel CoinsLabel;

		public void Set(	int pRank,
							string pName,
							int pJobID,
							int pShards, 
							int pCoins	) {
			RankLabel.text = pRank.ToString();
			PlayerNameLabel.text = pName;
			PlayerTitleLabel.text = UIUtil.GetGangMemberTitle(pJobID);
			ShardsLabel.text = pShards.ToString();
			CoinsLabel.text = pCoins.ToString();

			SetSortableName(pRank);
			UIUtil.SetActive(gameObject, true);
		}

		public void Hide() {
			UIUtil.SetActive(gameObject, false);
		}

		public void OnBodyClicked() {
		}

		private void SetSortableName(int pRank) {
			// Zero-padded to three digits, so rank 7 becomes item_007, and names in text order
			// follow rank order up to 999.
			gameObject.name = "item_" + pRank.ToString("D3");
		}
	}
}
