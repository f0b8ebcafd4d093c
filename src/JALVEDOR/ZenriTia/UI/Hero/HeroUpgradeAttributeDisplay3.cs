/*
 * Groups the three serialized labels of one hero attribute row: the plain info value, the
 * current-tier value and the next-tier value.
 */
using System;

namespace JALVEDOR.ZenriTia.UI.Hero
{
    [Serializable]
    public class HeroUpgradeAttributeDisplay3
    {
        [UnityEngine.SerializeField]
        public UILabel InfoLabel;
        [UnityEngine.SerializeField]
        public UILabel UpgradingLabel;
        [UnityEngine.SerializeField]
        public UILabel UpgradingNextLabel;
    }
}
