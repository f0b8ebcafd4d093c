/*
 * Moves a liquid volume upward in proportion to fullness, from its starting height up to
 * maxFillDisplacement above it.
 */
using UnityEngine;

public class ResourceBuildingLiquidVolume : ResourceBuildingFullnessVisualization
{
	[SerializeField]
	protected GameObject moveableVolume;

	[SerializeField]
	protected float maxFillDisplacement = 0.65f;

	private Transform moveableVolumeTransform;
	private float initialHeight;

	void Awake()
	{
		moveableVolumeTransform = moveableVolume.transform;
		initialHeight = moveableVolumeTransform.localPosition.y;
	}

    #region implemented abstract members of ResourceBuildingFullnessVisualization

    public override void NotifyFullnessChanged(float pFullnessFraction)
    {
        // Clamping keeps the level in range; for example, 1.5 is treated as 1 and puts the volume
        // 0.65 above its start by default. Unlike the cash display, this applies on every call.
        pFullnessFraction = Mathf.Clamp01(pFullnessFraction);

        Vector3 newPosition = moveableVolumeTransform.localPosition;
        newPosition.y = maxFillDisplacement * pFullnessFraction + initialHeight;
        moveableVolumeTransform.localPosition = newPosition;
    }

    #endregion
}
