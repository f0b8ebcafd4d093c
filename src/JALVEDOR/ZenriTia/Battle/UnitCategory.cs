/*
 * Names three unit categories, Soldier, Hero and DefenseBuilding, with underlying values 0, 1 and
 * 2.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public enum UnitCategory
    {
		Soldier,
		Hero,
		DefenseBuilding,
    }
}
