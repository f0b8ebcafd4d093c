/*
 * Displays one reputation rank: its icon, title, required might, buff percentage and three reward
 * amounts.
 */
using UnityEngine;

public class ReputationRankingItem : MonoBehaviour
{
	public UISprite Icon;
	public UILabel Title;
	public UILabel Requirement;
	public UILabel BuffEffect;
	public UILabel Cash;
	public UILabel StreetCredit;
	public UILabel BossShards;

	public ReputationRankingItem()
	{
	}

	public void SetTitleImage(string pImageName)
	{
		Icon.spriteName = pImageName;
	}

	public void SetTitleName(string pTitle)
	{
		Title.text = pTitle;
	}

	/// <summary>
	/// Requirement, BuffEffect and the reward labels are null-checked, so a prefab may leave them
	/// unassigned; Icon and Title must be set.
	/// </summary>
	public void SetRequirement(int pNum)
	{
		if(Requirement != null)
		{
			Requirement.text = pNum.ToString();
		}
	}

	public void SetBuffEffect(int pBuffEffect)
	{
		if(BuffEffect != null)
		{
			// For example, 5 is shown as 5%.
			BuffEffect.text = pBuffEffect.ToString() + "%";
		}
	}

	public void SetReward(int pCash, int pStreetCredit, int pBossShards)
	{
		SetLabel(Cash, pCash);
		SetLabel(StreetCredit, pStreetCredit);
		SetLabel(BossShards, pBossShards);
	}

	private void SetLabel(UILabel pLabel, int pNum)
	{
		if(pLabel != null)
		{
			pLabel.text = pNum.ToString();
		}
	}
}
