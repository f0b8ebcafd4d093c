/*
 * Spawns the gold collection particle effect from UIPool at this object's world position whenever
 * OnGoldCollect is called.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Battle;

namespace JALVEDOR.ZenriTia.Buildings
{
    [DisallowMultipleComponent]
    public class DebrisCollectGoldEffectPlayer : MonoBehaviour
    {
        #region Fields
        [SerializeField]
        protected ParticleSystem GoldCollectEffect;
        #endregion
        
        #region Methods
        public void OnGoldCollect()
        {
            UIPool.Instance.SpawnAndPlayEmitter(GoldCollectEffect, this.transform.position);
        }
        #endregion
    }
}
