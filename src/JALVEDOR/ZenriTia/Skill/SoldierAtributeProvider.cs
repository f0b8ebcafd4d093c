/*
 * Gives soldier stats to the skill system as attributes, taken from the soldier's base data and
 * its level data. Attack power comes from the level, and attack interval and moving speed from the
 * soldier data. Damage susceptibility is fixed at 1, and any other attribute type reads as 0.
 */
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Skill
{

public class SoldierAtributeProvider : IAttributeProvider
{
    SoldierData soldierData;
    SoldierLevelData levelData;

    public SoldierAtributeProvider(SoldierData pSoldierData, SoldierLevelData pLevelData)
    {
        soldierData = pSoldierData;
        levelData = pLevelData;
    }

    public AttributeType[] GetAvailableAttributes()
    {
        return attributeTypeArray;
    }

    /// <summary>
    /// Each stat goes through an int cast before being stored as float, so any fractional part is
    /// dropped; for example 2.7 becomes 2.
    /// </summary>
    public float GetAttribute(AttributeType pAttributeType)
    {
        float result = 0;
        switch(pAttributeType)
        {
            case AttributeType.AttackingPower: 
                result = (int) levelData.Attack;
            break;

            case AttributeType.AttackInterval:
                result = (int) soldierData.Attack_Speed;
            break;

            case AttributeType.DamageSusceptibility:
                result = 1.0f;
            break;

            case AttributeType.MovingSpeed:
                result = (int) soldierData.Move_Speed;
            break;
        }

        return result;
    }

    /// <summary>
    /// One static array is shared by every instance and returned by reference, so a change to it
    /// made through GetAvailableAttributes is seen by all providers.
    /// </summary>
    static AttributeType[] attributeTypeArray = new AttributeType[]
    {
        AttributeType.AttackingPower,
        AttributeType.AttackInterval,
        AttributeType.DamageSusceptibility,
        AttributeType.MovingSpeed
    };
}
}
