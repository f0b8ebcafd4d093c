/*
 * Maps each damage type to the particle effect shown when a mobile unit takes that damage. The
 * lookup dictionary is built once from the serialized list when the asset is enabled. Types with
 * no entry give null.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

[System.Serializable]
public class DamageEffect
{
	public  DamageType damageType;
	public ParticleSystem effect;
}

public class MobileUnitDamageEffectDefinition : ScriptableObject 
{
	public List<DamageEffect> damageEffectList;
	
	Dictionary<DamageType, ParticleSystem> damageMap;
	
	void OnEnable()
	{
		if(damageMap == null){
			damageMap  = new Dictionary<DamageType, ParticleSystem>();
			foreach(DamageEffect damageObj in damageEffectList)
			{
				// Dictionary.Add throws ArgumentException if the list holds the same damageType
				// twice.
				damageMap.Add(damageObj.damageType, damageObj.effect);
			}
		}
	}
	
	/// <summary>
	/// Depends on OnEnable having built damageMap; unmapped types return null.
	/// </summary>
	public ParticleSystem GetEffect(DamageType pEffectType)
	{
		ParticleSystem effect=null;
		
		 if(damageMap.ContainsKey(pEffectType))
		{
			effect=damageMap[pEffectType];
		}
		
		return effect;
	}
}
