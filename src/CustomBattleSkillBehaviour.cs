using System.Collections;
using System.Diagnostics;
using UnityEngine;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

/// <summary>
/// Defines a custom skill behaviour (ie, anything too complicated to directly implement with the new data structures).
/// Custom skills can be inserted into existing templates by setting the "mbCustomBattleBehaviours" on a BattleSkillBehaviour
/// </summary>
[DisallowMultipleComponent]
public abstract class CustomBattleSkillBehaviour : MonoBehaviourBase
{
    /// <summary>
    /// Activate refuses to run until Initialize has set this, because the cooldown, damage template
    /// and logging settings are all set up there.
    /// </summary>
    private bool initialized = false;
    private bool isUpdateLoopRunning = false;
    /// <summary>
    /// This starts at 0, so the first activation is also refused until the battle clock passes
    /// cooldownDuration.
    /// </summary>
    private float lastActivationTime = 0.0f;
    private float cooldownDuration = 0.0f;

    protected float BuffDuration = 0;

    protected TargetingHelper TargetingHelper;
    protected BattleHeroMobileUnit SelfEntity;
    protected Damage DamageTemplate;
    protected HeroSkillData SkillData;
    protected LoggingSettingsData loggingSettingsData;

    public abstract bool OnActivate(IAttackableEntity pPrimaryTarget = null);

    protected bool IsUpdateLoopRunning {
        get
        {
            return isUpdateLoopRunning;
        }
    }

    #region Update Loop Control

    /// <summary>
    /// This is a workaround for scripts that used the Update() method.  This will run once per frame until updates are
    /// disabled.
    /// </summary>
    /// <returns>Enumeration</returns>
    private IEnumerator RunUpdateLoop()
    {
        // The flag is checked once per frame, so DisableUpdates lets the current OnUpdate finish
        // and the loop ends before the next one.
        while (isUpdateLoopRunning)
        {
            OnUpdate();
            yield return null; //wait til next frame
        }
    }

    protected void EnableUpdates()
    {
        this.isUpdateLoopRunning = true;
        // The coroutine is owned by BattleUtils.CoroutineProcessor, not by this component, so only
        // clearing the flag ends it.
        BattleUtils.CoroutineProcessor.StartCoroutine(RunUpdateLoop());
    }

    protected void DisableUpdates()
    {
        this.isUpdateLoopRunning = false;
    }

    #endregion Update Loop Control

    /// <summary>
    /// This method is called once per game frame.  It is intended as a drop-in replacement for the Update() method for
    /// CustomBattleSkillBehaviour.  Implement it as you would an Update() method for logic that occurs once per game frame.
    /// </summary>
    protected virtual void OnUpdate()
    {
        // Reaching this means updates were enabled on a subclass that does not override OnUpdate.
        UnityEngine.Debug.LogWarning(
            "Base class method CustomBattleSkillBehaviour.Update() was called.  This should not be called.  Did we enable updates but forget to override it?"
        );
    }

    /// <summary>
    /// Applies the skill damage effects using {@link JALVEDOR.ZenriTia.Skill.HeroSkillBattleController}.  This applies
    /// the enhancement effects, and also takes into account various bonus damage modifiers and any seal/buff effects
    /// that modify the total damage.  This should be the "default" way to apply hits, unless you need some unusual
    /// behaviour.
    /// </summary>
    /// <param name="pTargets"></param>
    protected void ApplyStandardDamageEffectsTo(AStarList<IAttackableEntity> pTargets)
    {
        HeroSkillBattleController.ApplyEnhancementEffects(SelfEntity, pTargets, DamageTemplate, SkillData.Enhance);
        // This reads loggingSettingsData, which stays null until Initialize has run.
        HeroSkillBattleController.LogSkillEnhancementEffects(SelfEntity.Logger, SkillData, pTargets, SelfEntity, loggingSettingsData.ShouldLogSkillRealTime);
    }

    /// <summary>
    /// Applies the skill buffer effects using {@link JALVEDOR.ZenriTia.Skill.HeroSkillBattleController}.  This method applies
    /// the timed and instant stat modifications to targets.
    /// </summary>
    /// <param name="pTargets"></param>
    protected void ApplyStandardBufferEffectsTo(AStarList<IAttackableEntity> pTargets)
    {
        HeroSkillBattleController.ApplyBufferEffects(SelfEntity, pTargets, SkillData.Buffer);
        HeroSkillBattleController.LogSkillBufferEffects(SelfEntity.Logger, SkillData, pTargets, SelfEntity, loggingSettingsData.ShouldLogSkillRealTime);
    }

    private void InitializeLoggingSettings()
    {
        DataContainer<LoggingSettingsData> loggingSettings = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
        this.loggingSettingsData = loggingSettings.Data;
    }

    #region Initialization

    public virtual void Initialize(TargetingHelper pTargetingHelper, BattleHeroMobileUnit pSelf, HeroSkillData pSkillData)
    {
        // The template carries a zero base amount and the hero's attack type, and
        // ApplyStandardDamageEffectsTo passes it to ApplyEnhancementEffects.
        this.DamageTemplate = new Damage(
            0.0f,
            DamageSourceCategory.Hero,
            pSelf.HeroData.AttackType,
            DamageType.Skill,
            pSelf
        );
        this.TargetingHelper = pTargetingHelper;
        this.SelfEntity = pSelf;
        // Subscribing here lets subclasses react to the caster dying through OnDeath.
        pSelf.MobileUnitKilled += HandleMobileUnitKilled;
        this.SkillData = pSkillData;
        // CooldownTime is in milliseconds, so 5000 becomes a 5 second cooldown.
        cooldownDuration = SkillData.CooldownTime * 0.001f;
        if (SkillData.Buffer != null)
        {
            // This uses the same millisecond conversion, and BuffDuration stays 0 when the skill
            // has no Buffer.
            BuffDuration = SkillData.Buffer.Duration * 0.001f;
        }
        InitializeLoggingSettings();
        // This is set last, so Activate never sees a half-initialized skill.
        this.initialized = true;
    }

    private void HandleMobileUnitKilled(AbstractBattleMobileUnit pSelf)
    {
        OnDeath();
    }

    protected virtual void OnDeath()
    {

    }

    #endregion Initialization

    #region Public Methods

    /// <summary>
    /// Activates the skill.  The skill instance can decide to ignore the the cooldown timer because there are different
    /// cooldown timers for the self-cast activation (active skill button press) vs the skill going off due to higher
    /// level priority effects (normal attack overrides)
    /// </summary>
    /// <returns></returns>
    public bool Activate(IAttackableEntity pPrimaryTarget = null)
    {
        if (!this.initialized)
        {
            return false;
        }

        if ((BattleUtils.Time.Time - this.lastActivationTime) < cooldownDuration)
        {
            return false;
        }

        // The timestamp is taken before OnActivate, so a refused activation still starts the
        // cooldown.
        this.lastActivationTime = BattleUtils.Time.Time;
        if (OnActivate(pPrimaryTarget))
        {
            // Self visuals play only when OnActivate reports success.
            this.PlayStandardSelfVisualEffects();
            return true;
        }
        return false;
    }

    #endregion Public Methods

    /// <summary>
    /// Plays the standard self effects that should occur once per activation, such as any self-buff visuals
    /// </summary>
    private void PlayStandardSelfVisualEffects()
    {
        this.SelfEntity.SkillEffectPlayer.PlaySkillEffectForHero();
    }

    /// <summary>
    /// Plays the standard effects on a target for an instant-type ability.  This should be called for each entity that
    /// is affected by the ability.
    /// </summary>
    /// <param name="pTarget"></param>
    protected void PlayStandardTargetEffects(IAttackableEntity pTarget)
    {
        this.SelfEntity.SkillEffectPlayer.PlayInstantSkillEffectOnTarget(pTarget);
    }

    /// <summary>
    /// Plays the standard effects on a target for a timed ability.  This should be called for each entity that
    /// is affected by the ability.
    /// </summary>
    /// <param name="pTarget"></param>
    protected void PlayStandardTargetTimedEffects(IAttackableEntity pTarget, float pDuration)
    {
        this.SelfEntity.SkillEffectPlayer.PlayTimedSkillEffectOnTarget(pTarget, pDuration);
    }
}
