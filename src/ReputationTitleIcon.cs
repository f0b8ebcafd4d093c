/*
 * Shows the icon of the reputation rank matching a value, hiding it when no rank matches and doing
 * nothing when Icon is unassigned.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;

public class ReputationTitleIcon : MonoBehaviour
{
	public UISprite Icon;

	public void SetReputation(uint pReputationValue)
	{
		ReputationRankData currentRep = GameData.Instance.ReputationRankData.GetReputationRankDataByValue(pReputationValue);
		UpdateIcon(currentRep);
	}

	private void UpdateIcon(ReputationRankData pReputationData)
	{
		if(Icon == null)
		{
			return;
		}

		if(pReputationData == null)
		{
			Icon.gameObject.SetActive(false);
		}
		else
		{
			Icon.gameObject.SetActive(true);
			Icon.spriteName = pReputationData.Icon;
		}
	}
}
