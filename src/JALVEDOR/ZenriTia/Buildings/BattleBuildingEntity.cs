using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Battle;
using System;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleBuildingEntity : BuildingEntity, IAttackableEntity
    {
        protected BattleData battleSharedData;
        protected DC.DataContainer<BattleData> battleSharedDataContainer;
        protected BattleSettingsData battleSettingsData;

        public event Action<BattleBuildingEntity> BuildingDestroyed;

        public event EntityDamage EntityWasHitEvent;

        public BattleBuildingParticleFXMask ParticleFxMask { get; set; }

        //
        // More attributes are stored in different managers so that they are self-contained in their own data management
        // 

        /// <summary>
        /// How healthy is this target
        /// </summary>
        public float CurrentHealth { get; protected set; }

        /// <summary>
        /// What is the limit of this targets health
        /// </summary>
        public float MaxHealth { get; protected set; }

        /// <summary>
        /// Where is that target, by integer
        /// </summary>
        public Point2D CurrentPosition
        {
            get
            {
                // Position is the top-left tile plus half the size, floored. Example: a 3x3
                // footprint at (10,4) gives (11,5), while a 2x2 footprint gives (11,5) as well.
                return TopLeftCoords + new Point2D(Mathf.FloorToInt(Size.x * 0.5f), Mathf.FloorToInt(Size.y * 0.5f));
            }
        }

        /// <summary>
        /// The max HP without damage.
        /// </summary>
        public float BaseMaxHealth
        {
            get
            {
                var buildingLevel = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
                float pMaxHealthDelta = 0;

                if (buildingLevel != null)
                {
                    // HP is truncated to an integer; this returns 0 when the level data is not
                    // defendable.
                    pMaxHealthDelta = (int)buildingLevel.Defense.HP;
                }

                return pMaxHealthDelta;
            }
        }

        /// <summary>
        /// Only used for walls where these present different absorption values.
        /// </summary>
        public virtual float DamageAbsorption
        {
            get
            {
                return 1.0f;
            }
        }

        /// <summary>
        /// Is this target dead (health is zero)
        /// </summary>
        public bool IsDestroyed
        {
            get
            {
                return CurrentHealth <= 0;
            }
        }

        /// <summary>
        /// Determines whether this instance is attackable.
        /// </summary>
        /// <returns><c>true</c> if this instance is attackable building; otherwise, <c>false</c>.</returns>
        public virtual bool IsAttackableBuilding()
        {
            // The check is "ID < 101", which returns true for the IDs the inline comment lists as
            // non-attackable; going by the code, true means an ID below 101.
            return this.EntityData.ID < 101; // all buildings are 101 or greater. Base, MP Generator, and Walls are under 101
        }

        protected bool IsBattleOver()
        {
            BattleBuildingManager battleBuildingManager = Manager as BattleBuildingManager;
            if (battleBuildingManager == null)
            {
                return true;
            }

            // Counts as over when no battle manager is attached.
            return !battleBuildingManager.IsBattleStarted();
        }

        /// <summary>
        /// Adds a health delta to the target.
        /// </summary>
        /// <param name="pHealthDelta">Health delta can and should be negative to subtract health.</param>
        public void UpdateHealth(float pHealthDelta)
        {
            float newHealth = CurrentHealth + pHealthDelta;
            // Health stays within [0, MaxHealth], so healing cannot overflow the cap.
            CurrentHealth = Mathf.Clamp(newHealth, 0, MaxHealth);
        }

        public void UpdateMaxHealth(float pMaxHealthDelta)
        {
            float newHealth = MaxHealth + pMaxHealthDelta;
            MaxHealth = Mathf.Max(0, newHealth);
            // Lowering max health also trims current health to fit under it.
            CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);
        }

        public void RefillHealth()
        {
            CurrentHealth = MaxHealth;
        }

        public virtual void ReceiveDamage(Damage pDamage)
        {
            // Only apply damage if you're not destroyed already (extra safety for multiple rockets)
            if (!IsDestroyed)
            {
                DefendableBuildingLevelData data = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
                if (!battleSettingsData.IsDefendingBuildingInvincible)
                {
                    // Throws a NullReferenceException if the level data is not a
                    // DefendableBuildingLevelData.
                    CurrentHealth -= pDamage.GetAmount(data.Defense.Type, DamageAbsorption);
                }
                CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);

                if (Graphics.EffectPlayer != null && (this.ParticleFxMask & BattleBuildingParticleFXMask.OnHit) == BattleBuildingParticleFXMask.OnHit)
                {
                    Graphics.EffectPlayer.OnBuildingReceiveDamage();
                }

                if (IsDestroyed)
                {
                    // This building is destroyed, makes this go away on the grid.
                    CurrentGrid.RemoveGridEntity(this, false);

                    if (Graphics.EffectPlayer != null && (this.ParticleFxMask & BattleBuildingParticleFXMask.OnDestroy) == BattleBuildingParticleFXMask.OnDestroy)
                    {
                        Graphics.EffectPlayer.OnBuildingDestroyed();
                    }

                    if (Graphics.SoundFXPlayer != null)
                    {
                        Graphics.SoundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnDestroy);
                    }

                    SceneObject.SetActive(false);

                    this.OnBuildingDestroyed();
                }
                else
                {
                    if (this.IsAttackableBuilding())
                    {
                        // The health change is only written to shared data for attackable
                        // buildings that survive the hit; a destroyed building's entry is not
                        // updated here.
                        battleSharedData.BuildingData[IndexId].Health = CurrentHealth;
                        battleSharedDataContainer.ScheduledNotificationRequested = true;
                    }
                }

                // Runs for every accepted hit, including the one that destroys the building, after
                // the destroyed event.
                OnEntityWasHit(pDamage);
            }
        }


        protected void OnEntityWasHit(Damage pDamage)
        {
            if (EntityWasHitEvent != null)
            {
                EntityWasHitEvent(this, pDamage);
            }
        }

        protected void OnBuildingDestroyed()
        {
            if (BuildingDestroyed != null)
            {
                BuildingDestroyed(this);
            }
        }

        public BattleBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject) :
        base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            var data = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as DefendableBuildingLevelData;
            if (data != null)
            {
                // The HP is truncated to int. Non-defendable buildings keep MaxHealth at 0, so
                // IsDestroyed is true for them from the start.
                MaxHealth = (int)data.Defense.HP;
                CurrentHealth = MaxHealth;
            }

            // Shared containers are fetched once at construction; ReceiveDamage relies on both
            // being non-null.
            battleSharedDataContainer = DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
            battleSharedData = battleSharedDataContainer.Data;

            var battleSettings = DC.DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = battleSettings.Data;

            ParticleFxMask = BattleBuildingParticleFXMask.All;
        }
    }
}
