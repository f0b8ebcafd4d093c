/*
 * Defines the damage value passed from attackers to targets and the mediators that deliver it. A
 * Damage carries a base amount plus its source, attack type, damage type and attacker, and
 * GetAmount scales the base by defense type and an absorption factor. The factory picks a mediator
 * for each attacker. With no projectile asset, damage lands at once through the base class;
 * otherwise a pooled projectile is fired and damage is applied from its hit callback. The tower
 * mediator can instead spread damage over nearby units around the impact tile.
 */
namespace JALVEDOR.ZenriTia.Battle {
    using System.Collections.Generic;

    using UnityEngine;

    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.ZenriTia.Buildings;

    using JALVEDOR.Util;

    public struct Damage {
        public Damage(float basicDamage, DamageSourceCategory pDealer, AttackType attackType,
                      DamageType pDamageType, IAttackerEntity attackerUnit = null) {
            this.BasicAttackDamage = basicDamage;
            this.DamageDealer = pDealer;
            this.DamageType = pDamageType;
            this.TypeOfAttack = attackType;
            this.AttackerEntity = attackerUnit;
        }

        /// <summary>
        /// Copies every field from the template and then replaces only the base amount, so source,
        /// types and attacker carry over.
        /// </summary>
        public Damage(float damageAmount, Damage template) {
            this = template;
            this.BasicAttackDamage = damageAmount;
        }

        public DamageSourceCategory DamageDealer { get; private set; }

        public DamageType DamageType { get; private set; }

        public IAttackerEntity AttackerEntity { get; private set; }

        public float BasicAttackDamage { get; private set; }

        public AttackType TypeOfAttack { get; private set; }


        // utility functions

        public float GetAmount(DefenseType defType, float pAbsorption) {
            // Base times the attack/defense coefficient times absorption: a base of 100 with
            // coefficient 1.5 and absorption 0.8 gives 120.
            float coefficient = BattleUtils.GetDamageCoefficient(TypeOfAttack, defType);
            return this.BasicAttackDamage * coefficient * pAbsorption;
        }

        public override string ToString() {
            return string.Format("[Damage: basicAttackDamage={0}, DamageDealer={1}]", BasicAttackDamage, DamageDealer);
        }

        private float DriftValue(float attackerMight, float defenderMight, float attackHerosMight, float defenderHerosMight) {
            // The upward spread grows with the attacker's might lead and hero might lead, starting
            // from 0.1; both bounds are clamped at 0.
            float driftMax = (attackerMight - defenderMight) / 50000f + (attackHerosMight - defenderHerosMight) / 60000f + 0.1f;
            driftMax = Mathf.Max(0, driftMax);

            // A hero might lead shrinks the downward spread. A lead of 450 with equal unit might
            // gives driftMin 0 and driftMax 0.1075, so drift falls between 1.0 and 1.1075.
            float driftMin = 0.1f - (attackHerosMight - defenderHerosMight) / 4500f;
            driftMin = Mathf.Max(0, driftMin);

            // The result is 1 plus a random value between -driftMin and driftMax; with all mights
            // equal both bounds are 0.1, so drift falls between 0.9 and 1.1.
            float drift = (1.0f + UnityEngine.Random.Range(0.0f, driftMax + driftMin) - driftMin);
            return drift;
        }

        public bool IsRegularDamage() {
            bool isRegularDamage = false;

            // True for the eight listed types; any other DamageType falls to default and reports
            // false.
            switch (this.DamageType) {
            case DamageType.Impact:
            case DamageType.Knife:
            case DamageType.Gun:
            case DamageType.MachineGun:
            case DamageType.Shotgun:
            case DamageType.Fire:
            case DamageType.Explosion:
            case DamageType.Chemical:
                isRegularDamage = true;
                break;
            default:
                break;
            }

            return isRegularDamage;
        }
    }









    /// <summary>
    /// This abstraction represents a way to hit a target used by
    /// the desired mobile unit.
    /// 
    /// This base class is the default implementation of DamageMediator,
    /// which does no transition and instantly applies damage.
    /// </summary>
    public class DamageMediator {


        /// <summary>
        /// This method does the actual damage inflicting to the target.
        /// </summary>
        public virtual void HitTarget(IAttackableEntity pTarget, Damage pDamage) {
            pTarget.ReceiveDamage(pDamage);
        }

        public virtual void Dispose() {
            // void implementation
        }
    }














    public class DamageMediatorFactory {
        private JALVEDOR.Util.JalvedorBehaviourUpdateGroup projectileUpdater;

        public DamageMediatorFactory(JALVEDOR.Util.JalvedorBehaviourUpdateGroup pProjectileUpdater) {
            projectileUpdater = pProjectileUpdater;
        }

        /// <summary>
        /// Used as the pool's factory for new projectile entities, and each one is given the shared
        /// projectile update group passed to the constructor.
        /// </summary>
        public AbstractProjectileEntity CreateGenericProjectileEntity(GameObject pProjectileObject) {
            AbstractProjectileEntity newProjectileEntity;

            newProjectileEntity = new GenericProjectileEntity(pProjectileObject, projectileUpdater);

            return newProjectileEntity;
        }

        /// <summary>
        /// This method analyzes the Battle Data of the unit to create
        /// the most appropiate DamageMediator
        /// </summary>
        public DamageMediator GetMediator(BattleSoldierMobileUnit pSoldierUnit) {
            // A null or empty asset means no projectile, so damage is applied instantly. Otherwise
            // a pool shared per asset string is fetched or created, and
            // CreateGenericProjectileEntity builds its entities.
            if (string.IsNullOrEmpty(pSoldierUnit.SoldierData.ProjectileAsset)) {
                return GetInstantDamageMediator();
            } else {
                string projectileAssetString = pSoldierUnit.SoldierData.ProjectileAsset;

                ProjectilePool projectilePool = ProjectilePoolManager.Instance.GetCreateProjectilePool(projectileAssetString, CreateGenericProjectileEntity);
                MobileUnitProjectileDamageMediator mediator = new MobileUnitProjectileDamageMediator(pSoldierUnit, projectilePool);
                return mediator;
            }
        }

        public DamageMediator GetMediator(BattleTowerBuildingEntity pTowerEntity) {
            // Expects ProjectileAsset to be non-null, since Length is read directly; without an
            // asset the plain mediator applies damage at once and no splash takes place.
            if (pTowerEntity.TowerLevelData.ProjectileAsset.Length > 0) {
                ProjectilePool projectilePool = ProjectilePoolManager.Instance.GetCreateProjectilePool(pTowerEntity.TowerLevelData.ProjectileAsset, CreateGenericProjectileEntity);
                TowerProjectileDamageMediator mediator = new TowerProjectileDamageMediator(pTowerEntity, projectilePool);
                return mediator;
            } else {
                return new DamageMediator();    // Do not enable splash damage if there are no bullets.
            }
        }

        public DamageMediator GetMediator(BattleHeroMobileUnit pHeroUnit) {
            // Same choice as the soldier overload, driven by the hero data's projectile asset.
            if (string.IsNullOrEmpty(pHeroUnit.HeroData.ProjectileAsset)) {
                return GetInstantDamageMediator();
            } else {
                ProjectilePool projectilePool = ProjectilePoolManager.Instance.GetCreateProjectilePool(pHeroUnit.HeroData.ProjectileAsset, CreateGenericProjectileEntity);
                MobileUnitProjectileDamageMediator mediator = new MobileUnitProjectileDamageMediator(pHeroUnit, projectilePool);
                return mediator;
            }
        }

        private DamageMediator GetInstantDamageMediator() {
            return new DamageMediator();
        }
    }















    /// <summary>
    /// This class logically associates the projectile sprite with a 
    /// projectile entity.
    /// Each mediator has a different ProjectilePool for each type of
    /// projectile
    /// </summary>
    public class MobileUnitProjectileDamageMediator : DamageMediator {
        private ProjectilePool projectilePool;
        /// <summary>
        /// Flips after each shot taken from a left or right rocket bone, so paired weapons
        /// alternate.
        /// </summary>
        private bool twoWeaponRotationCounter;

        public MobileUnitProjectileDamageMediator(AbstractBattleMobileUnit pAttacker, ProjectilePool pProjectilePool) {
            this.Unit = pAttacker;
            this.projectilePool = pProjectilePool;
        }

        public AbstractBattleMobileUnit Unit { get; private set; }


        /// <summary>
        /// Target and damage are kept in fields because the hit callback only receives the flyer;
        /// each HitTarget overwrites them, so a callback applies whatever the latest call stored.
        /// </summary>
        private IAttackableEntity targetEntity;
        private Damage damagePayload;
        private void ApplySingleTargetDamage(AbstractProjectileFlyer pProjectileFlyer) {
            targetEntity.ReceiveDamage(damagePayload);
        }


        /// <summary>
        /// This method does the actual damage inflicting to the target.
        /// </summary>
        public override void HitTarget(IAttackableEntity pTarget, Damage pDamage) {
            this.targetEntity = pTarget;
            this.damagePayload = pDamage;

            AbstractProjectileEntity projectileEntity = projectilePool.GetProjectileEntity();
            Transform targetTransform = BattleUtils.GetTransform(pTarget);
            Transform projectileStartTransform = GetWeaponTipTransform();
            // Damage is not applied here; the passed callback ApplySingleTargetDamage applies it
            // later from the flyer.
            projectileEntity.FireProjectile(projectileStartTransform.position, projectileStartTransform.forward, targetTransform.position,
                                            ApplySingleTargetDamage, targetTransform);
        }

        private Transform GetWeaponTipTransform() {
            // Fallback chain: a single RocketFront bone, then alternating RocketFrontL and
            // RocketFrontR, then GunTip, then the unit's own scene object transform. With the flag
            // starting false, the first shot uses R and flips the flag, and the next uses L.
            Transform transform = this.Unit.MeshAnimator.GetParticleBone("RocketFront");
            if (transform == null) {
                transform = this.twoWeaponRotationCounter ? this.Unit.MeshAnimator.GetParticleBone("RocketFrontL") : this.Unit.MeshAnimator.GetParticleBone("RocketFrontR");
                if (transform != null) {
                    this.twoWeaponRotationCounter = !this.twoWeaponRotationCounter;
                }
            }

            transform = (transform == null) ? this.Unit.MeshAnimator.GetParticleBone("GunTip") : transform;
            transform = (transform == null) ? this.Unit.SceneObject.transform : transform;

            return transform;
        }
    }














    /// <summary>
    /// This class logically associates the projectile sprite with a 
    /// projectile entity.
    /// Each mediator has a different ProjectilePool for each type of
    /// projectile
    /// </summary>
    public class TowerProjectileDamageMediator : DamageMediator {
        private ProjectilePool projectilePool;
        /// <summary>
        /// Initial capacity of the reused splash target list, so gathering up to 300 nearby units
        /// needs no regrowth.
        /// </summary>
        private const int MAX_ENEMY_COUNT = 300;

        public TowerProjectileDamageMediator(BattleTowerBuildingEntity pAttacker, ProjectilePool pProjectilePool) {
            this.BuildingEntity = pAttacker;
            this.projectilePool = pProjectilePool;

            this.unitManager = pAttacker.mobileUnitManager;
        }

        public BattleTowerBuildingEntity BuildingEntity { get; private set; }


        /// <summary>
        /// Must run once the building has a scene object and before firing, since it finds the
        /// effects player and gun tips. Without it no muzzle flash plays and shots start from the
        /// building's transform.
        /// </summary>
        public void OnBuildingEntitySetSceneObject() {
            this.particleEffectsPlayer = BuildingEntity.SceneObject.GetComponent<TowerBuildingEffectsPlayer>();
            this.InitializeGuntipReferences();
        }


        private Damage projectileDamage;
        private IAttackableEntity projectileFocusTarget;
        private List<AbstractBattleMobileUnit> damageTargetList = new List<AbstractBattleMobileUnit>(MAX_ENEMY_COUNT);
        private BattleMobileUnitManager unitManager;
        private IGunTip[] gunTips;
        private TowerBuildingEffectsPlayer particleEffectsPlayer;

        private void ApplyProjectileSplashDamage(AbstractProjectileFlyer pFlyer) {
            // Splash is centred on the tile under the flyer when the callback runs, not on the
            // original target.
            Point2D tilePosition = GridUtil.WorldPointToTileCoord(pFlyer.transform.position, this.unitManager.BattleController.GroundGrid);
            int splashUnitCount = this.BuildingEntity.TowerLevelData.AOENumber;
            int splashRadius = this.BuildingEntity.ProjectileSplashRadius;

            // The list is shared across impacts and cleared first so units from an earlier impact
            // do not carry over.
            this.damageTargetList.Clear();

            this.unitManager.GetAttackersOnRange(tilePosition, splashRadius, this.damageTargetList);
            BattleUtils.SortUnitsByDistance<AbstractBattleMobileUnit> distComparer =
                new BattleUtils.SortUnitsByDistance<AbstractBattleMobileUnit>(tilePosition);
            // Sorted nearest first so that the AOENumber cap, applied next, favours the closest
            // units.
            this.damageTargetList.Sort(distComparer);


            UnitType affectableOwnerTypes = (UnitType)this.BuildingEntity.TowerLevelData.AttackTarget;
            // The sorted list, the AOENumber cap and the tower's AttackTarget value as a UnitType
            // are handed over, and the lambda applies the stored damage to each unit chosen.
            BattleUtils.AffectFirstMatchingTargets(this.damageTargetList, splashUnitCount, affectableOwnerTypes,
                                                   (AbstractBattleMobileUnit x) => { x.ReceiveDamage(this.projectileDamage);});
        }

        private void ApplyProjectileSingleDamage(AbstractProjectileFlyer pFlyer) {
            this.projectileFocusTarget.ReceiveDamage(this.projectileDamage);
        }

        public AbstractProjectileFlyer GetSampleProjectileFlyer() {
            return this.projectilePool.GetSampleProjectileFlyer();
        }

        public override void HitTarget(IAttackableEntity pEntity, Damage pDamage) {
            projectileDamage = pDamage;
            projectileFocusTarget = pEntity;

            GenericProjectileEntity projectileEntity = projectilePool.GetProjectileEntity() as GenericProjectileEntity;

            Transform targetTransform = null;
            targetTransform = BattleUtils.GetVisuallyCorrectUnitTransform(pEntity as AbstractBattleMobileUnit);

            Transform projectileOriginTransform = DetermineProjectileOriginTransform(this.gunTips);
            // When no gun tip is aimed, shots start from the building's own transform.
            if (projectileOriginTransform == null) {
                projectileOriginTransform = BuildingEntity.SceneObject.transform;
            }
            Vector3 projectileOrigin = this.DetermineProjectileOrigin(projectileOriginTransform);

            Vector3 projectileOriginDirection;
            if (projectileOriginTransform != null) {
                projectileOriginDirection = projectileOriginTransform.forward;
            } else {
                projectileOriginDirection = (targetTransform.position - projectileOrigin).normalized;
            }

            // TargetCenteredSplash uses the splash callback and IndividualProjectiles the
            // single-target callback; any other AOEType fires no projectile.
            if (BuildingEntity.TowerLevelData.AOEType == AOEType.TargetCenteredSplash) {
                projectileEntity.FireProjectile(projectileOrigin, projectileOriginDirection, targetTransform.position, ApplyProjectileSplashDamage, targetTransform);
            } else if (BuildingEntity.TowerLevelData.AOEType == AOEType.IndividualProjectiles) {
                projectileEntity.FireProjectile(projectileOrigin, projectileOriginDirection, targetTransform.position, ApplyProjectileSingleDamage, targetTransform);
            }

            if (this.particleEffectsPlayer != null) {
                // The flash uses the same origin as the projectile and the origin transform's
                // rotation.
                this.particleEffectsPlayer.OnTowerAttackPlayMuzzleFlash(projectileOrigin, projectileOriginTransform.rotation);
            }
        }

        private void InitializeGuntipReferences() {
            ITurretedAimer turretedAimer = this.BuildingEntity.TurretAimer;
            if (turretedAimer != null) {
                this.gunTips = turretedAimer.GetTurrets();
            }
        }

        /// <summary>
        /// Returns the launch transform of the first aimed gun tip in array order, or null when the
        /// array is null, empty or has no aimed tip.
        /// </summary>
        private static Transform DetermineProjectileOriginTransform(IGunTip[] pGunTips) {
            Transform projectileOriginTransform = null;
            if (pGunTips != null && pGunTips.Length > 0) {
                foreach (IGunTip gunTip in pGunTips) {
                    if (gunTip.IsAimed) {
                        projectileOriginTransform = gunTip.ProjectileLaunchTransform;
                        break;
                    }
                }
            }

            return projectileOriginTransform;
        }

        private Vector3 DetermineProjectileOrigin(Transform pProjectileOriginTransform) {
            Vector3 projectileOrigin;
            if (pProjectileOriginTransform != null) {
                projectileOrigin = pProjectileOriginTransform.position;
            } else {
                // Without a transform, the origin is one unit above the building's position.
                projectileOrigin = BuildingEntity.SceneObject.transform.position + Vector3.up * 1f;
            }

            return projectileOrigin;
        }

        public override void Dispose() {
        }
    }
}
