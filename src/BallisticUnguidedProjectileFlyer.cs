/*
 * Flies an unguided projectile along a gravity arc. CalculateRequiredLaunchVector builds the
 * launch direction from FixedLaunchIncline or from an incline solved from Speed, Gravity and the
 * target's drop. Fire reads the incline back out of the direction and gives it to a
 * BallisticsEvaluator, which solves the launch speed that reaches the target at that angle. Each
 * move sets the position on the arc at the elapsed time and derives direction and speed from the
 * step.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

public class BallisticUnguidedProjectileFlyer : UnguidedProjectileFlyer
{
    const float EXPLOSION_RADIUS = 0.7f;

    [SerializeField]
    protected bool UseFixedLaunchIncline = false;

    //downward gravity acceleration in meters per second squared.
    [SerializeField]
    protected float Gravity = 10;
    [SerializeField]
    protected float FixedLaunchIncline = 15f;


    float launchTimeStamp;
    BallisticsEvaluator evaluator;

    public BallisticUnguidedProjectileFlyer()
    {
    }

    void Reset()
    {
        this.Speed = 14;
    }

    public override Vector3 CalculateRequiredLaunchVector(Vector3 pOrigin, Vector3 pTargetPoint)
    {
        Vector3 cannonToTargetGround = pTargetPoint - pOrigin;
        cannonToTargetGround.y = 0;
        float moveXZ = cannonToTargetGround.magnitude;

        float finalIncline = UseFixedLaunchIncline ? FixedLaunchIncline :
            BallisticsEvaluator.CalculateRequiredLaunchIncline(Speed, Gravity, moveXZ, pOrigin.y - pTargetPoint.y);

        // Turns the incline into a rise over the flat distance: 10 m away at 45° gives a y of 10,
        // so the result is the normalized (dx, 10, dz).
        cannonToTargetGround.y =  moveXZ * Mathf.Tan(Mathf.Deg2Rad * finalIncline);
        return cannonToTargetGround.normalized;
    }

    public override void Fire(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Transform pTargetTransform = null)
    {
        //Let the engine derive the incline from the direction's euler angles.
        float inclineDegrees = -Quaternion.LookRotation(pDirection).eulerAngles.x;
        // Upward pitch reads as a negative x wrapped into 0–360 (30° up reads 330), so the
        // negation yields -330 before it is normalized here.
        inclineDegrees = BattleUtils.NormalizeAngleDegrees(inclineDegrees);

        // The arc's launch speed comes from this angle and the distance, not from Speed.
        evaluator.InitializeFixedAngle(pOrigin, pTargetPosition, inclineDegrees, Gravity);

        launchTimeStamp = BattleUtils.Time.Time;
        base.Fire(pOrigin, pDirection, pTargetPosition, pTargetTransform);
    }

    protected override void MoveProjectile()
    {
        Vector3 previousPos = CachedTransform.position;

        CachedTransform.position = evaluator.Evaluate(BattleUtils.Time.Time - launchTimeStamp);

        Vector3 delta = CachedTransform.position - previousPos;
        float speed = delta.magnitude;
        currentFlightDirection = delta / speed;
        currentFlightSpeed = speed / BattleUtils.Time.DeltaTime;

        CachedTransform.forward = currentFlightDirection;
    }

    protected override bool IsTargetHit()
    {
        // Ends the flight within 0.7 m of the target point or at ground height, y at or below 0.
        return (CachedTransform.position - targetPoint).magnitude < EXPLOSION_RADIUS ||
                CachedTransform.position.y <= 0;
    }
}
