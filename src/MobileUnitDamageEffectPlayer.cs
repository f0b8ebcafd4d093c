/*
 * Plays pooled particle effects on a unit when it takes damage. The particle system for each
 * damage type comes from the assigned definition, and the battle pool spawns it at the unit's
 * common effects anchor. Start resolves the anchor and caches the pool callbacks. Those callbacks
 * add each spawned effect to a list and remove it again, so Enable and Disable can toggle the
 * effects that are still alive. Start must run before any play or toggle call.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(SubtargetLocator))]
public class MobileUnitDamageEffectPlayer : MonoBehaviour
{
    public MobileUnitDamageEffectDefinition damageEffectDefinition;
    
    private Transform      effectsParent;
    private Vector3        positionOffset;
    private List<GameObject> currentEffects;
    private Action<GameObject> onEffectActivated;
    private Action<GameObject> onEffectDeactivated;

    private void Start()
    {
        ISubtargets subtargets = gameObject.GetComponent<SubtargetLocator>();
        effectsParent          = subtargets.GetTransform(Subtarget.CommonEffectsAnchor);

        // The 0.75 y offset applies only when the anchor lookup gives back the unit's own
        // transform; otherwise the offset stays zero.
        if (effectsParent == transform)
        {
            positionOffset = new Vector3(0.0f, 0.75f, 0.0f);
        }

        currentEffects      = new List<GameObject>();
        // The delegates are built once here, so every spawn reuses the same instances.
        onEffectActivated   = OnEffectActivated;
        onEffectDeactivated = OnEffectDeactivated;
    }

    /// <summary>
    /// Register all possible effects prefabs with BattlePool so that if we run out of a certain effect,
    /// BattlePool will know which prefab to instantiate.
    /// </summary>
    public void Init()
    {
        foreach (DamageEffect effect in damageEffectDefinition.damageEffectList)
            BattlePool.Instance.RegisterPrefab(effect.effect.gameObject, 10);
    }

    public void PlayDamageEffect(DamageType pDamageType)
    {
        ParticleSystem effect = damageEffectDefinition.GetEffect(pDamageType);

        // Damage types with no effect in the definition play nothing.
        if (effect != null)
        {
            BattlePool.Instance.SpawnAndPlayEmitter(effect, effectsParent, positionOffset, true, false,
                onEffectActivated, onEffectDeactivated);
        }
    }

    public void PlayDamageEffect(DamageType pDamageType, float pTime, Vector3 pOffset)
    {
        ParticleSystem effect = damageEffectDefinition.GetEffect(pDamageType);

        if (effect != null)
        {
            // This overload uses the caller's offset instead of the anchor-based one.
            BattlePool.Instance.SpawnAndPlayEmitter(effect, pTime, effectsParent, pOffset, true, false,
            onEffectActivated, onEffectDeactivated);
        }
    }

    public void Enable()
    {
        for (int i = 0; i < currentEffects.Count; i++)
            currentEffects[i].SetActive(true);
    }

    public void Disable()
    {
        for (int i = 0; i < currentEffects.Count; i++)
            currentEffects[i].SetActive(false);
    }

    private void OnEffectActivated(GameObject pEffect)
    {
        currentEffects.Add(pEffect);
    }

    private void OnEffectDeactivated(GameObject pEffect)
    {
        // This keeps the list limited to effects the pool has not yet deactivated.
        currentEffects.Remove(pEffect);
    }
}
