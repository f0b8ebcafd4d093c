using UnityEngine;
using System;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Describes if the targeting category shouldn't be ignored by the attacking unit
    /// </summary>
    [Flags]
    public enum TargetFactionFlags
    {
        /// <summary>
        /// ANY is ALLIES | ENEMIES, so it passes a test for either flag.
        /// </summary>
        ALLIES = 1, ENEMIES = 2, ANY = 3
    }

    /// <summary>
    /// Describes the life state of the target
    /// </summary>
    [Flags]
    public enum EntityLivingStateFlags
    {
        /// <summary>
        /// ANY is ALIVE | DEAD, so it matches whichever state the target is in.
        /// </summary>
        ALIVE = 1, DEAD = 2, ANY = 3
    }

    /// <summary>
    /// Describes the category of damage source
    /// </summary>
    public enum DamageSourceCategory
    {
        Soldier,
        Hero,
        DefenseBuilding,
        Magic
    }

    /// <summary>
    /// Delegate for the EntityHit event
    /// </summary>
    /// <param name="pEntityHit">The entity that is beeing hit</param>
    /// <param name="pDamage">The damage receive</param>
    public delegate void EntityDamage(IAttackableEntity pEntityHit, Damage pDamage);

    /// <summary>
    /// Inteface for entities able to receive damage
    /// </summary>
    public interface IAttackableEntity
    {
        /// <summary>
        /// Event when this entity is hit
        /// </summary>
        event EntityDamage EntityWasHitEvent;

        /// <summary>
        /// Called when this entity is target of the stated damage
        /// </summary>
        /// <param name="pDamage">The damage received</param>
        void ReceiveDamage(Damage pDamage);

        /// <summary>
        /// Allows to specify a factor between [0..1] that determines how much each point of damage should
        /// be scaled down before subtracting the number from unit health.
        /// </summary>
        float DamageAbsorption
        {
            // This is a factor from 0 to 1 that scales each point of damage down. For example,
            // 0.25 turns 100 damage into 75 points of health lost.
            get;
        }

        /// <summary>
        /// Modifies the unit's current Health Points. These will be bounded between [0..MaxHealth];
        /// </summary>
        /// <param name="pHealthDelta">Delta quantity to be added (or subtracted) from unit's health</param>
        void UpdateHealth(float pHealthDelta);

        /// <summary>
        /// Obtain unit current health
        /// </summary>
        float CurrentHealth
        {
            get;
        }


        /// <summary>
        /// This changes the cap that UpdateHealth clamps health to, and BaseMaxHealth stays as it
        /// was.
        /// </summary>
        void UpdateMaxHealth(float pMaxHealthDelta);

        /// <summary>
        /// Allows to obtain the maximum number of Health Points this unit can have.
        /// </summary>
        float MaxHealth
        {
            get;
        }

        /// <summary>
        /// Allows to obtain the unmodified maximum number of Health Points this unit can have.
        /// </summary>
        float BaseMaxHealth
        {
            get;
        }

        /// <summary>
        /// Obtains the current position of this agent
        /// </summary>
        Point2D CurrentPosition
        {
            get;
        }
    }

    /// <summary>
    /// Inteface for entities able to receive and deal damage
    /// </summary>
    public interface IAttackerEntity
    {
        /// <summary>
        /// How fast (number of hits per second) the unit is capable to attack.
        /// </summary>
        float AttackInterval
        {
            // The name suggests a time between attacks, but the summary describes it as attacks
            // per second, so check which one the implementation uses.
            get;
        }

        /// <summary>
        /// How far can the unit reach to melee or shot at its targets.
        /// </summary>
        float Range
        {
            get;
        }

        /// <summary>
        /// How much impact does damage has to the receiver.
        /// </summary>
        float AttackPower
        {
            get;
        }

        /// <summary>
        /// Amount of damage made per second
        /// </summary>
        float DamagePerSecond
        {
            get;
        }

        /// <summary>
        /// Specifies which types (air, ground) are able to be targeted by this agent
        /// </summary>
        UnitType AttackTargetType
        {
            // Ground attacks only ground targets, Air only air targets, and Any attacks both.
            get;
        }

        /// <summary>
        /// Specifies the type of immediate target we can attack.
        /// </summary>
        AttackType AttackType
        {
            get;
        }

        /// <summary>
        /// Triggers action on the attack target, caling the IAttackableEntity.ReceiveDamage().
        /// </summary>
        /// <param name="pEntity">The target entity to hit</param>
        void HitTarget(IAttackableEntity pEntity);
    }
}
