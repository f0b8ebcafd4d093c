using UnityEngine;

/// <summary>
/// Utility script can attached to any controllable joint that needs to be 
/// aimed along a rotation axis.
/// Note - This script can only be used by attaching to a child object of the mesh so that the mesh animations do not interfere with the turret rotation.
/// For example - This cannot be attached to the actual origin of the character mesh. Instead any one of the child nodes may be used as the turrets.
/// </summary>
public abstract class TurretJointRotator : MonoBehaviour
{
    /// <summary>
    /// Turn speed in degrees per second when the rate percent is 1.
    /// </summary>
    [SerializeField]
    protected float aimConvergenceRateDeg = 180;
    /// <summary>
    /// Angle error, in degrees, at or below which aiming counts as finished.
    /// </summary>
    [SerializeField]
    protected float minimumAimAccuracyDeg = 1;

    /// <summary>
    /// Aims straight at the target position with no lead: the raw offset from joint to target.
    /// </summary>
    public static AimingAlgorithm DirectAimAlgorithm = new AimingAlgorithm(directAimAlgorithm);
    
    #region JOINT TRANSLATIONAL VALUES

    protected Vector3 neutralAimPose;
    public Vector3 NeutralAimPose() { return neutralAimPose; }
    #endregion

    #region VALUES SHARED BY MULTIPLE ROTATORS
    protected Vector3 aimTarget;

    protected bool finishedAiming;
    protected bool jointIsAtRotationalLimit;
    protected float currentDeflectionAngle;

    public abstract void UpdateAim(Vector3 pTarget, float pDeltaTime, float pPercentMaxRotationRate, AimingAlgorithm pAlgorithm);
    public abstract bool IsReadyToFire();
    public abstract float GetMaxDeflectionAngleDegrees();
    #endregion

    #region PERFORMANCE
    protected Transform cachedJointTransform;
    protected Quaternion originalLocalOrientation;
    protected Quaternion originalInheritedOrientation;
    protected Quaternion inverseOriginalInheritedOrientation;

    /// <summary>
    /// The rest pose is captured here before any aim update; all rotators measure against it, so
    /// the joint must be at rest when this runs.
    /// </summary>
    private void Awake()
    {
        cachedJointTransform = transform;
        originalLocalOrientation = cachedJointTransform.localRotation;
        // World equals inherited times local, so inherited is world times inverse(local); the
        // inverse is cached for every update.
        originalInheritedOrientation = cachedJointTransform.rotation * Quaternion.Inverse(cachedJointTransform.localRotation);
        inverseOriginalInheritedOrientation = Quaternion.Inverse(originalInheritedOrientation);
        // World forward at wake time; never updated afterwards.
        neutralAimPose = cachedJointTransform.forward;
    }
    #endregion

    public float GetCurrentDeflectionAngleDegrees()
    {
        return currentDeflectionAngle;
    }

    private static Vector3 directAimAlgorithm(Vector3 pFrom, Vector3 pTo)
    {
        return pTo - pFrom;
    }
}
