using System;
using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.Logging;
using JALVEDOR.Util.ListExtensions;
using UnityEngine;

/// <summary>
/// Throws one reusable axe along an outward spiral centred on the caster's position at activation.
/// Each enemy is hit at most once per throw, taking damage, buffer effects and a damage
/// susceptibility multiplier.
/// </summary>
public class BattleSkillJackFrost : CustomBattleSkillBehaviour
{
    [SerializeField] private ParticleSystem AxeAsset;
    [SerializeField] private float AxeRadius;
    [SerializeField] private float SpiralMaxRadius;
    [SerializeField] private float AxeFlightTime;
    [SerializeField][Range(0.1f, 10f)] private float NumSpiralTurns;
    
    private GameObject activeAxeObject;
    private Transform activeAxeTransform;
    
    private float startTime;
    private float lastUpdateTime;
    private AStarList<IAttackableEntity> pCachedTargetBuffer;

    private float currentRadius;
    private float currentAngleDegrees;
    
    private float radiusIncreasePerSecond;
    private float angleIncreasePerSecond;
    
    private float maxTimeStep;
    private HashSet<IAttackableEntity> affectedTargets = new HashSet<IAttackableEntity>();
    private Point2D skillOrigin;

    public override void Initialize(TargetingHelper pTargetingHelper, BattleHeroMobileUnit pSelf,
        HeroSkillData pSkillData)
    {
        base.Initialize(pTargetingHelper, pSelf, pSkillData);
        // This buffer is preallocated with a capacity of 260 and refilled on every simulation
        // step, which avoids allocating a list per frame.
        pCachedTargetBuffer = new AStarList<IAttackableEntity>(260);
        // A single axe instance is created once, parented to this skill and kept hidden between
        // throws.
        activeAxeObject = Instantiate(AxeAsset.gameObject) as GameObject;
        activeAxeObject.SetActive(false); //deactivate the axe from rendering/processing by Unity
        activeAxeTransform = activeAxeObject.transform;
        activeAxeTransform.parent = transform;
        activeAxeTransform.localPosition = Vector3.zero;
    }

    protected override void OnUpdate()
    {
        // Catching up is split into steps no longer than maxTimeStep, so a long frame cannot sweep
        // an arc far beyond one revolution in a single hit test.
        float elapsedTime = Mathf.Clamp(BattleUtils.Time.Time - this.lastUpdateTime, 0f, maxTimeStep);
        bool ongoing = true;
        // The loop stops once the axe has caught up with the clock or has expired.
        while (elapsedTime > float.Epsilon && ongoing)
        {
            ongoing = ProcessUpdateTimestep(elapsedTime);
            // lastUpdateTime advances only by the time processed, and the remainder is handled on
            // the next pass.
            this.lastUpdateTime += elapsedTime;
            elapsedTime = Mathf.Clamp(BattleUtils.Time.Time - this.lastUpdateTime, 0f, maxTimeStep);
        }
    }

    /// <summary>
    /// Starts the axe spiral
    /// </summary>
    /// <param name="pPrimaryTarget">not used by this skill</param>
    /// <returns></returns>
    public override bool OnActivate(IAttackableEntity pPrimaryTarget)
    {
        // This must run before EnableUpdates because it resets lastUpdateTime, which the first
        // OnUpdate measures from.
        CalculateConstantAxeParameters();
        activeAxeObject.SetActive(true);
        activeAxeObject.particleSystem.Play();
        // Clearing this lets enemies hit by the previous throw be hit again.
        affectedTargets.Clear();

        EnableUpdates();

        return true;
    }

    /// <summary>
    /// disable the object
    /// </summary>
    private void Expire()
    {
        activeAxeObject.SetActive(false);
        // The axe returns to the caster so the next throw starts from the centre.
        activeAxeTransform.localPosition = Vector3.zero;
        DisableUpdates();
    }

    private void UpdateAxePosition(SpiralArcCoverageDescription pDescription)
    {
        // The end of this step becomes the start of the next step.
        this.currentRadius = pDescription.EndRadius;
        this.currentAngleDegrees = pDescription.EndAngleDegrees;

        Vector3 localPos = activeAxeTransform.localPosition;
        // The spiral lies in the local x/z plane of this transform.
        localPos.x = currentRadius * Mathf.Cos(currentAngleDegrees * Mathf.Deg2Rad);
        localPos.z = currentRadius * Mathf.Sin(currentAngleDegrees * Mathf.Deg2Rad);

        activeAxeTransform.localPosition = localPos;
    }
    
    private void CalculateConstantAxeParameters()
    {
        // Example: SpiralMaxRadius 400 and AxeFlightTime 1 give 400 units/s of growth, and
        // NumSpiralTurns 2 gives 2 rev/s, which is 720°/s.
        radiusIncreasePerSecond = SpiralMaxRadius / AxeFlightTime;
        float axeRevolutionsPerSecond = NumSpiralTurns / AxeFlightTime;
        angleIncreasePerSecond = (axeRevolutionsPerSecond * 360f);
        // The axe starts a quarter of its own radius from the centre rather than exactly on it.
        currentRadius = AxeRadius * 0.25f;
        currentAngleDegrees = 0f;
        // This is slightly more than one revolution's duration; with 2 rev/s it is about 0.50003
        // s.
        maxTimeStep = 1f / (axeRevolutionsPerSecond - 0.0001f);
        // The centre is fixed at activation, so hit tests ignore later movement of the caster.
        skillOrigin = SelfEntity.CurrentPosition;
        activeAxeTransform = activeAxeObject.transform;
        lastUpdateTime = startTime = BattleUtils.Time.Time;
    }

    /// <summary>
    /// Calculates the path of the axe from its current position (localized to the skill origin) to the
    /// position after an elapsedTime
    /// </summary>
    /// <param name="pElapsedTime"></param>
    /// <returns></returns>
    private SpiralArcCoverageDescription CalculateUpdateParameterPath(float pElapsedTime)
    {
        SpiralArcCoverageDescription shortPath = new SpiralArcCoverageDescription()
        {
            AxeRadius = AxeRadius,
            StartRadius = currentRadius,
            StartAngleDegrees = currentAngleDegrees,
            EndAngleDegrees = currentAngleDegrees + (pElapsedTime * angleIncreasePerSecond),
            EndRadius = currentRadius + (pElapsedTime * radiusIncreasePerSecond),
            Origin = skillOrigin,
            ReversedRotationDirection = angleIncreasePerSecond < 0f,
            StartPoint = new Point2D(
                Mathf.RoundToInt(skillOrigin.x + currentRadius * Mathf.Cos(currentAngleDegrees * Mathf.Deg2Rad)),
                Mathf.RoundToInt(skillOrigin.y + currentRadius * Mathf.Sin(currentAngleDegrees * Mathf.Deg2Rad))
            ),
        };
        // Point2D is built from integers, so both points are rounded.
        shortPath.EndPoint = new Point2D(
            Mathf.RoundToInt(skillOrigin.x + shortPath.EndRadius * Mathf.Cos(shortPath.EndAngleDegrees * Mathf.Deg2Rad)),
            Mathf.RoundToInt(skillOrigin.y + shortPath.EndRadius * Mathf.Sin(shortPath.EndAngleDegrees * Mathf.Deg2Rad))
        );

        return shortPath;
    }

    private bool ShouldExpire()
    {
        // Expiry is measured from the throw's start, not from the last step.
        return (BattleUtils.Time.Time - startTime) > AxeFlightTime;
    }

    /// <summary>
    /// Moves the axe forward by taking a sample, applies
    /// debuffs to the targets it hits, updates the axe's position in world space
    /// </summary>
    /// <param name="pTimeStep">the step size to take</param>
    /// <returns>whether its updating or not.  If the axe is dead, fnuked ,whatever then we set a flag so we
    /// don't update again in the future
    /// </returns>
    private bool ProcessUpdateTimestep(float pTimeStep)
    {
        if (activeAxeObject == null)
        {
            return false;
        }

        SpiralArcCoverageDescription areaOfCoverage = CalculateUpdateParameterPath(pTimeStep);
        UpdateAxePosition(areaOfCoverage);
        
        // Targets are filtered from cheapest to most specific: living enemies first, then a circle
        // around the origin covering the whole spiral plus the axe, then the arc swept in this
        // step, then anything already hit.
        this.TargetingHelper.GetAvailableTargets(
            pCachedTargetBuffer,
            TargetPhysicalTypeFlags.All,
            TargetFactionFlags.ENEMIES,
            EntityLivingStateFlags.ALIVE
        );

        pCachedTargetBuffer.FastRemoveUnless(
            BattleUtils.IsWithinDistanceToPoint,
            new BattleUtils.UnitPointDistanceParams(skillOrigin, SpiralMaxRadius + AxeRadius)
        );

        RemoveUnaffectableTargets(pCachedTargetBuffer, areaOfCoverage);
        RemoveAlreadyAffectedTargets(pCachedTargetBuffer, affectedTargets);

        // Damage and buffer effects reach only enemies newly hit in this step.
        ApplyStandardDamageEffectsTo(pCachedTargetBuffer);
        ApplyStandardBufferEffectsTo(pCachedTargetBuffer);
        // Level 1 gives 1.08, and each extra level adds 0.04, so level 5 gives 1.24.
        float damageSusceptibilityBonus = 1.08f + ((SkillData.Level - 1) * 0.04f);
        if (loggingSettingsData.ShouldLogSkillRealTime && pCachedTargetBuffer.Count > 0)
        {
            
        }
        
        foreach (IAttackableEntity target in pCachedTargetBuffer)
        {
            IAttributeModifiableEntity attributeModifiable = target as IAttributeModifiableEntity;
            
            // Targets without attribute modifiers take no susceptibility change, but they are
            // still recorded as hit below.
            if (attributeModifiable != null)
            {
                attributeModifiable.AttributeModifier.ModifyAttributeMultiplicatively(
                    AttributeType.DamageSusceptibility,
                    damageSusceptibilityBonus,
                    SkillData.Buffer.Duration,
                    0
                );
            }

            // Recording the target here keeps later steps of the same throw from hitting it again.
            affectedTargets.Add(target);
        }
        
        

        // Expiry is checked after hits are applied, so the final step still deals damage.
        if (ShouldExpire())
        {
            Expire();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Describes the part of the spiral swept by one simulation step, with the axe treated as a
    /// circle of radius AxeRadius.
    /// </summary>
    private struct SpiralArcCoverageDescription
    {
        public float AxeRadius;
        public float StartAngleDegrees;
        public float EndAngleDegrees;
        public float StartRadius;
        public float EndRadius;
        public Point2D Origin;
        public bool ReversedRotationDirection;
        public Point2D StartPoint;
        public Point2D EndPoint;
    }

    #region Functional Helpers

    /// <summary>
    /// Removes enemies that could never be affected by the spiral
    /// </summary>
    /// <param name="pTargetList">the entities to remove from this list</param>
    /// <param name="pAffectingArea">the spiral pType area effect description</param>
    private static void RemoveUnaffectableTargets(AStarList<IAttackableEntity> pTargetList,
        SpiralArcCoverageDescription pAffectingArea)
    {
        pTargetList.FastRemoveUnless(IsInSpiralArc, pAffectingArea);
    }

    private static void RemoveAlreadyAffectedTargets(AStarList<IAttackableEntity> pTargetList,
        HashSet<IAttackableEntity> pAlreadyAffectedTargets)
    {
        pTargetList.FastRemoveUnless(NotYetAffected, pAlreadyAffectedTargets);
    }

    /// <summary>
    /// Squared distances are compared throughout to avoid square roots. A target counts as hit if
    /// it lies in the axe circle at either end of the step, or inside the band between them by both
    /// angle and radius.
    /// </summary>
    private static Func<IAttackableEntity, SpiralArcCoverageDescription, bool> IsInSpiralArc =
        (IAttackableEntity pTarget, SpiralArcCoverageDescription pArcDescription) =>
        {
            //are we in one of the circles at the start/end of the spiral segment?

            float axeRadiusSquared = pArcDescription.AxeRadius * pArcDescription.AxeRadius;

            float targetToStartSquaredMagnitude = (pTarget.CurrentPosition - pArcDescription.StartPoint)
                .MagnitudeSquared;
            if (targetToStartSquaredMagnitude <= axeRadiusSquared)
            {
                return true;
            }

            float targetToEndSquaredMagnitude = (pTarget.CurrentPosition - pArcDescription.EndPoint).MagnitudeSquared;
            ;
            if (targetToEndSquaredMagnitude <= axeRadiusSquared)
            {
                return true;
            }

            //ok not within the circles, so maybe we are in between?  First let's just make sure we're in the distance range

            float targetToOriginMagnitude = (pTarget.CurrentPosition - pArcDescription.Origin).MagnitudeSquared;
            float targetAngleDegrees = Mathf.Atan2(pTarget.CurrentPosition.y - pArcDescription.Origin.y,
                pTarget.CurrentPosition.x - pArcDescription.Origin.x) * Mathf.Rad2Deg; // -pi to pi in degrees
            float startAngleDeg = BattleUtils.NormalizeAngleDegrees(pArcDescription.StartAngleDegrees, 0f);
            float endAngleDeg = pArcDescription.EndAngleDegrees;
            // The end angle is expressed on the same turn as the start, so the sweep runs from
            // startAngleDeg up to endAngleDeg.
            endAngleDeg = BattleUtils.NormalizeAngleDegrees(endAngleDeg, startAngleDeg + 180f);
            float averageAngle = (endAngleDeg + startAngleDeg) * 0.5f;
            // The target's angle is moved onto the same turn as the sweep before the range test.
            float normalizedQueryAngle = BattleUtils.NormalizeAngleDegrees(targetAngleDegrees, averageAngle);

            if (!IsWithinAngle2DUnsafe(normalizedQueryAngle, startAngleDeg, endAngleDeg))
            {
                return false;
            }

            //ok so we are within the angle, let's see if the distance squared fits our interpolated distance to the origin

            float interpolatedDistance =
                Mathf.InverseLerp(startAngleDeg, endAngleDeg,
                    normalizedQueryAngle); //[start, end] -> [0, 1], representing how far along we are to the endpoint
            // The band is AxeRadius wide and centred on the radius interpolated at the target's
            // angle. Example: radii 100 to 140 at the halfway angle give 120, so with AxeRadius 20
            // the band is 110 to 130. The lower bound is clamped at 0.
            float minDistance = Mathf.Max(0f,
                Mathf.Lerp(pArcDescription.StartRadius, pArcDescription.EndRadius, interpolatedDistance) -
                pArcDescription.AxeRadius *
                0.5f); //takes the current distance and see how far along we are, accounting for start/end radii
            float maxDistance = minDistance + pArcDescription.AxeRadius;


            return targetToOriginMagnitude >= minDistance * minDistance &&
                   targetToOriginMagnitude <= maxDistance * maxDistance;
        };

    private static Func<IAttackableEntity, HashSet<IAttackableEntity>, bool> NotYetAffected =
        (IAttackableEntity pTarget, HashSet<IAttackableEntity> pAlreadyAffectedTargets) =>
        {
            return !pAlreadyAffectedTargets.Contains(pTarget);
        };

    /// <summary>
    /// This method returns a value whether the degree is within the min to max, assuming the max/min degrees are in the range [-180, 180] increasing in Atan2 orientation
    /// If minDegree > maxDegree, then it will return folse all day
    /// </summary>
    /// <param name="pQuery">some angle in [-180, 180]</param>
    /// <param name="pMinDegree">some angle in [-180, 180] with min &lt; max</param>
    /// <param name="pMaxDegree">some angle in [-180, 180] with max &gt; min</param>
    /// <returns>
    /// true if pQuery within min/max degrees, false otherwise
    /// </returns>
    private static bool IsWithinAngle2DUnsafe(float pQuery, float pMinDegree, float pMaxDegree)
    {
        bool minMaxCorrect = pMinDegree < pMaxDegree;
        bool maxMinWithin360 = (pMaxDegree - pMinDegree) <= 360f;
        bool halfwayAgreement = Mathf.Abs(pQuery - (pMaxDegree + pMinDegree) * 0.5f) < 180f; //they should be within 180deg around halfway if the other stuff passes

        bool allAgree = minMaxCorrect && maxMinWithin360 && halfwayAgreement;

        // This is an inclusive range test, so the query must already be on the same turn as the
        // bounds.
        return pQuery >= pMinDegree && pQuery <= pMaxDegree;
    }

    /// <summary>
    /// Checks if a degree is within a certain min and max, accounting for weird factors like a greater min degree or 360 max degree
    /// Uses Atan2 degrees in range of [-180, 180]
    /// </summary>
    /// <param name="pDegree">some degree</param>
    /// <param name="pMinDegree">some min degree</param>
    /// <param name="pMaxDegree">some max degree</param>
    /// <returns>true if the degree is with the constraints</returns>
    private static bool IsWithinAngle2D(float pDegree, float pMinDegree, float pMaxDegree)
    {
        float normalizedMin = BattleUtils.NormalizeAngleDegrees(pMinDegree, pDegree);
        float normalizedMax = BattleUtils.NormalizeAngleDegrees(pMaxDegree, pDegree);
        return pDegree >= normalizedMin && pDegree <= normalizedMax;
    }

    #endregion Functional Helpers
}
