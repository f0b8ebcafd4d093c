using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

/// <summary>
/// Utility script can attached to any controllable joint that needs to be 
/// aimed along the y rotation axis.
/// Note - This script can only be used by attaching to a child object of the mesh so that the mesh animations do not interfere with the turret rotation.
/// For example - This cannot be attached to the actual origin of the character mesh. Instead any one of the child nodes may be used as the turrets.
/// </summary>
public class TurretHorizontalConstrainedJointRotator : TurretHorizontalJointRotator
{
    /// <summary>
    /// Deflection allowed on each side of the origin yaw.
    /// </summary>
    [SerializeField]
    [Range(0, 180)]
    protected float rotationalConstraintDeg = 55;

    public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate,
        AimingAlgorithm pAimAlgorithm)
    {
        // Scaling the delta time scales the step; e.g. rate 180 deg/s, delta 0.02 s, percent 0.5
        // gives a 1.8 degree step.
        pDeltaTime *= pPercentMaxRotationRate;
        Vector3 flatLookAtDirection = pAimAlgorithm(cachedJointTransform.position, pTarget);
        // Dropping y keeps the aim horizontal; a target straight above or below leaves a zero
        // direction.
        flatLookAtDirection.y = 0;
        Quaternion fullLookAtQuaternion = Quaternion.LookRotation(flatLookAtDirection, Vector3.up);

        #region Get correct rotation

        // Setup.
        var localLookAtQuaternion = inverseOriginalInheritedOrientation*fullLookAtQuaternion;

        // Angles are expressed against the origin orientation so the difference and the clamp
        // below share one range.
        float originalOrientation = BattleUtils.NormalizeAngleDegrees(originalLocalOrientation.eulerAngles.y);
        float aimConvergenceStep = aimConvergenceRateDeg*pDeltaTime;

        var localJointEulerAngles = cachedJointTransform.localRotation.eulerAngles;
        var localLookAtEulerAngles = localLookAtQuaternion.eulerAngles;


        // Find the step's exact distance from turret's "origin" orientation.
        float stepTargetOrientation = BattleUtils.NormalizeAngleDegrees(localLookAtEulerAngles.y, originalOrientation);
        float currentTurretOrientation = BattleUtils.NormalizeAngleDegrees(localJointEulerAngles.y, originalOrientation);

        float orientationDelta = stepTargetOrientation - currentTurretOrientation;
        // Limits the turn per call to the step; e.g. 40 degrees off with a 3.6 degree step turns
        // 3.6.
        orientationDelta = Mathf.Clamp(orientationDelta, -aimConvergenceStep, aimConvergenceStep);

        float aimingOriginalOrientation = BattleUtils.NormalizeAngleDegrees(currentTurretOrientation + orientationDelta, originalOrientation);

        // Clamp that to the relative deflection we can take from the "origin" orientation.
        var aimingOriginalOrientationDegConstrained = Mathf.Clamp(aimingOriginalOrientation, originalOrientation-rotationalConstraintDeg, originalOrientation+rotationalConstraintDeg);
        jointIsAtRotationalLimit = Mathf.Approximately(aimingOriginalOrientationDegConstrained, aimingOriginalOrientation);
        
        #endregion

        // Only yaw is written, already clamped to origin plus or minus rotationalConstraintDeg;
        // e.g. origin 0, limit 55, wanted 70 gives 55.
        cachedJointTransform.localRotation = Quaternion.Euler(0, aimingOriginalOrientationDegConstrained, 0);
        // Holds the local yaw itself, not an offset from the origin.
        currentDeflectionAngle = aimingOriginalOrientationDegConstrained;

        // Update state expended for the updated config. 
        var finalRelativeDiff = Mathf.Abs(BattleUtils.NormalizeAngleDegrees(localLookAtEulerAngles.y - aimingOriginalOrientationDegConstrained, 0));
        // Measured against the unclamped look-at, so a target past the limit never reports
        // finished.
        finishedAiming = finalRelativeDiff <= minimumAimAccuracyDeg;
    }

    public override bool IsReadyToFire()
    {
        return finishedAiming;
    }

    public override float GetMaxDeflectionAngleDegrees()
    {
        return rotationalConstraintDeg;
    }
}
