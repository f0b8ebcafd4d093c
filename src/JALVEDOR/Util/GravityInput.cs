/*
 * Moves this object across the horizontal plane according to how far the device has tilted since
 * StartControl captured a reference accelerometer reading. Nothing moves until StartControl is
 * called. After that, each Update turns the tilt difference into a direction, rotates it by
 * cameraAngleOffset, scales it by speed and frame time, and clamps the result into PositionRange.
 * Reset returns the object to the origin and stops movement until StartControl is called again.
 */
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.Util
{
	public class GravityInput : MonoBehaviour
	{
		public float movementSpeed = 30.0f;
		public float maximumPitchAngle = 90.0f;
		public Vector3 cameraAngleOffset = new Vector3 (0f, -45f, 0f);
		private float maximumPitchAngleRadians;
		private Vector3 initAcceleration;
		private bool isStarted;
		private Transform cachedTransform;
	
		public Rect PositionRange;

		public Transform CachedTransform {
			get {
				if (object.ReferenceEquals (cachedTransform, null)) {
					cachedTransform = transform;
				}
				return cachedTransform;
			}
		}

		// Use this for initialization
		void Start ()
		{
			// Converted once here, so later changes to maximumPitchAngle have no effect; for
			// example, 90 becomes π/2.
			maximumPitchAngleRadians = maximumPitchAngle * Mathf.PI / 180f;
		}
	
		public void Reset(){
			transform.position = Vector3.zero;
			isStarted = false;
		}

		public void StartControl()
		{
			// The reading taken here is the neutral pose, and all later movement is measured
			// relative to it.
			initAcceleration = Input.acceleration;
			isStarted = true;
		}
		// Update is called once per frame
		void Update ()
		{
			if (isStarted) {
				CachedTransform.position += GravityVectorToTiltRotation () * movementSpeed * Time.deltaTime;
				RestrictPositionInRange ();
			}
		}

		private void RestrictPositionInRange ()
		{
			// Starting from zero means y is always forced to 0. PositionRange.width and height act
			// as the upper limits for x and z, not as sizes.
			Vector3 thisPos = Vector3.zero;
			thisPos.x = Mathf.Clamp (CachedTransform.position.x, PositionRange.x, PositionRange.width);
			thisPos.z = Mathf.Clamp (CachedTransform.position.z, PositionRange.y, PositionRange.height);
			CachedTransform.position = thisPos;
		}

		Vector3 GravityVectorToTiltRotation ()
		{
			// Pitch is found with atan2 of the z and y components, and roll with asin of x. Only
			// pitch gets a baseline, so roll is measured against a level device.
			Vector3 initialTilt = new Vector3 (0f, 0f, Mathf.Atan2 (initAcceleration.z, initAcceleration.y));

			Vector3 resultTilt = new Vector3 (0f, 0f, Mathf.Atan2 (Input.acceleration.z, Input.acceleration.y));
			// Keeps pitch within π of the baseline so the clamp below does not jump when the angle
			// wraps past ±π.
			resultTilt.z = normalizeAngleRadiansToReference (resultTilt.z, initialTilt.z);
			resultTilt.z = Mathf.Clamp (resultTilt.z, -maximumPitchAngleRadians + initialTilt.z, maximumPitchAngleRadians + initialTilt.z);

			resultTilt.x = Mathf.Asin (Mathf.Clamp (Input.acceleration.x, -1f, 1f));
			resultTilt.x = Mathf.Clamp (resultTilt.x, -maximumPitchAngleRadians, maximumPitchAngleRadians);

			Vector3 result = resultTilt - initialTilt;
			// A scale of -1 flips the direction before the rotation is applied, which by default
			// is -45° about y.
			Matrix4x4 yOffsetXMatrix = Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (cameraAngleOffset.x, cameraAngleOffset.y, cameraAngleOffset.z), -Vector3.one);
			result = yOffsetXMatrix.MultiplyVector (result);
			return result;
		}

		float normalizeAngleRadiansToReference (float angle, float reference)
		{
			// Example: angle 3.0 and reference -3.0 give delta 6.0, which becomes 6.0-2π ≈ -0.283,
			// so the result is ≈ -3.283.
			float delta = (angle - reference) % (Mathf.PI * 2);
			if (delta > Mathf.PI) {
				delta -= Mathf.PI * 2;
			} else if (delta < -Mathf.PI) {
				delta += Mathf.PI * 2;
			}
			return delta + reference;
		}
	}
}
