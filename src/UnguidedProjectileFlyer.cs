/*
 * Flies straight along the launch direction at Speed, each step capped at 0.0333 s. A hit counts
 * once the projectile is within squared distance 0.75 (about 0.87 m) of targetPoint.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

public class UnguidedProjectileFlyer : AbstractProjectileFlyer
{
    const float EXPLOSION_RADIUS_SQUARED = 0.75f;

    public UnguidedProjectileFlyer() : base()
    {

    }

    protected override bool IsTargetHit()
    {
        return (CachedTransform.position - targetPoint).sqrMagnitude < EXPLOSION_RADIUS_SQUARED;
    }


    protected override void MoveProjectile()
    {
        CachedTransform.position += currentFlightDirection * Speed * Mathf.Min(BattleUtils.Time.DeltaTime, 0.0333f);
    }
}
