/*
 * Abstract battle unit for soldiers, built from the SoldierData entry of its soldier type and the
 * LevelData entry of its level. Construction sets health, movement speed and an attribute modifier
 * collection from that data; the collection supplies modified attack power, damage absorption and
 * attack interval, and Update advances it after the base update. Attacks go through a
 * DamageMediator from the controller's factory. Incoming damage is reduced, applied unless that
 * side is invincible in battle settings, and mirrored into shared battle data keyed by
 * UniqueUnitId. On death a per-unit material with a scan shader replaces the unit's materials, and
 * Dispose destroys it along with the mediator.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Asset;
using System;

namespace JALVEDOR.ZenriTia.Battle
{
    public abstract class BattleSoldierMobileUnit : AbstractBattleMobileUnit
    {
        /// <summary>
        /// Read once from the DataCenter battle settings; only the invincibility flags are used
        /// here.
        /// </summary>
        private BattleSettingsData battleSettingsData;

        private DamageMediator damageMediator;

        #region Death effect

        /// <summary>
        /// Static, so the shader and gradient texture are loaded by the first soldier constructed
        /// and shared by all later ones.
        /// </summary>
        protected static Shader deathShader;
        protected static Texture2D deathTexture;
        /// <summary>
        /// Per-unit material created on death and destroyed in Dispose.
        /// </summary>
        private Material deathMaterial;

        #endregion

        /// <summary>
        /// Built from the soldier and level data; holds the timed attribute modifications and is
        /// advanced in Update.
        /// </summary>
        private readonly AttributeModifierCollection genericAttributeModifier;

        public BattleSoldierMobileUnit(BattleController pController, GameObject pSceneObject, Grid pGroundGrid, int pSoldierType, int pLevel, bool pIsPlayer) : base(pSceneObject, pGroundGrid)
        {
            // Level must be set before SoldierLevelData is read below, since that indexes
            // LevelData[Level - 1].
            Level = pLevel;
            IsPlayer = pIsPlayer;
            BattleController = pController;

            SoldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierType);

            genericAttributeModifier = new AttributeModifierCollection(new SoldierAtributeProvider(SoldierData, SoldierLevelData));
            InitializeAttributeModifierCallback();

            CurrentHealth = (int)SoldierLevelData.HP;
            MaxHealth = (int)SoldierLevelData.HP;

            PathFollower.Speed = (int)SoldierData.Move_Speed * MOVING_SPEED_MULTIPLIER;
            PathFollower.RotationSpeed = (int)SoldierData.Move_Speed * ROTATION_SPEED_MULTIPLIER;

            // Obtained per unit and disposed in Dispose.
            damageMediator = BattleController.DamageMediatorFactory.GetMediator(this);

            if (deathShader == null)
            {
                deathShader = Shader.Find("Custom/CC_UnitDeathScan");
                deathTexture = Resources.Load<Texture2D>("Textures/smooth_gradients");
            }

            DataContainer<BattleSettingsData> settingsData = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = settingsData.Data;

            // The field initializer has already created the list; it is refilled with the scene
            // object's SubtargetTrackingUnitPart components, which OnUnitKilled hands the death
            // material.
            dynamicParts.Clear();
            pSceneObject.GetComponents(dynamicParts);
        }

        #region Properties

        public abstract int ArmyCampBaseId { get; }

        public SoldierData SoldierData { get; private set; }
        public SoldierLevelData SoldierLevelData
        {
            // Levels count from 1: level 1 reads index 0, while level 0 or a level past the table
            // size throws.
            get { return SoldierData.LevelData[Level - 1]; }
        }

        public override float BaseMaxHealth
        {
            get { return (int)SoldierLevelData.HP; }
        }

        public override bool IsPlayer { get; protected set; }

        public override UnitType MoveType
        {
            get { return (SoldierData.Move_Type); }
        }

        public override UnitType AttackTargetType
        {
            get { return (SoldierData.Attack_Target); }
        }

        public override AttackType AttackType
        {
            get { return (SoldierData.Attack_Type); }
        }

        public override DefenseType DefenseType
        {
            get { return (SoldierData.Defense_Type); }
        }

        public override WeaponFireSync WeaponSync
        {
            get { return (SoldierData.WeaponSynchronization); }
        }

        public override float AttackPower { get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackingPower); } }
        /// <summary>
        /// Reads the DamageSusceptibility attribute; ReceiveDamage passes it to Damage.GetAmount.
        /// </summary>
        public override float DamageAbsorption { get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.DamageSusceptibility); } }
        /// <summary>
        /// Scales the stored value by 0.001, so 1500 becomes 1.5.
        /// </summary>
        public override float AttackInterval { get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackInterval) * 0.001f; } }
        public override IAttributeModifier AttributeModifier { get { return genericAttributeModifier; } }

        #endregion

        protected override void InitializeAttributeModifierCallback()
        {
            base.InitializeAttributeModifierCallback();

            genericAttributeModifier.AttributeModificationApplied += AttributeModificationAppliedEventHandler;
            genericAttributeModifier.AttributeModificationExpired += AttributeModificationExpiredEventHandler;
        }

        #region Methods

        public override void Dispose()
        {
            // The follower is stopped and cleared before base.Dispose runs.
            if (pathFollower != null)
            {
                pathFollower.Stop();
                pathFollower = null;
            }

            if (deathMaterial != null)
                GameObject.Destroy(deathMaterial);

            damageMediator.Dispose();
            base.Dispose();
        }

        public override void Update()
        {
            base.Update();
            genericAttributeModifier.Update();
        }

        public override void UpdateSharedData()
        {
            // The first call creates the entry keyed by UniqueUnitId and later calls only refresh
            // the health values; either way the container's ScheduledNotificationRequested flag is
            // raised.
            if (battleSharedData.SoldierData.ContainsKey(UniqueUnitId))
            {
                SoldierSharedBattleData data = battleSharedData.SoldierData[UniqueUnitId];
                data.MaxHealth = MaxHealth;
                data.Health = CurrentHealth;
            }
            else
            {
                SoldierSharedBattleData data = new SoldierSharedBattleData(SoldierData.Id, CurrentHealth, MaxHealth, SceneObject.transform, !IsDefender, IsPlayer);
                battleSharedData.SoldierData[UniqueUnitId] = data;
            }
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }

        #region States

        public override void HitTarget(IAttackableEntity pEntity)
        {
            // Uses the modified AttackPower, so active attribute modifications change outgoing
            // damage.
            Damage damage = new Damage(AttackPower, DamageSourceCategory.Soldier, AttackType, SoldierData.Damage_Type, this);
            damageMediator.HitTarget(pEntity, damage);
            Logger.LogAttack(pEntity, damage);
        }

        private bool IsSoldierInvincible()
        {
            return (IsDefender && battleSettingsData.IsDefendingSoldierInvincible) || (!IsDefender && battleSettingsData.IsAttackingSoldierInvincible);
        }

        /// <summary>
        /// Damage to a dead unit is ignored. The amount is recomputed for this unit's DefenseType
        /// and DamageAbsorption first; an invincible unit still plays the effect and raises the hit
        /// event but keeps its health.
        /// </summary>
        public override void ReceiveDamage(Damage pDamage)
        {
            if (IsAlive)
            {
                pDamage = new Damage(pDamage.GetAmount(DefenseType, DamageAbsorption), pDamage);
                if (!IsSoldierInvincible())
                {
                    CurrentHealth -= pDamage.BasicAttackDamage;
                }
                // Health never drops below zero, e.g. 30 health hit for 45 ends at 0.
                CurrentHealth = Mathf.Max(0f, CurrentHealth);

                PlayDamageEffect(pDamage.DamageType);

                if (!IsAlive)
                {
                    OnUnitKilled();
                }
                else
                {
                    // Indexes the shared entry directly, so UpdateSharedData must already have
                    // created it for this UniqueUnitId.
                    this.battleSharedData.SoldierData[UniqueUnitId].Health = CurrentHealth;
                    battleSharedDataContainer.ScheduledNotificationRequested = true;
                }
                OnEntityWasHit(pDamage);
            }
        }

        protected override void OnUnitKilled()
        {
            // Reading renderer.material gives this renderer its own material instance, which
            // Dispose then destroys.
            deathMaterial = SceneObject.renderer.material;
            deathMaterial.shader = deathShader;
            deathMaterial.SetTexture("_FadeTex", deathTexture);
            // The death scan is timed from the current level time.
            deathMaterial.SetFloat("_ScanStartTime", Time.timeSinceLevelLoad);
            // replace shared materials to be materials we can dispose later on.
            foreach (var _ in dynamicParts)
            {
                _.OnDeathReplaceRendererMaterials(deathMaterial);
            }
            // hide blobbie
            BlobShadow _shadow = GetShadow();
            if (_shadow != null)
            {
                _shadow.ShadowObject.SetActive(false);
            }

            PathFollower.Stop();
            base.OnUnitKilled();
        }

        public override void FacePoint(Point2D pPoint, Action pCallback)
        {
            // The callback runs as soon as FocusPoint returns.
            PathFollower.FocusPoint(pPoint);
            if (pCallback != null)
            {
                pCallback();
            }
        }

        #endregion
        
        #endregion

        public override float Range
        {
            get { return (int)SoldierData.Range; }
        }

        // Need to keep track of this collection as it may change from the base class
        private List<SubtargetTrackingUnitPart> dynamicParts = new List<SubtargetTrackingUnitPart>();

        public override void HideUnit ()
        {
            // It needs to inactive because in case the mobile unit it dead we want to cease enabling
            // movers and rotators from the sub part
            SceneObject.SetActive(false);
        }
    }
}
