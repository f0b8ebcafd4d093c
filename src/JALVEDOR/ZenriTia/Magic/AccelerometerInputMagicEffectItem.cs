/*
 * Moves a controllable magic effect across the ground plane as the device is tilted. StartControl
 * records the accelerometer reading as the neutral pose. After that, each update turns the tilt
 * relative to that pose into a direction, scales it by movementSpeed and the battle delta time,
 * and clamps the position to PositionRange. Control starts at once when isAutoStart is set, or
 * later when StartControl is called from outside.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
	public class AccelerometerInputMagicEffectItem : ControllableEffectItem
	{
		public bool isAutoStart;
		public float movementSpeed = 30f;
		public float maximumPitchAngle = 90f;
		public Vector3 cameraAngleOffset = new Vector3(0f, -45f, 0f);
		public Rect PositionRange;
		private float maximumPitchAngleRadians;
		private Vector3 initAcceleration;
		private bool isStarted;

		public override void OnStartMagic(Vector3 pPosition, int pRadius, float pDuration)
		{
			// Converts the limit from degrees to radians: 90 degrees gives about 1.571.
			maximumPitchAngleRadians = maximumPitchAngle * Mathf.PI / 180f;
			if (isAutoStart)
			{
				StartControl();
			}
			base.OnStartMagic(pPosition, pRadius, pDuration);
		}

		public void Reset()
		{
			transform.position = Vector3.zero;
			isStarted = false;
		}

		public void StartControl()
		{
			initAcceleration = BattleUtils.Input.Acceleration;
			isStarted = true;
		}

		public override void OnUpdateMagic(Vector3 pCurrentPosition)
		{
			if (isStarted)
			{
				CachedTransform.position += GravityVectorToTiltRotation() * movementSpeed * BattleUtils.Time.DeltaTime;
				RestrictPositionInRange();
			}
		}

		private void RestrictPositionInRange()
		{
			// Y stays zero because restricted starts at Vector3.zero.
			Vector3 restricted = Vector3.zero;
			// PositionRange width and height are used as the upper bounds, so the Rect stores
			// minimum and maximum values rather than a size.
			restricted.x = Mathf.Clamp(CachedTransform.position.x, PositionRange.x, PositionRange.width);
			restricted.z = Mathf.Clamp(CachedTransform.position.z, PositionRange.y, PositionRange.height);
			CachedTransform.position = restricted;
		}

		private Vector3 GravityVectorToTiltRotation()
		{
			// Pitch is the angle between the acceleration's z and y parts, and the reading taken
			// at StartControl is the reference.
			Vector3 reference = new Vector3(0f, 0f, Mathf.Atan2(initAcceleration.z, initAcceleration.y));
			Vector3 rotation = new Vector3(0f, 0f, Mathf.Atan2(BattleUtils.Input.Acceleration.z, BattleUtils.Input.Acceleration.y));
			// Wrapping keeps the current pitch within pi of the reference before the clamp, so it
			// cannot jump by a full turn.
			rotation.z = normalizeAngleRadiansToReference(rotation.z, reference.z);
			rotation.z = Mathf.Clamp(rotation.z, -maximumPitchAngleRadians + reference.z, maximumPitchAngleRadians + reference.z);
			// Roll reads Unity's Input.acceleration x, clamped to [-1, 1] so that Asin always gets
			// a valid argument.
			rotation.x = Mathf.Asin(Mathf.Clamp(Input.acceleration.x, -1f, 1f));
			rotation.x = Mathf.Clamp(rotation.x, -maximumPitchAngleRadians, maximumPitchAngleRadians);

			Vector3 transformedRotation = rotation - reference;

			// The camera offset rotation and the -1 scale turn the pitch and roll vector into a
			// world-space movement direction.
			Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(cameraAngleOffset.x, cameraAngleOffset.y, cameraAngleOffset.z), -Vector3.one);
			transformedRotation = matrix.MultiplyVector(transformedRotation);

			return transformedRotation;
		}

		/// <summary>
		/// Wraps an angle into reference plus or minus pi: with angle 3.5 and reference 0, 3.5 is
		/// above pi, so the result is 3.5 - 2π ≈ -2.78.
		/// </summary>
		private float normalizeAngleRadiansToReference(float angle, float reference)
		{
			float output = (angle - reference) % (2f * Mathf.PI);
			if (output > Mathf.PI)
			{
				output -= 2 * Mathf.PI;
			}
			else if (output < -Mathf.PI)
			{
				output += 2 * Mathf.PI;
			}
			return output + reference;
		}
	}
}
