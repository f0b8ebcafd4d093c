using UnityEngine;

/// <summary>
/// This class rotates the turret's joint in the X (pitch affecting) axis, similar to TurretVerticalJointRotator, but
/// where the vertical aiming angle is constrained to a certain number of degrees.
/// </summary>
public class TurretVerticalConstrainedJointRotator : TurretVerticalJointRotator
{
	/// <summary>
	/// The maximum angle difference in degrees this joint can have between it's inherited orientation (when first aimed) and 
	/// current position. If this is 0, then the vertical joint will not rotate from it's inherited angle (this can be used as
	/// a sort of "fixed-point". If this is 90, then the vertical joint will rotate a maximum of 90 degrees in either direction
	/// from it's inherited orientation (like a mounted machine gun), a value of 45 will have it rotate + or - 45 degrees, etc.
	/// </summary>
	[SerializeField]
	[Range(0, 89)]
	protected float rotationalConstraintDeg = 30.0f;


	/// <summary>
	/// Eases the joint's pitch toward the target, but never beyond rotationalConstraintDeg either
	/// side of the pitch the joint inherited when first aimed.
	/// </summary>
	public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAimAlgorithm)
	{
		// Scaling the frame time scales this frame's turn step; for example, 0.5 halves the step
		// that aimConvergenceRateDeg allows.
		pDeltaTime *= pPercentMaxRotationRate;
		
		float inheritedAngle = Mathf.DeltaAngle(0.0f, originalInheritedOrientation.eulerAngles.x);
		
		Vector3 aimDirection = pAimAlgorithm(this.cachedJointTransform.position, pTarget);
		// Pitch is Atan2 of minus the height over the horizontal distance, because a positive X
		// rotation tilts the joint down. A direction of (0, 1, 1) gives -45 degrees, which aims
		// up.
		float aimingAngle = (Mathf.Atan2(-(aimDirection.y), 
		                                 new Vector2((aimDirection.x), 
		                                             (aimDirection.z)).magnitude)) * Mathf.Rad2Deg;


		///////////////////////////////////////////////////////////////////////////////////////////////////////////
		// Here is where this turret joint rotator sub-class differs from it's parent. We simply check if 
		// the position of the target is in or out of bounds of our constrained aiming angle (based on our inherited
		// aiming angle) and clamp the angle to this minimum / maximum if so.
		aimingAngle = Mathf.Clamp(aimingAngle, 
		                          inheritedAngle - rotationalConstraintDeg, 
		                          inheritedAngle + rotationalConstraintDeg);
		///////////////////////////////////////////////////////////////////////////////////////////////////////////



		
		// Available angular change for this frame
		currentDeflectionAngle = Mathf.MoveTowardsAngle(currentDeflectionAngle,
		                                                aimingAngle,
		                                                aimConvergenceRateDeg * pDeltaTime);
		
		// Update transform.
		Vector3 angles = this.cachedJointTransform.localEulerAngles;
		angles.x = currentDeflectionAngle;
		this.cachedJointTransform.localEulerAngles = angles;

		jointIsAtRotationalLimit = Mathf.Approximately(Mathf.Abs(aimingAngle), this.rotationalConstraintDeg);

		//check if we've finished aiming
		float disparity = Mathf.Abs(aimingAngle - currentDeflectionAngle);
		// Aiming counts as finished once the remaining gap is within minimumAimAccuracyDeg, even
		// while the joint is still moving.
		finishedAiming = disparity <= this.minimumAimAccuracyDeg;
	}

	/// <summary>
	/// Fires either when the aim has converged or when the clamped aim sits at the constraint, so a
	/// target that is out of range does not hold the turret back forever.
	/// </summary>
	public override bool IsReadyToFire()
	{
		return jointIsAtRotationalLimit || finishedAiming;
	}
	
	
	/// <summary>
	/// The constraint itself is the largest deflection this joint can report.
	/// </summary>
	public override float GetMaxDeflectionAngleDegrees()
	{
		return rotationalConstraintDeg;
	}
}
