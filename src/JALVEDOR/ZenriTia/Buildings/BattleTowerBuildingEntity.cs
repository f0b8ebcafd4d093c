/*
 * Runs a defensive tower in battle: each frame it refreshes its target list at most every half
 * time unit, turns its turret toward the first target and fires once the attack interval has
 * passed. Stats come from the attribute modifier, fed by a TowerAttributeProvider built on the
 * level data. Hits go through a damage mediator obtained for this tower. Garrison buffs need two
 * inputs, the per-quality effect tables from SetGarrisonData and the per-quality ranks from
 * SetGarrisonBuffRanks, which may arrive in either order; InitializeGarrisonModifiers runs once
 * both are loaded. Subclasses change damage, double-shot chance and attack rate through the
 * virtual Garrison properties.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.Data;
using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.Audio;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Combat;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SceneController;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Skill;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BattleTowerBuildingEntity : BattleDefensiveBuildingEntity, IAttackerEntity, IComableEntity
	{
		/// <summary>
		/// Number of HeroQuality names, used to size the garrison list and rank array so both can
		/// be indexed by (int)HeroQuality.
		/// </summary>
		public static readonly int HERO_QUALITY_COUNT = System.Enum.GetNames(typeof(HeroQuality)).Length;
		/// <summary>
		/// An extra shot may fire once this fraction of the attack interval has passed after a
		/// normal shot; with an interval of 1.5 that is 0.15 later.
		/// </summary>
		private const float DOUBLESHOT_DELAY_RATIO = 0.1f;

		/// <summary>
		/// Time of the last normal shot; ReceiveComaSpell pushes it into the future to hold fire.
		/// </summary>
		protected float lastTimeHitTarget;
		/// <summary>
		/// How many targets each search keeps: MaxTargets for IndividualProjectiles towers,
		/// otherwise one.
		/// </summary>
		private int targetsToAcquire = 1;

		protected DamageMediator damageMediator;

		/// <summary>
		/// Current targets, closest first as chosen by SearchForTarget; refilled at most every 0.5
		/// time units rather than every frame.
		/// </summary>
		private List<AbstractBattleMobileUnit> unitsToAttack;

		public ITurretedAimer TurretAimer { get; private set; }
		public TowerBuildingLevelData TowerLevelData { get; protected set; }

		private bool garrisonBuffStatsLoaded;
		/// <summary>
		/// Effect tables indexed by (int)HeroQuality; the list starts with no entries until
		/// SetGarrisonData fills it.
		/// </summary>
		private List<BuildingBindHeroData> GarrisonData = new List<BuildingBindHeroData>(HERO_QUALITY_COUNT);

		private bool garrisonBuffRanksLoaded;
		/// <summary>
		/// Garrison rank per hero quality; 0 means that quality gives no effect.
		/// </summary>
		private int[] effectLevelForHeroQuality = new int[HERO_QUALITY_COUNT];

		public override float DamageAbsorption
		{
			get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.DamageSusceptibility); }
		}

		public float AttackInterval
		{
			// A rate increase shortens the interval: with an increase of 0.2 the modified interval
			// is multiplied by 0.8.
			get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackInterval) * (1f - GarrisonAttackRateIncrease); }
		}

		public virtual float Range
		{
			// The cast truncates the range to a whole number, so 7.8 becomes 7.
			get { return (int)TowerLevelData.Defense.Range; }
		}

		public float AttackPower
		{
			get { return genericAttributeModifier.GetModifiedAttribute(AttributeType.AttackingPower); }
		}

		public float DamagePerSecond
		{
			get { return AttackPower / AttackInterval; }
		}

		public UnitType AttackTargetType
		{
			get { return (UnitType)TowerLevelData.AttackTarget; }
		}

		public AttackType AttackType
		{
			get { return TowerLevelData.DefenseAttackType; }
		}

		public virtual int ProjectileSplashRadius
		{
			get { return 0; }
		}

		public virtual int MaxTargets
		{
			get { return TowerLevelData.AOENumber; }
		}

		private bool shouldFireExtraAttackThisCycle = false;
		/// <summary>
		/// Backs GarrisonDoubleShotChance; starts at 0 and is stored as an ObscuredFloat.
		/// </summary>
		private CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat doubleShotChance = (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat)0.0f;
		/// <summary>
		/// Seeded from the tower's grid cell and shared with the turret aimer, so rolls depend on
		/// where the tower stands.
		/// </summary>
		protected JalvedorRandom random;

		protected virtual float GarrisonDamageMultiplier
		{
			get { return 1.0f; }
		}

		protected virtual float GarrisonDoubleShotChance
		{
			get { return doubleShotChance; }
		}

		protected virtual float GarrisonAttackRateIncrease
		{
			get { return 0.0f; }
		}

		public BattleTowerBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel,
			Point2D pTopLeftCoord, GameObject pInstantiatedObject)
			: base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
		{
			// Seed is x times grid height plus y, a distinct number per cell: x = 3, y = 5 on a
			// grid 40 high gives 125.
			this.random = new JalvedorRandom((pTopLeftCoord.x * pBuildingMan.Grid.Size.y) + pTopLeftCoord.y);

			this.TowerLevelData = this.levelData as TowerBuildingLevelData;
			this.damageMediator = pUnitManager.BattleController.DamageMediatorFactory.GetMediator(this);

			// From here on, AttackPower, AttackInterval and DamageAbsorption read through this
			// provider built on the tower level data.
			this.genericAttributeModifier.SetAttributeProvider(new TowerAttributeProvider(this.TowerLevelData));

			if (TowerLevelData.AOEType == AOEType.IndividualProjectiles)
			{
				this.targetsToAcquire = this.MaxTargets;
			}
			else
			{
				this.targetsToAcquire = 1;
			}

			this.unitsToAttack = new List<AbstractBattleMobileUnit>(this.targetsToAcquire);

			// Ranks the battle building manager already holds for this tower are applied during
			// construction.
			BattleBuildingManager battleBuildingManager = this.Manager as BattleBuildingManager;
			if (battleBuildingManager != null && battleBuildingManager.ContainsGarrisonData(IndexId))
			{
				BattleBuildingManager.GarrisonBattleData garrisonData = battleBuildingManager.GetGarrisonData(IndexId);
				SetGarrisonBuffRanks(garrisonData);
			}
		}

		/// <summary>
		/// Pushes the green, blue and purple ranks to the scene's indicator component; called both
		/// when ranks load and when the scene object is set, so whichever happens last shows the
		/// ranks.
		/// </summary>
		private void UpdateGarrisonIndicators()
		{
			if(this.SceneObject != null)
			{
				TowerGarrisonIndicators visualGarrisonRankController = this.SceneObject.GetComponent<TowerGarrisonIndicators>();
				if(visualGarrisonRankController != null)
				{
					visualGarrisonRankController.SetRanks(
						GetGarrisonEffectLevel(HeroQuality.Green),
						GetGarrisonEffectLevel(HeroQuality.Blue),
						GetGarrisonEffectLevel(HeroQuality.Purple)
					);
				}
			}
		}

		/// <summary>
		/// Compiled in only when JALVEDOR_DEBUG or JALVEDOR_RELEASE is defined; otherwise calls to
		/// it are removed together with their argument expressions.
		/// </summary>
		[System.Diagnostics.Conditional("JALVEDOR_DEBUG")]
		[System.Diagnostics.Conditional("JALVEDOR_RELEASE")]
		protected void LogGarrisonRankMessage(string pMessage)
		{
			var diagnosticsSettingsData = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
			if(diagnosticsSettingsData.Data.ShouldLogGarrisonRealTime)
			{
			}
		}

		/// <summary>
		/// Same conditional compilation as LogGarrisonRankMessage.
		/// </summary>
		[System.Diagnostics.Conditional("JALVEDOR_DEBUG")]
		[System.Diagnostics.Conditional("JALVEDOR_RELEASE")]
		public void LogGarrisonCombatMessage(string pMessage)
		{
			var diagnosticsSettingsData = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
			if(diagnosticsSettingsData.Data.ShouldLogGarrisonRealTime)
			{
			}
		}

		/// <summary>
		/// Resets the list to HERO_QUALITY_COUNT null slots, stores the ordinary, elite and
		/// legendary tables at indices 0, 1 and 2, then tries to initialize garrison modifiers.
		/// </summary>
		public void SetGarrisonData(BuildingBindHeroData pOrdinaryGarrisonEffects,
									BuildingBindHeroData pEliteGarrisonEffects,
									BuildingBindHeroData pLegendaryGarrisonEffects)
		{
			GarrisonData.Clear();
			GarrisonData.PadWith(HERO_QUALITY_COUNT, null);

			GarrisonData[0] = pOrdinaryGarrisonEffects;
			GarrisonData[1] = pEliteGarrisonEffects;
			GarrisonData[2] = pLegendaryGarrisonEffects;

			garrisonBuffStatsLoaded = true;
			AttemptInitializeGarrisonModifiers();
		}

		public void SetGarrisonBuffRanks(BattleBuildingManager.GarrisonBattleData pGarrisonData)
		{
			// Only the first call whose tower id matches takes effect; later calls and data for
			// other towers are ignored.
			if(!garrisonBuffRanksLoaded && pGarrisonData.TowerServerId == this.IndexId)
			{
				effectLevelForHeroQuality[(int)HeroQuality.Green] = pGarrisonData.GreenModifier;
				effectLevelForHeroQuality[(int)HeroQuality.Blue] = pGarrisonData.BlueModifier;
				effectLevelForHeroQuality[(int)HeroQuality.Purple] = pGarrisonData.PurpleModifier;

				garrisonBuffRanksLoaded = true;
				AttemptInitializeGarrisonModifiers();
				UpdateGarrisonIndicators();
			}
		}

		/// <summary>
		/// Runs InitializeGarrisonModifiers only when both tables and ranks are loaded, so
		/// whichever setter comes second triggers it.
		/// </summary>
		private void AttemptInitializeGarrisonModifiers()
		{
			if(garrisonBuffStatsLoaded && garrisonBuffRanksLoaded)
			{
				InitializeGarrisonModifiers();
			}
		}

		/// <summary>
		/// Returns the attribute from the table row for this quality's current rank, or
		/// pDefaultValue when the rank is 0 or less; a positive rank relies on SetGarrisonData
		/// having filled the list, since it starts with no entries.
		/// </summary>
		protected int GetGarrisonModifier(HeroQuality pHeroColour, BuildingBindHeroLevelData.IntAttribute pAttribute, int pDefaultValue = 0)
		{
			int garrisonEffectLevel = GetGarrisonEffectLevel(pHeroColour);
			return garrisonEffectLevel > 0
				? GarrisonData[(int)pHeroColour].GetDataForGarrisonRank(garrisonEffectLevel).GetIntAttribute(pAttribute)
				: pDefaultValue;
		}

		protected float GetGarrisonModifier(HeroQuality pHeroColour, BuildingBindHeroLevelData.FloatAttribute pAttribute, float pDefaultValue)
		{
			int garrisonEffectLevel = GetGarrisonEffectLevel(pHeroColour);
			return garrisonEffectLevel > 0
				? GarrisonData[(int)pHeroColour].GetDataForGarrisonRank(garrisonEffectLevel).GetFloatAttribute(pAttribute)
				: pDefaultValue;
		}

		public int GetGarrisonEffectLevel(HeroQuality pQualityLevel)
		{
			return effectLevelForHeroQuality[(int)pQualityLevel];
		}

		/// <summary>
		/// Virtual hook run once both garrison inputs are loaded; the base version only resets
		/// targetsToAcquire for IndividualProjectiles towers.
		/// </summary>
		protected virtual void InitializeGarrisonModifiers()
		{
			if(TowerLevelData.AOEType == AOEType.IndividualProjectiles)
			{
				this.targetsToAcquire = this.MaxTargets;
			}
		}

		public override void SetSceneObject(GameObject pSceneObject)
		{
			base.SetSceneObject(pSceneObject);

			// The turret aimer is optional; without one, Update skips aiming and
			// CheckHittingTarget fires without asking CanFire.
			TurretAimer = this.SceneObject.GetComponent<MultiTurretAimController>();

			if(TurretAimer != null)
			{
				TurretAimer.Init(random);
			}

			// Projectile mediators are told that the scene object now exists.
			if(this.damageMediator is TowerProjectileDamageMediator)
			{
				(this.damageMediator as TowerProjectileDamageMediator).OnBuildingEntitySetSceneObject();
			}

			UpdateGarrisonIndicators();
		}

		/// <summary>
		/// Per frame: base update, periodic target search, turret turn and aim at the first target,
		/// then the firing check.
		/// </summary>
		public override void Update()
		{
			if(this.IsDestroyed || this.IsBattleOver())
			{
				return;
			}

			base.Update();
			ConsiderSearchForTarget();

			if(TurretAimer != null)
			{
				TurretAimer.UpdateTurret(BattleUtils.Time);

				if(this.HasTargetInAimingRange())
				{
					// Aims with the sample projectile's aiming algorithm when the mediator offers
					// one, otherwise passes null.
					AimingAlgorithm firingAlgorithm = null;

					TowerProjectileDamageMediator towerDamageMaster = this.damageMediator as TowerProjectileDamageMediator;
					if(towerDamageMaster != null)
					{
						AbstractProjectileFlyer sampleFlyer = towerDamageMaster.GetSampleProjectileFlyer();
						if(sampleFlyer != null)
						{
							firingAlgorithm = sampleFlyer.Aimer;
						}
					}

					// Aim always follows the first target, even when several are hit.
					TurretAimer.UpdateAim(BattleUtils.GetVisuallyCorrectUnitTransform(unitsToAttack[0]).position, firingAlgorithm, BattleUtils.Time);
				}
			}

			if(this.HasTargetInAttackRange())
			{
				CheckHittingTarget();
			}
		}

		protected virtual bool HasTargetInAimingRange()
		{
			return this.HasTargetInAttackRange();
		}

		protected virtual bool HasTargetInAttackRange()
		{
			return unitsToAttack.Count > 0;
		}

		/// <summary>
		/// Collects attackers within Range of the building center, then keeps up to
		/// targetsToAcquire closest units of AttackTargetType, passing the level's Range2,
		/// truncated to an int, as the squared lookup range.
		/// </summary>
		protected virtual void SearchForTarget(List<AbstractBattleMobileUnit> pOutputList)
		{
			attackersOnSight.Clear();
			this.mobileUnitManager.GetAttackersOnRange(buildingCenter, Range, attackersOnSight);
			pOutputList.Clear();

			BuildingDefense towerDef = TowerLevelData.Defense;

			float unitLookupRangeSqrd = (int)towerDef.Range2;

			BattleUtils.GetClosestUnits(attackersOnSight, pOutputList, targetsToAcquire, this.buildingCenter, this.AttackTargetType, float.PositiveInfinity, unitLookupRangeSqrd);
		}

		protected void ConsiderSearchForTarget()
		{
			// Searches at most once per 0.5 time units, tracked by the inherited
			// attackersCheckedTimestamp.
			float t = BattleUtils.Time.Time;
			if((t - attackersCheckedTimestamp) > 0.5f)
			{
				SearchForTarget(unitsToAttack);
				attackersCheckedTimestamp = t;
			}
		}

		protected virtual AbstractBattleMobileUnit GetPreferredSingleTarget()
		{
			return unitsToAttack[0];
		}

		/// <summary>
		/// Normal and extra shots exclude each other in a frame. Example with hitFrequency 1.5: a
		/// normal shot at t = 10 rolls for an extra; if the roll wins, the extra fires on the first
		/// frame after t = 10.15 and clears the flag, and the next normal shot comes after t =
		/// 11.5.
		/// </summary>
		protected virtual void CheckHittingTarget()
		{
			float now = BattleUtils.Time.Time;
			// AttackInterval is scaled by 0.001, so 1500 gives 1.5 time units between shots.
			float hitFrequency = this.AttackInterval * 0.001f;
			bool needsToFireExtraAttack =
				this.shouldFireExtraAttackThisCycle
				&& ((now - this.lastTimeHitTarget) / hitFrequency) > DOUBLESHOT_DELAY_RATIO;
			bool needsToFireNormalAttack
				= !needsToFireExtraAttack
				&& (now - lastTimeHitTarget) > hitFrequency;

			if(needsToFireNormalAttack || needsToFireExtraAttack)
			{
				// Nothing fires and no timer or flag changes while the turret reports it cannot
				// fire.
				if(this.TurretAimer == null || this.TurretAimer.CanFire())
				{
					if(TowerLevelData.AOEType == AOEType.IndividualProjectiles)
					{
						foreach(AbstractBattleMobileUnit mobileEntity in unitsToAttack)
						{
							HitTarget(mobileEntity);
						}
					}
					else if(TowerLevelData.AOEType == AOEType.TargetCenteredSplash)
					{
						HitTarget(GetPreferredSingleTarget());
					}

					// Only a normal shot resets the timer and rolls for a follow-up; an extra shot
					// just clears its flag, so at most one extra follows each normal shot.
					if(needsToFireNormalAttack)
					{
						lastTimeHitTarget = now;
						float rawRand = this.random.Range(0.0f, 1.0f);
						this.shouldFireExtraAttackThisCycle = rawRand < this.GarrisonDoubleShotChance;
					}
					else if(needsToFireExtraAttack)
					{
						this.shouldFireExtraAttackThisCycle = false;
					}
				}
			}
		}

		protected virtual Damage DetermineDamage(IAttackableEntity pMobileEntity)
		{
			// Level attack truncated to an int, times GarrisonDamageMultiplier, which is 1 in this
			// class.
			return new Damage((int)TowerLevelData.DefenseAttack * this.GarrisonDamageMultiplier, DamageSourceCategory.DefenseBuilding, AttackType, DamageType.None, this);
		}

		public virtual void HitTarget(IAttackableEntity pMobileEntity)
		{
			Damage damage = this.DetermineDamage(pMobileEntity);
			this.damageMediator.HitTarget(pMobileEntity, damage);

			// GetComponent is called on SceneObject directly, so the scene object must already be
			// set.
			BuildingSoundFXPlayer audioPlayer = this.SceneObject.GetComponent<BuildingSoundFXPlayer>();
			if(audioPlayer != null)
			{
				audioPlayer.PlaySoundForEvent(BuildingInputTrigger.OnAttackEnemy);
			}
		}

		public virtual void ReceiveComaSpell(float pDuration)
		{
			// Setting the last shot to now plus the duration keeps elapsed time negative until the
			// coma ends, which blocks extra shots too, and then a full interval must still pass:
			// duration 3 with interval 1.5 puts the next normal shot 4.5 after the spell.
			this.lastTimeHitTarget = BattleUtils.Time.Time + pDuration;

			if(Graphics.EffectPlayer is ComableBuildingEffectsPlayer)
			{
				(Graphics.EffectPlayer as ComableBuildingEffectsPlayer).OnBuildingReceivedComa(pDuration);
			}
		}
	}
}
