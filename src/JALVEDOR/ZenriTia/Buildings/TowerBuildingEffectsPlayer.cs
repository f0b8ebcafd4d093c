/*
 * Extends the coma-capable building with a muzzle flash. BattlePool spawns it unparented at the
 * given position and rotation and despawns it once it stops playing.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Buildings
{
    [System.Serializable]
	public class TowerBuildingEffectsPlayer : ComableBuildingEffectsPlayer
	{
		[SerializeField]
		protected ParticleSystem TowerAttackMuzzleFlash;

        public virtual void OnTowerAttackPlayMuzzleFlash(Vector3 pPosition, Quaternion pRotation)
        {
            if(this.TowerAttackMuzzleFlash != null)
            {
                BattlePool.Instance.SpawnAndPlayEmitter(this.TowerAttackMuzzleFlash, pPosition, pRotation);
            }
        }

		protected override void OnStart()
		{
			base.OnStart();
		}
	}	
}
