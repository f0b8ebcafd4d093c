/*
 * Homes on the target's Transform: every move re-reads its position, points straight at it and
 * steps Speed times the frame time, capped at 0.0333 s. Fire must therefore receive a non-null
 * tracking Transform.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;

public class GuidedProjectileFlyer : AbstractProjectileFlyer
{
    /// <summary>
    /// Compared with squared distance, so the hit radius is about 0.87 m.
    /// </summary>
    const float EXPLOSION_RADIUS_SQUARED = 0.75f;

    public GuidedProjectileFlyer() : base()
    {

    }

    void Reset()
    {
        this.Speed = 10;
    }

    protected virtual void GuidanceUpdate()
    {
        this.targetPoint = this.targetTransform.position;
        currentFlightDirection = (this.targetPoint - CachedTransform.position).normalized;
    }



    protected override void MoveProjectile()
    {
        GuidanceUpdate();

        CachedTransform.position +=  currentFlightDirection * Speed * Mathf.Min(BattleUtils.Time.DeltaTime, 0.0333f);
        CachedTransform.rotation = Quaternion.LookRotation(currentFlightDirection);
    }

    protected override bool IsTargetHit()
    {
        return (CachedTransform.position - this.targetTransform.position).sqrMagnitude < EXPLOSION_RADIUS_SQUARED;
    }

    protected override void OnDestroy ()
    {
        this.targetTransform = null;
        base.OnDestroy();
    }
}
