/*
 * Shared base for hero units. The constructor stores ids, levels and side. ConstructInitialize,
 * which subclasses call first in their constructors, loads level-scaled HeroData and builds the
 * attribute modifiers, talent and skill controllers, movement speeds, energy gains and damage
 * mediator. Dealing hits and taking damage both add energy. Once energy reaches 100, the next hit
 * tries to fire a skill and resets energy if the skill fires. Health, energy and talent are copied
 * into battleSharedData.HeroData under UniqueUnitId, and each change sets
 * ScheduledNotificationRequested.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Battle
{
	public abstract class BattleHeroMobileUnit : AbstractBattleMobileUnit
	{
		public BattleHeroMobileUnit(
			BattleController pController, 
			GameObject pSceneObject, 
			Grid pGroundGrid,
			int pHeroType,
			int pServerIndexId,
			int pLevel,
			int pSkillLevel,
			int pTalentId,
			bool pIsPlayer)
			: base(pSceneObject, pGroundGrid)
		{
			this.BattleController = pController;
			this.HeroTypeId = pHeroType;
			this.HeroServerIndexId = pServerIndexId;
			this.Level = pLevel;
			this.SkillLevel = pSkillLevel;
			this.TalentId = pTalentId;
			this.IsPlayer = pIsPlayer;
					
			// These copies of the type and level are what ConstructInitialize reads.
			HeroType = pHeroType;
			UnitLevel = pLevel;
			
		}
		
		public HeroData HeroData { get; private set; }
		public int HeroTypeId { get; protected set; }
		public int HeroServerIndexId { get; protected set; }
		public int SkillLevel { get; protected set; }
		public int TalentId { get; protected set; }
		
		public int Energy { get; private set; }
		public int MaxEnergy
		{
			get
			{
				// Energy is always clamped to the range 0 to this value.
				return 100;
			}
		}
		
		public float EnergyGainMultipler { get; set; }

		public override float BaseMaxHealth
		{
			get
			{
				// HP is truncated to an int before it is returned as a float.
				return (int)HeroData.HP;	
			}
		}

		public override bool IsFinished
		{
			get 
			{ 
				// A dead hero still counts as unfinished while its talent will play a revive, so
				// killing and removal wait on the talent.
				return !IsAlive && !TalentController.WillPlayReviveTalent();
			}
		}

		public override bool IsPlayer { get; protected set; }
		
		public override UnitType MoveType
		{
			get { return HeroData.MoveType; }
		}

		public override UnitType AttackTargetType
		{
			get { return HeroData.AttackTarget; }
		}

		public override AttackType AttackType
		{
			get { return HeroData.AttackType; }
		}
		
		public override DefenseType DefenseType
		{
			get { return HeroData.DefenseType; }
		}
		
		public override float AttackPower
		{
			get { return genericAtributeModifier.GetModifiedAttribute(AttributeType.AttackingPower); }
		}
		
		public override float DamageAbsorption
		{
			get { return genericAtributeModifier.GetModifiedAttribute(AttributeType.DamageSusceptibility); }
		}

		public override WeaponFireSync WeaponSync
		{
			get { return HeroData.WeaponSynchronization; }
		}
		
		public override IAttributeModifier AttributeModifier
		{
			get
			{
				return this.genericAtributeModifier;
			}
		}
				
		public HeroTalentBattleController TalentController { get; private set; }		
		public MobileUnitSkillEffectPlayer SkillEffectPlayer { get; private set; }
		public HeroSkillBattleController SkillController { get; private set; }

		protected BlobShadow HeroShadow { get; private set; }
		
		public int HeroType { get; protected set; }
		public int UnitLevel { get; protected set; }
		
		public void ConstructInitialize()
		{
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(HeroType);
			// Base hero data is looked up by type and then scaled to the unit's level. Every stat
			// getter below reads this result.
			HeroData = HeroData.AtLevel(heroData, UnitLevel);
		
			this.genericAtributeModifier = new AttributeModifierCollection(new HeroAttributeProvider(HeroData));
			// Runs after the collection exists, because the override subscribes to its events.
			this.InitializeAttributeModifierCallback();
			this.TalentController = new HeroTalentBattleController(this, this.TalentId);
			
			// HP and move speed are truncated to ints before use. Speed and rotation speed are the
			// same base value scaled by different multipliers.
			this.CurrentHealth = (int) HeroData.HP;
			this.MaxHealth = (int) HeroData.HP;
			this.pathFollower.Speed = (int) HeroData.MoveSpeed * MOVING_SPEED_MULTIPLIER;
			this.PathFollower.RotationSpeed = (int) HeroData.MoveSpeed * ROTATION_SPEED_MULTIPLIER;
			
			this.Energy = 0;
			this.EnergyGainMultipler = 1f;
			// Energy gained per hit taken depends on the source category. Only these four
			// categories have entries, and Magic damage gives none.
			this.EnergyGainReceiveDamage = new Dictionary<DamageSourceCategory, int>();
			this.EnergyGainReceiveDamage[DamageSourceCategory.Hero] = (int) HeroData.MPGain;
			this.EnergyGainReceiveDamage[DamageSourceCategory.Soldier] = (int) HeroData.MPGain;
			this.EnergyGainReceiveDamage[DamageSourceCategory.DefenseBuilding] = (int) HeroData.MPGain;
			this.EnergyGainReceiveDamage[DamageSourceCategory.Magic] = 0;
			this.EnergyGainAttack = (int) HeroData.MPGain;
			// The mediator set here is disposed in Dispose, so ConstructInitialize must have run
			// before Dispose.
			this.damageMediator = this.BattleController.DamageMediatorFactory.GetMediator(this);
			this.SkillController = new HeroSkillBattleController(this.BattleController, this);
			this.SkillEffectPlayer = this.SceneObject.GetComponent<MobileUnitSkillEffectPlayer>();
			// The effect player is optional. Without it, the skill controller gets no SkillFirer.
			if (this.SkillEffectPlayer != null)
			{
				this.SkillEffectPlayer.Init(this.SkillController, this.BattleController.CallbackTimer);
				this.SkillController.SkillFirer = this.SkillEffectPlayer;
			}

			// Runs after the talent and skill controllers exist. It is virtual so subclasses can
			// change talent startup.
			this.CheckTalentInitialization();
			
			this.HeroShadow = this.SceneObject.GetComponent<BlobShadow>();
			
			// Saved so OnUnitKilled can restore the default shader.
			this.heroDefaultShader = this.SceneObject.renderer.material.shader;

			DataContainer<BattleSettingsData> battleSettingsContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
			battleSettingsData = battleSettingsContainer.Data;
		}
		
		protected virtual void CheckTalentInitialization()
		{
			this.TalentController.TalentProcessor.CheckOnInitialization();
		}
		
		protected override void InitializeAttributeModifierCallback()
		{
			base.InitializeAttributeModifierCallback();

			this.genericAtributeModifier.AttributeModificationExpired += this.AttributeModificationExpiredEventHandler;
			this.genericAtributeModifier.AttributeModificationApplied += this.AttributeModificationAppliedEventHandler;
		}
		
		public override void Dispose()
		{
			// Stops movement before the mediator and the base class are torn down.
			if (pathFollower != null)
			{
				pathFollower.Stop();
				pathFollower = null;
			}
			damageMediator.Dispose();
			base.Dispose();
		}

		public override void UpdateSharedData()
		{
			// Does nothing until shared data exists. An existing entry is updated in place.
			// Otherwise a new entry is created, but only if the scene object and HeroData are set.
			// The entry is passed !IsDefender.
			if (battleSharedData != null)
			{	
				if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
				{
					HeroSharedBattleData heroSharedBattleData = battleSharedData.HeroData[UniqueUnitId];
					
					heroSharedBattleData.Energy = Energy;
					heroSharedBattleData.MaxEnergy = MaxEnergy;
					heroSharedBattleData.MaxHealth = MaxHealth;
					heroSharedBattleData.Health = CurrentHealth;
					heroSharedBattleData.TalentId = TalentId;
				}
				else if (SceneObject != null && HeroData != null)
				{
					HeroSharedBattleData heroSharedBattleData = 
						new HeroSharedBattleData(
							CurrentHealth, 
							MaxHealth, 
							Energy, 
							MaxEnergy, 
							SceneObject.transform, 
							!IsDefender,
							Level,
							TalentId,
							HeroData.Id,
							HeroServerIndexId,
							IsPlayer);
					
					battleSharedData.HeroData[UniqueUnitId] = heroSharedBattleData;
				}
				
				// Set even when neither branch changed anything.
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
		}
		
		public override void HitTarget(IAttackableEntity pEntity)
		{
			// initialDamage is kept for the skill. Talents receive the copy by ref and may replace
			// it before the mediator delivers it.
			Damage initialDamage = new Damage(AttackPower, DamageSourceCategory.Hero, AttackType, 
			                                  DamageType.Impact, this);
			Damage modifiedDamage = initialDamage;
			TalentController.TalentProcessor.CheckOnAttacking(pEntity, ref modifiedDamage);
			damageMediator.HitTarget(pEntity, modifiedDamage);

			Logger.LogAttack(pEntity, modifiedDamage);
			
			// At full energy, a hit tries to fire a skill instead of gaining energy. If FireSkill
			// returns false, energy stays full and the attempt repeats on the next hit.
			if (Energy >= MaxEnergy)
			{
				if (SkillController.FireSkill(initialDamage, pEntity))
				{
					NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_SKILL", 
					                                         HeroServerIndexId, 
					                                         HeroTypeId,
					                                         UniqueUnitId);
					ResetEnergy();
				}
			}
			else
			{
				// The gain is scaled by EnergyGainMultipler inside AddEnergy and then clamped to
				// MaxEnergy.
				int energyGain = BattleUtils.GetMpGain(15,
				                                       EnergyGainAttack, 1f);
				AddEnergy(energyGain);
			}
		}
		
		public override void Update()
		{
			base.Update();
			this.genericAtributeModifier.Update();
			this.SkillController.Update();
		}
		
		private bool IsHeroInvincible()
		{
			// Invincibility is set per side by the battle settings.
			return (IsDefender && this.battleSettingsData.IsDefendingHeroInvincible) ||
				(!IsDefender && this.battleSettingsData.IsAttackingHeroInvincible);
		}
		
		public override void ReceiveDamage(Damage pDamage)
		{
			// Dead heroes ignore damage. The order is: talent changes, then reduction by defense
			// type and absorption, then health loss unless invincible, then a clamp at 0.
			if (IsAlive)
			{
				TalentController.TalentProcessor.CheckOnReceivingDamage(ref pDamage);
				pDamage = new Damage(pDamage.GetAmount(DefenseType, DamageAbsorption), pDamage);
				// Invincible heroes still play the hit effect, gain energy and raise the hit
				// event.
				if (IsHeroInvincible() == false)
				{
					CurrentHealth -= pDamage.BasicAttackDamage;	
				}
				CurrentHealth = Mathf.Max(0, CurrentHealth);
				
				PlayDamageEffect(pDamage.DamageType);				
				
				// A finished hero is killed and gains no energy. A dead hero that can still revive
				// falls through to the else branch.
				if (IsFinished)
				{
					OnUnitKilled();	
				}
				else
				{
					// Assumes an entry for UniqueUnitId already exists in the shared data.
					battleSharedData.HeroData[UniqueUnitId].Health = CurrentHealth;
					battleSharedDataContainer.ScheduledNotificationRequested = true;
					int energyGain = BattleUtils.GetMpGain(15, 
					                                       EnergyGainReceiveDamage[pDamage.DamageDealer], 1f);
					AddEnergy(energyGain);
				}
				
				UpdateSharedData();
				
				OnEntityWasHit(pDamage);
			}
		}

		protected override void OnUnitKilled ()
		{
			// Restores the default shader, hides the blob shadow and stops pathing before the base
			// kill logic runs.
			if (this.heroDefaultShader != null)
			{
				this.SceneObject.renderer.material.shader = heroDefaultShader;
			}
			
			if (this.HeroShadow != null && this.HeroShadow.ShadowObject != null)
			{
				this.HeroShadow.ShadowObject.SetActive(false);
			}
			
			this.PathFollower.Stop();
			
			base.OnUnitKilled ();
		}
		
		
		public override void FacePoint(Point2D pPoint, Action pCallback)
		{
			this.PathFollower.FocusPoint(pPoint);
			// The callback runs right after FocusPoint is requested, not after the turn finishes.
			if (pCallback != null)
			{
				pCallback();
			}
		}
		
		public override float Range
		{
			get { return (int)HeroData.Range; }
		}
		
		public override float AttackInterval
		{
			get
			{
				// Example: a modified attribute of 1500 becomes 1.5.
				return this.genericAtributeModifier.GetModifiedAttribute(AttributeType.AttackInterval) * 0.001f;
			}
		}
		
		private void AddEnergy(int pExtraEnergy)
		{
			// The multiplier is applied and the result truncated. For example, a gain of 10 with a
			// multiplier of 1.5 adds 15.
			Energy += (int) (pExtraEnergy * this.EnergyGainMultipler);
			Energy = Mathf.Clamp(Energy, 0, MaxEnergy);
			
			if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
			{
				battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
		}
		
		public void UpdateEnergy(int pExtraEnergy)
		{
			// Unlike AddEnergy, this applies no multiplier. A negative amount lowers energy, but
			// never below 0.
			Energy += pExtraEnergy;
			Energy = Mathf.Clamp(Energy, 0, MaxEnergy);
			if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
			{
				battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
		}
		
		public void ResetEnergy()
		{
			// Clears the energy, for example after a skill fires, and updates the shared entry if
			// one exists.
			Energy = 0;
			if (battleSharedData.HeroData.ContainsKey(UniqueUnitId))
			{
				battleSharedData.HeroData[UniqueUnitId].Energy = Energy;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}
		}
		
		public override void HideUnit()
		{
			// Only deactivates the scene object; health and state are unchanged.
			SceneObject.SetActive(false);
		}
		
		private int EnergyGainAttack;
		private Dictionary<DamageSourceCategory, int> EnergyGainReceiveDamage;
		private DamageMediator damageMediator;
		
		private JALVEDOR.ZenriTia.SharedData.BattleSettingsData battleSettingsData;
		private AttributeModifierCollection genericAtributeModifier;
		protected UnityEngine.Shader heroDefaultShader;
	}
}
