/*
 * Asset that maps talent effect ids to particle systems. OnEnable builds a dictionary from
 * specialEffectList once, and GetSpecialEffect looks ids up in it, returning null for an unknown
 * id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Talent;

[Serializable]
public class TalentSpecialEffect
{
    public string    effectId;
    public ParticleSystem specialEffect;
}

public class TalentSpecialEffectDefinition : ScriptableObject
{
    public List<TalentSpecialEffect> specialEffectList;
    
    #region Non serializable fields
    private Dictionary<string, ParticleSystem> effectMap;
    #endregion
    
    #region Unity methods
    private void OnEnable()
    {
        if(this.effectMap == null && this.specialEffectList != null)
        {
            this.effectMap = new Dictionary<string, ParticleSystem>();
            
            foreach(TalentSpecialEffect effect in this.specialEffectList)
            {
                // A duplicate effectId makes Dictionary.Add throw ArgumentException, and a null id
                // throws ArgumentNullException.
                this.effectMap.Add(effect.effectId, effect.specialEffect);
            }
        }
    }
    #endregion
    
    #region Public methods
    public ParticleSystem GetSpecialEffect(string pEffectId)
    {
        ParticleSystem effect = null;
        
        // The map exists only if the list was present when OnEnable ran.
        if(this.effectMap.ContainsKey(pEffectId))
        {
            effect = this.effectMap[pEffectId];
        }
        
        return effect;
    }
    #endregion
}
