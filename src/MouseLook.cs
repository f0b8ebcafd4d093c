/*
 * Turns the object from mouse movement every frame, taking yaw from Mouse X, pitch from Mouse Y,
 * or both, as chosen by axes.
 */
using UnityEngine;
[AddComponentMenu("Camera-Control/Mouse Look")]
public class MouseLook : MonoBehaviour {

	public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
	public RotationAxes axes = RotationAxes.MouseXAndY;
	public float  sensitivityX = 10F;
	public float  sensitivityY = 10F;
	
	public float  minimumX = -360F;
	public float  maximumX = 360F;
	
	public float  minimumY = -60F;
	public float  maximumY = 60F;
	
	float  rotationY = 0F;
	
	void Update ()
	{

		if (axes == RotationAxes.MouseXAndY) {
		
			// Input is multiplied by Time.timeScale, so looking around stops while time is scaled
			// to zero.
			float rotationX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * sensitivityX * Time.timeScale;
		
			rotationY += Input.GetAxis("Mouse Y") * sensitivityY * Time.timeScale;
			// Pitch is accumulated and then clamped; e.g. an axis value of 0.5 at sensitivity 10
			// adds 5 degrees, and 58 + 5 is clamped to 60.
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
		
			// Pitch is negated so moving the mouse up tilts the view up.
			transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);
			
		}
		else if (axes == RotationAxes.MouseX) {

			// Rotates relative to the current orientation, so yaw has no limit in this mode.
			transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX * Time.timeScale, 0);
		}
		else {

			rotationY += Input.GetAxis("Mouse Y") * sensitivityY * Time.timeScale;
			rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);

			// Keeps the current local yaw and rewrites only pitch; the camera rig in DebugMenu2
			// pairs this with a MouseX component on the parent.
			transform.localEulerAngles = new Vector3(-rotationY, transform.localEulerAngles.y, 0);
		}
	}
	
}
