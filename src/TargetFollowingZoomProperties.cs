/*
 * Holds scale tuning values that SetToStageTarget reads from the widget.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TargetFollowingZoomProperties : MonoBehaviour
{
    public float BaseScale;
    public float ScalePivot;

    public float ScaleMinClamp;
    public float ScaleMaxClamp;
}
