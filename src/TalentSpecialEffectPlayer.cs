/*
 * Plays talent special effects by id on a unit. Awake registers every effect prefab in
 * specialEffectDefinition with BattlePool at five pooled copies each, and a flag makes this run
 * only once. Start takes the SubtargetLocator's GroundEffectsAnchor as the parent.
 * PlaySpecialEffect looks the id up, and BattlePool spawns the effect under that anchor and
 * despawns it once it stops playing.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Talent;

[RequireComponent(typeof(SubtargetLocator))]
[DisallowMultipleComponent]
public class TalentSpecialEffectPlayer : MonoBehaviour 
{
    #region Fields
    public TalentSpecialEffectDefinition specialEffectDefinition;
    
    private Transform effectsParent;
    #endregion
    
    #region Unity methods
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
                foreach(TalentSpecialEffect eachEffect in this.specialEffectDefinition.specialEffectList)
                {
                    if(eachEffect.specialEffect != null)
                    {
                        BattlePool.Instance.RegisterPrefab(eachEffect.specialEffect.gameObject, 5);
                    }
                }
            }
            
            this.wasObjectAwakened = true;
        }
    }

    private void Start()
    {
        // RequireComponent guarantees the locator exists, so no fallback is needed here.
        this.effectsParent = GetComponent<SubtargetLocator>().GetTransform(Subtarget.GroundEffectsAnchor);
    }
    #endregion
    
    #region Public methods
    public void PlaySpecialEffect(string pEffectId)
    {
        // An unknown id yields null, and nothing plays.
        ParticleSystem effect = specialEffectDefinition.GetSpecialEffect(pEffectId);
        
        if(effect != null)
        {
            // Without pTime this call picks the overload that despawns when playback ends;
            // Vector2.zero converts to a zero Vector3 offset.
            BattlePool.Instance.SpawnAndPlayEmitter(
                pEmitter: effect,
                pTarget: this.effectsParent,
                pOffset: Vector2.zero,
                pIsParent: true,
                pIsLockRotation: false,
                pOnActivated: null,
                pOnDeactivated: null
            );
        }       
    }
    #endregion
}
