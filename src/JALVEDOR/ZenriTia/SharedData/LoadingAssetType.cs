/*
 * Asset kinds used in loading, each with a fixed explicit numeric value.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.SharedData
{
    public enum LoadingAssetType
    {
        Building = 1867,//BuildingModel \\ Building/Enemy
        Hero = 60123,//HeroModel,
        Soldier = 60122,//SoldierModel,
    }
}
