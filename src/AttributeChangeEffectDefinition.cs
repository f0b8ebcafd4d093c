/*
 * Maps each attribute type to two particle systems, one shown for a rise and one for a fall.
 * OnEnable builds the lookup once from the inspector list, and both getters return null for a type
 * the list lacks.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Skill;

[System.Serializable]
public class AttributeChangeEffect {
	public AttributeType attributeType;
	public ParticleSystem positiveEffect;
	public ParticleSystem negativeEffect;
}

public class AttributeChangeEffectDefinition : ScriptableObject {
	public List<AttributeChangeEffect> attributeChangeEffectList;
	/// <summary>
	/// Built only while null, so a later OnEnable keeps the first map. Two list entries with the
	/// same type make Dictionary.Add throw.
	/// </summary>
	private Dictionary<AttributeType, AttributeChangeEffect> effectMap;
	
	void OnEnable()
	{
		if (effectMap == null) {
			effectMap = new Dictionary<AttributeType, AttributeChangeEffect>();
			foreach (AttributeChangeEffect attrChangeEffect in attributeChangeEffectList) {
				effectMap.Add (attrChangeEffect.attributeType, attrChangeEffect);
			}
		}
	}
	
	public ParticleSystem GetPositiveEffect(AttributeType pEffectType) {
		ParticleSystem result = null;
		
		if (effectMap.ContainsKey(pEffectType)) {
			result = effectMap[pEffectType].positiveEffect;
		}
		
		return result;
	}
	
	public ParticleSystem GetNegativeEffect(AttributeType pEffectType) {
		ParticleSystem result = null;
		
		if (effectMap.ContainsKey(pEffectType)) {
			result = effectMap[pEffectType].negativeEffect;
		}
		
		return result;
	}
}
