/*
 * Spawns the trap's trigger effect from BattlePool at the given position and despawns it once it
 * stops playing.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

public class TrapBuildingEffectsPlayer : MonoBehaviour
{
	[SerializeField]
	protected ParticleSystem TriggerEffect;

    public void OnTrigger(Vector3 pEffectPosition)
    {
        BattlePool.Instance.SpawnAndPlayEmitter(this.TriggerEffect, pEffectPosition);
    }
}
