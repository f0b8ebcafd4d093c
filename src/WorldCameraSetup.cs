/*
 * Snapshot of camera position, tilt, zoom and horizontal rotation values.
 */
using UnityEngine;

public class WorldCameraSetup : ScriptableObject
{
	public Vector3	transformMovementPosition;
	public float	cameraTiltCurrentValue;
	public float	zoomInputAccumulated;
	public float	cameraHorizontalRotation;
}
