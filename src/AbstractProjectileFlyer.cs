/*
 * Drives one pooled projectile object from launch to impact. Init caches the transform, builds the
 * Aimer and deactivates the object, so it must run before Fire. Fire stores the target, places and
 * orients the object, copies Speed into the flight state, stamps the launch time, activates it and
 * raises OnProjectileFired. Each UpdateMonoBehaviour call asks the subclass to move the projectile
 * and test for a hit. A hit, or a lifetime past maxLifetimeSeconds, plays the impact effect and
 * sound, raises OnProjectileHitTarget and deactivates the object, which IsFlying and IsEnabled
 * then report.
 */
using System;
using JALVEDOR;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.Util;
using UnityEngine;

/// <summary>
/// <para>This is an attachable component that can be added to game object to control its flying, maintaining a flight state and calculates hit detection.</para>
/// 
/// </summary>
[DisallowMultipleComponent]
public abstract class AbstractProjectileFlyer : MonoBehaviour, IUpdatableJalvedorBehaviour
{
    /// <summary>
    /// Raised for real hits and for lifetime expiry alike, after the impact effect and sound start
    /// and before the object is deactivated.
    /// </summary>
    public event System.Action<AbstractProjectileFlyer> OnProjectileHitTarget;
    public event System.Action<AbstractProjectileFlyer> OnProjectileFired;

    /// <summary>
    /// Wraps this instance's CalculateRequiredLaunchVector, so a subclass override also shapes the
    /// Aimer's result.
    /// </summary>
    public AimingAlgorithm Aimer { get; protected set; }

    [SerializeField]
    protected float maxLifetimeSeconds = 8f;

    public float Speed = 10;    //speed in meters per second
    [SerializeField]
    private ParticleSystem ImpactParticleEffect;
    [SerializeField]
    private string impactSoundEffectId;

    protected Vector3 targetPoint;
    protected Transform targetTransform;
    protected Vector3 currentFlightDirection;
    protected float currentFlightSpeed;
    protected Transform CachedTransform{get; private set;}
    private float launchTime;

    protected AbstractProjectileFlyer()
    {
    }

    /// <summary>
    /// Default aim is the straight line to the target; when origin and target coincide the
    /// normalized result is the zero vector.
    /// </summary>
    public virtual Vector3 CalculateRequiredLaunchVector(Vector3 pOrigin, Vector3 pTargetPoint)
    {
        return (pTargetPoint - pOrigin).normalized;

    }

    public virtual void Fire(Vector3 pOrigin, Vector3 pDirection, Vector3 pTargetPosition, Transform pTargetTransform = null)
    {
        targetTransform = pTargetTransform;
        targetPoint = pTargetPosition;
        InitializeFlight(pOrigin, pDirection);
    }

    protected void InitializeFlight(Vector3 pOrigin, Vector3 pDirection)
    {
        CachedTransform.position = pOrigin;
        CachedTransform.forward = pDirection;

        currentFlightDirection = pDirection.normalized;
        currentFlightSpeed = Speed;

        launchTime = BattleUtils.Time.Time;

        Activate(true);

        

        TriggerFiredEvent();
    }

    public void UpdateMonoBehaviour(ITime pTime)
    {
        // On the frame Fire ran, the clock still equals launchTime, so the projectile is shown
        // once at its origin before moving; the hit and lifetime checks still run.
        if (!Mathf.Approximately(BattleUtils.Time.Time, launchTime))
        {
            MoveProjectile();
        }

        if (IsTargetHit() || HasExceededLifetime())
        {
            TriggerHitTargetEvent();
            Activate(false);
        }
    }

    protected abstract bool IsTargetHit();
    protected abstract void MoveProjectile();
    public bool IsEnabled
    {
        get
        {
            return IsFlying();
        }
    }

    public void Init()
    {
        Aimer = new AimingAlgorithm(this.CalculateRequiredLaunchVector);

        UpdateCachedTransform();

        Activate(false);
    }


    private bool HasExceededLifetime()
    {
        // With the default 8 s, a shot launched at t = 2 expires on the first update after t = 10.
        return BattleUtils.Time.Time - launchTime > maxLifetimeSeconds;
    }


    protected void UpdateCachedTransform()
    {
        // Set only once; later calls keep the first cached transform.
        if (CachedTransform == null)
        {
            CachedTransform = this.transform;
        }
    }

    protected void TriggerHitTargetEvent()
    {
        if (ImpactParticleEffect != null)
        {
            //spawns particle effect at explosion location but exactly zero degrees tilted towards ground
            Quaternion rot = Quaternion.Euler(0, CachedTransform.rotation.eulerAngles.y, 0);

            BattlePool.Instance.SpawnAndPlayEmitter(ImpactParticleEffect, CachedTransform.position, rot);
        }

        if(!string.IsNullOrEmpty(impactSoundEffectId))
        {
            SoundFXManager.Instance.PlaySoundFX(impactSoundEffectId, 0);
        }

        if (OnProjectileHitTarget != null)
        {
            OnProjectileHitTarget(this);
        }
    }

    protected void TriggerFiredEvent()
    {
        if (OnProjectileFired != null)
        {
            OnProjectileFired(this);
        }
    }

    public void Activate(bool pActivate)
    {
        this.gameObject.SetActive(pActivate);
    }

    public bool IsFlying()
    {
        return this.gameObject.activeSelf;
    }


    protected virtual void OnDestroy()
    {
        OnProjectileHitTarget = null;
    }
}
