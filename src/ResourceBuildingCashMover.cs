/*
 * Shows how full a resource building is with cash. Each change in fullness raises a moveable
 * volume, shows a share of the cash bundles and plays a child animation. A call with the same
 * clamped value as the previous one does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceBuildingCashMover : ResourceBuildingFullnessVisualization
{
	[SerializeField]
	protected GameObject moveableVolume;

	[SerializeField]
	protected float showAllFluffPercent = 0.09f;
	
	[SerializeField]
	protected float maxFillDisplacement = 0.65f;

	[SerializeField]
	protected List<GameObject> fluffCashBundles;

	private Transform moveableVolumeTransform;
	private float initialHeight;

	private Animation cashFillAnimator;
	
	private float previousFullnessFraction;

	void Awake()
	{
		moveableVolumeTransform = moveableVolume.transform;
		initialHeight = moveableVolumeTransform.localPosition.y;

		cashFillAnimator = gameObject.GetComponentInChildren<Animation>();
		if (cashFillAnimator == null)
		{
		}
	}

	void UpdateFillHeight(float pNewFullness)
	{
		Vector3 newPosition = moveableVolumeTransform.localPosition;
		// Height is the initial height plus 0.65 × fullness by default, so a full building sits
		// 0.65 higher.
		newPosition.y = maxFillDisplacement * pNewFullness + initialHeight;
		moveableVolumeTransform.localPosition = newPosition;
    }

    void UpdateFluffVisibility(float pNewFullness)
    {
		// All bundles show once fullness reaches showAllFluffPercent. Example: with 10 bundles,
		// fullness 0.045 against 0.09 gives 0.5, which activates 5 bundles.
		float normalizedPercent = pNewFullness / showAllFluffPercent;
		int activeBundlesToGo = Mathf.FloorToInt(fluffCashBundles.Count * normalizedPercent);

		foreach(GameObject obj in fluffCashBundles)
		{
			// Decrementing before the test activates exactly the first activeBundlesToGo bundles
			// in list order and hides the rest.
			if (--activeBundlesToGo >= 0)
			{
				obj.SetActive(true);
			}
			else
			{
				obj.SetActive(false);
			}
		}
    }

    void PlayFullnessChangeAnimation(float pNewFullness)
    {
		// The same animation plays for a rise or a fall, and nothing plays when the value is
		// unchanged.
		if (previousFullnessFraction > pNewFullness)
		{
			if (cashFillAnimator != null)
			{
				cashFillAnimator.Play();
			}
		}
		else if (previousFullnessFraction < pNewFullness)
		{
			if (cashFillAnimator != null)
			{
				cashFillAnimator.Play();
			}
		}
		else
		{
		}
    }

    #region implemented abstract members of ResourceBuildingFullnessVisualization

    public override void NotifyFullnessChanged(float pFullnessFraction)
    {
        pFullnessFraction = Mathf.Clamp01(pFullnessFraction);
        
        // previousFullnessFraction starts at 0, so a first call with 0 changes nothing.
        if (pFullnessFraction != previousFullnessFraction)
        {
            UpdateFluffVisibility(pFullnessFraction);
            UpdateFillHeight(pFullnessFraction);
			PlayFullnessChangeAnimation(pFullnessFraction);
            
            previousFullnessFraction = pFullnessFraction;
        }     
    }

    #endregion
}
