using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

/// <summary>
/// Utility script can attached to any controllable joint that needs to be 
/// aimed along the y rotation axis.
/// Note - This script can only be used by attaching to a child object of the mesh so that the mesh animations do not interfere with the turret rotation.
/// For example - This cannot be attached to the actual origin of the character mesh. Instead any one of the child nodes may be used as the turrets.
/// </summary>
public class TurretHorizontalFreeJointRotator : TurretHorizontalJointRotator
{
    protected float halfTurnAngle = 180;

    private void UpdateAimContinous(Vector3 pTarget, float pDeltaTime)
    {
    }

    public override void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate,
        AimingAlgorithm pAimAlgorithm)
    {
        pDeltaTime *= pPercentMaxRotationRate;
        Vector3 flatLookAtDirection = pAimAlgorithm(cachedJointTransform.position, pTarget);
        flatLookAtDirection.y = 0;
        Quaternion fullLookAtQuaternion = Quaternion.LookRotation(flatLookAtDirection, Vector3.up);

        #region Get correct rotation
        // Setup.
        var localLookAtQuaternion = inverseOriginalInheritedOrientation * fullLookAtQuaternion;

        var aimConvergenceStep = aimConvergenceRateDeg * pDeltaTime;

        // RotateTowards turns at most the step and never overshoots; with no limit the joint may
        // face any heading.
        cachedJointTransform.localRotation = Quaternion.RotateTowards(cachedJointTransform.localRotation, localLookAtQuaternion, aimConvergenceStep);
        #endregion

        // Compared in world space, so any parent rotation since Awake counts toward the error.
        var endResultAngle = Quaternion.Angle(fullLookAtQuaternion, cachedJointTransform.rotation);
        finishedAiming = endResultAngle <= minimumAimAccuracyDeg;
    }

    public override bool IsReadyToFire()
    {
        return finishedAiming;
    }

    public override float GetMaxDeflectionAngleDegrees()
    {
        // Reports a half turn, meaning any heading is reachable.
        return halfTurnAngle;
    }
}
