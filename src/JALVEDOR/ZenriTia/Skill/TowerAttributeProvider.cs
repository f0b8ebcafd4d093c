/*
 * Gives a tower level's attack power and attack speed to the skill system as attributes, with
 * damage susceptibility fixed at 1. Moving speed is not listed and, like any other type, reads as
 * 0.
 */
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Skill
{

public class TowerAttributeProvider : IAttributeProvider
{
    public TowerAttributeProvider(TowerBuildingLevelData pTowerLevelData)
    {
        towerLevelData = pTowerLevelData;
    }

    public AttributeType[] GetAvailableAttributes()
    {
        return attributeTypeArray;
    }

    /// <summary>
    /// DefenseAttack and DefenseAttackSpeed go through an int cast, so any fractional part is
    /// dropped before the value becomes a float.
    /// </summary>
    public float GetAttribute(AttributeType pAttributeType)
    {
        float result = 0;
        switch(pAttributeType)
        {
            case AttributeType.AttackingPower: 
                result = (int) towerLevelData.DefenseAttack;
            break;

            case AttributeType.AttackInterval:
                result = (int) towerLevelData.DefenseAttackSpeed;
            break;

            case AttributeType.DamageSusceptibility:
                result = 1.0f;
            break;
        }

        return result;
    }

    /// <summary>
    /// Shared by every instance and returned by reference from GetAvailableAttributes.
    /// </summary>
    TowerBuildingLevelData towerLevelData;
    static AttributeType[] attributeTypeArray = new AttributeType[]
    {
        AttributeType.AttackingPower,
        AttributeType.AttackInterval,
        AttributeType.DamageSusceptibility
    };
}
}
