/*
 * Turns attribute changes reported by an IAttributeModifier into timed particle effects on the
 * owning unit. Awake registers every positive and negative effect prefab from
 * attributeChangeEffectDefinition with BattlePool in advance. Start picks the anchor the effects
 * attach to, and Init subscribes OnAttributeModifiedEventHandler to the modifier's
 * AttributeModificationApplied event. Each timed change then picks the positive or negative effect
 * for its AttributeType, and BattlePool spawns it under effectsParent and despawns it after the
 * change's duration. Init may run before Unity calls Awake, so it calls Awake itself, and a flag
 * keeps the registration from running twice.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Battle;
 
[DisallowMultipleComponent]
public class AttributeChangeEffectPlayer : MonoBehaviour
{
    #region Fields
    public AttributeChangeEffectDefinition attributeChangeEffectDefinition;
    
    /// <summary>
    /// Optional; when left unset in the Inspector, Start fills it from the SubtargetLocator or from
    /// this transform.
    /// </summary>
    [SerializeField]
    private Transform effectsParent;
    
    /// <summary>
    /// The modifier currently subscribed to, kept so the handler can be removed again on a later
    /// Init and in OnDestroy.
    /// </summary>
    private IAttributeModifier attributeModifier;
    #endregion
    
    #region Unity methods
    /// <summary>
    /// Set after the first Awake pass, whether Unity or Init ran it; it is set even when BattlePool
    /// did not exist at that time, so registration is not retried later.
    /// </summary>
    bool wasObjectAwakened = false;
    private void Awake()
    {
        if(!this.wasObjectAwakened)
        {
            // Environment Normalization
            //
            if(BattlePool.Instance != null)
            {
                // Register all possible visual effect prefabs to BattlePool in-advance.
                //
                foreach(AttributeChangeEffect eachEffect in this.attributeChangeEffectDefinition.attributeChangeEffectList)
                {
                    if(eachEffect.negativeEffect != null)
                    {
                        // Five pooled copies per prefab are reserved up front.
                        BattlePool.Instance.RegisterPrefab(eachEffect.negativeEffect.gameObject, 5);
                    }

                    if(eachEffect.positiveEffect != null)
                    {
                        BattlePool.Instance.RegisterPrefab(eachEffect.positiveEffect.gameObject, 5);
                    }
                }
            }
            
            wasObjectAwakened = true;
        }
    }
    
    private void Start()
    {
        ISubtargets subTarget = GetComponent<SubtargetLocator>();

        // A serialized anchor wins; otherwise the SubtargetLocator's GroundEffectsAnchor is used,
        // and with no locator the unit's own transform.
        if(this.effectsParent == null)
        {
            if(subTarget == null)
            {
                this.effectsParent = this.transform;
            }
            else
            {
                this.effectsParent = subTarget.GetTransform(Subtarget.GroundEffectsAnchor);
            }
        }
    }


    private void OnDestroy()
    {
        if(attributeModifier != null)
        {
            // Removes the handler so the modifier no longer calls into this destroyed component.
            attributeModifier.AttributeModificationApplied -= OnAttributeModifiedEventHandler;
        }
    }
    #endregion
    
    #region Public methods
    // public 
    public void Init(IAttributeModifier pAttributeMofdifier)
    {
        // Runs the registration now in case Init comes before Unity's Awake; the flag turns the
        // later Unity call into a no-op.
        Awake();
        
        // A repeated Init detaches from the previous modifier first, so one change is not handled
        // through two subscriptions.
        if(attributeModifier != null)
        {
            attributeModifier.AttributeModificationApplied -= OnAttributeModifiedEventHandler;
            attributeModifier = null;
        }
        
        attributeModifier = pAttributeMofdifier;
        // pAttributeMofdifier must not be null; subscribing on null throws NullReferenceException.
        attributeModifier.AttributeModificationApplied += OnAttributeModifiedEventHandler;
    }
    #endregion

    #region Private methods
    private void OnAttributeModifiedEventHandler(float pPreviousValue, float pNewValue, AttributeType pAttributeType, float pDuration)
    {
        //only play special effect when modifier is applied for a duration of time
        if(pDuration > 0)
        {
            // A rise, e.g. 10 to 12, plays the positive effect; a drop or an unchanged value, e.g.
            // 12 to 12, goes to the negative branch.
            if(pPreviousValue < pNewValue)
            {
                PlayPositiveEffect(pAttributeType, pDuration);
            }
            else
            {
                PlayNegativeEffect(pAttributeType, pDuration);
            }  
        }
    }
    #endregion
    
    #region Public methods
    public void PlayPositiveEffect(AttributeType pAttributeType, float pTime)
    {
        // A zero offset places the effect at the anchor's local origin.
        PlayPositiveEffect(pAttributeType, pTime, Vector3.zero);
    }

    public void PlayPositiveEffect(AttributeType pAttributeType, float pTime, Vector3 pOffset)
    {
        // A type with no configured effect yields null, and nothing is spawned.
        ParticleSystem effect = attributeChangeEffectDefinition.GetPositiveEffect(pAttributeType);
        
        if(effect != null)
        {
            // The timed overload parents the emitter to effectsParent and resets its local
            // rotation. It despawns the emitter after pTime seconds whether or not particles are
            // still playing.
            BattlePool.Instance.SpawnAndPlayEmitter(
                pEmitter: effect,
                pTime: pTime,
                pTarget: this.effectsParent,
                pOffset: pOffset,
                pIsParent: true,
                pIsLockRotation: false,
                pOnActivated: null,
                pOnDeactivated: null
            );
        }
    }

    public void PlayNegativeEffect(AttributeType pAttributeType, float pTime)
    {
        PlayNegativeEffect(pAttributeType, pTime, Vector3.zero);
    }

    public void PlayNegativeEffect(AttributeType pAttributeType, float pTime, Vector3 pOffset)
    {
        // Same spawn path as the positive effect, using the negative prefab.
        ParticleSystem effect = attributeChangeEffectDefinition.GetNegativeEffect(pAttributeType);
        
        if(effect != null)
        {
            BattlePool.Instance.SpawnAndPlayEmitter(
                pEmitter: effect,
                pTime: pTime,
                pTarget: this.effectsParent,
                pOffset: pOffset,
                pIsParent: true,
                pIsLockRotation: false,
                pOnActivated: null,
                pOnDeactivated: null
            );
        }
    }
    #endregion
}
