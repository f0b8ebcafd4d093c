/*
 * Builds the list of entities a hero skill affects. The target type decides between the current
 * target, the hero itself, or allies or enemies; for the last two a selection rule picks all in
 * range, random ones, the closest, the lowest HP, or an area around a random one. Side choice
 * depends on whether the hero defends: allies of a defender, or enemies of an attacker, are the
 * defender side. Three auxiliary lists, kept in fields, are cleared and reused on each query.
 * Callers supply the output list and a validator that each candidate must pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; //List

using JALVEDOR.AI;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;

using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.GameConfiguration;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.Skill
{

public class SkillTargetingHelper
{
    public delegate bool SkillTargetValidator(IAttackableEntity pEntity);

    public SkillTargetingHelper(BattleController pController, BattleHeroMobileUnit pHerounit)
    {
        this.heroUnit = pHerounit;
        this.unitManager = pController.MobileUnitManager;
        this.buildingManager = pController.BuildingManager;
        this.random = pController.Random;

        this.auxiliarUnitList = new AStarList<AbstractBattleMobileUnit>();
        this.auxiliarUnitList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);

        this.auxiliarBuildingList = new AStarList<BattleBuildingEntity>();
        this.auxiliarBuildingList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);

        this.auxiliarGenericList = new AStarList<IAttackableEntity>();
        this.auxiliarGenericList.Reserve(INITIAL_AUXILIAR_LIST_SIZE);    
    }

    /// <summary>
    /// ActualTarget is validated only when it is not null. Itself adds the hero without calling the
    /// validator. Allies and Enemies pass the other arguments on with a side flag.
    /// </summary>
    public void GatherTargets(List<IAttackableEntity> pTargetListOutput, HeroSkillTargetType pTargetType, HeroSkillTargetSelection pTargetSelection, int pTargetCount, int pRange, int pSecondaryRange, IAttackableEntity pTarget, SkillTargetValidator pTargetValidator)
    {
        switch (pTargetType)
        {
            case HeroSkillTargetType.ActualTarget:
                if (pTarget != null && pTargetValidator(pTarget))
                {
                    pTargetListOutput.Add(pTarget);
                }
                break;
            case HeroSkillTargetType.Itself:
                pTargetListOutput.Add(heroUnit);
                break;
            case HeroSkillTargetType.Allies:
            {
                GatherTargets(pTargetListOutput, pTargetSelection, pTargetCount, pRange, pSecondaryRange, true, pTargetValidator);
                break;
            }
            case HeroSkillTargetType.Enemies:
                GatherTargets(pTargetListOutput, pTargetSelection, pTargetCount, pRange, pSecondaryRange, false, pTargetValidator);
                break;
        }
    }

    /// <summary>
    /// Each selection appends to pTargetListOutput. Closest adds at most one entity. Any uses
    /// pTargetCount. RandomAreaOfEffect uses pRange to choose a centre and pSecondaryRange around
    /// that centre.
    /// </summary>
    void GatherTargets(List<IAttackableEntity> pTargetListOutput, HeroSkillTargetSelection pTargetSelection, int pTargetCount, int pRange, int pSecondaryRange, bool pIsAllies, SkillTargetValidator pTargetValidator)
    {
        switch (pTargetSelection)
        {
            case HeroSkillTargetSelection.All:
            {
                GatherAllTargetsInRange(pTargetListOutput, pRange, pIsAllies, pTargetValidator);
                break;
            }
            case HeroSkillTargetSelection.Any:
            {
                GatherRandomUnits(pTargetListOutput, pTargetCount, pRange, pIsAllies, pTargetValidator);
                break;
            }
            case HeroSkillTargetSelection.Closest:
            {
                IAttackableEntity closestUnit = GatherClosestUnit(pRange, pIsAllies, pTargetValidator);
                if (closestUnit != null)
                {
                    pTargetListOutput.Add(closestUnit);
                }
                break;
            }
            case HeroSkillTargetSelection.LowestHP:
            {
                GatherUnitsWithLowestHP(pTargetListOutput, pRange, pTargetCount, pIsAllies, pTargetValidator);
                break;
            }
            case HeroSkillTargetSelection.RandomAreaOfEffect:
            {
                // A temporary list keeps the chosen centre apart from the output. The entity at
                // that centre is added again only if it is in the secondary range and passes the
                // validator.
                List<IAttackableEntity> initialUnitList = new List<IAttackableEntity>();
                GatherRandomUnits(initialUnitList, 1, pRange, pIsAllies, pTargetValidator);

                if (initialUnitList.Count > 0)
                {
                    Point2D effectCenter = initialUnitList[0].CurrentPosition;
                    GatherAllTargetsInRange(pTargetListOutput, pSecondaryRange, pIsAllies, pTargetValidator, effectCenter);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Takes the closest hero, soldier and building on the chosen side. Candidates out of range or
    /// refused by the validator are dropped, then the nearest survivor is returned, or null if none
    /// survives.
    /// </summary>
    IAttackableEntity GatherClosestUnit(int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator)
    {
        IAttackableEntity closestEntity = null;
        float closestDistance = float.MaxValue;

        AbstractBattleMobileUnit closestHero = null;
        float closestHeroDistance = float.MaxValue;

        AbstractBattleMobileUnit closestUnit = null;
        float closestUnitDistance = float.MaxValue;

        BattleBuildingEntity closestBuilding = null;
        float closestBuildingDistance = float.MaxValue;

        // Picks the defender side for an ally of a defending hero or an enemy of an attacking
        // hero; otherwise the attacker side is used.
        if (pIsAlly && heroUnit.IsDefender || !pIsAlly && !heroUnit.IsDefender)
        {
            closestHero = unitManager.GetClosestDefenderHero(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestHeroDistance);
            closestUnit = unitManager.GetClosestDefenderSoldier(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestUnitDistance);
            closestBuilding = buildingManager.GetClosestDefenderBuilding(heroUnit.CurrentPosition, out closestBuildingDistance);
        }
        else
        {
            closestHero = unitManager.GetClosestAttackerHero(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestHeroDistance);
            closestUnit = unitManager.GetClosestAttackerSoldier(heroUnit.CurrentPosition, heroUnit.AttackTargetType, out closestUnitDistance);
            closestBuilding = buildingManager.GetClosestAttackerBuilding(heroUnit.CurrentPosition, out closestBuildingDistance);
        }

        // Each side's closest candidates are dropped when out of range or refused by the validator.
        if (closestUnit != null && (closestUnitDistance > pRange * pRange || !pTargetValidator(closestUnit)))
        {
            closestUnit = null;
        }

        // Distances are compared with pRange squared, so they are squared distances. For example,
        // range 5 gives 25, so a hero at 30 is dropped and a soldier at 20 is kept.
        if (closestHero != null && (closestHeroDistance > pRange * pRange || !pTargetValidator(closestHero)))
        {
            closestHero = null;
        }

        if (closestBuilding != null && (closestBuildingDistance > pRange * pRange || !pTargetValidator(closestBuilding)))
        {
            closestBuilding = null;
        }

        // Comparisons use strict less-than in the order soldier, hero, building, so on equal
        // distances the earlier one wins; a soldier and a hero both at 16 yield the soldier.
        if (closestUnit != null)
        {
            if (closestUnitDistance < closestDistance)
            {
                closestEntity = closestUnit;
                closestDistance = closestUnitDistance;
            }
        }

        if (closestHero != null)
        {
            if (closestHeroDistance < closestDistance)
            {
                closestEntity = closestHero;
                closestDistance = closestHeroDistance;
            }
        }

        if (closestBuilding != null)
        {
            if (closestBuildingDistance < closestDistance)
            {
                closestEntity = closestBuilding;
                closestDistance = closestBuildingDistance;
            }
        }

        return closestEntity;
    }

    /// <summary>
    /// Appends every valid unit and building in range of pCenterOfEffect, or of the hero when no
    /// centre is given.
    /// </summary>
    void GatherAllTargetsInRange(List<IAttackableEntity> pTargetListOutput, int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator, Point2D? pCenterOfEffect = null)
    {
        // Clearing first matters because these lists are shared with the other gathering methods.
        auxiliarUnitList.Clear();
        auxiliarBuildingList.Clear();

        Point2D center = heroUnit.CurrentPosition;
        if (pCenterOfEffect != null)
        {
            center = pCenterOfEffect.Value;
        }

        if (pIsAlly && heroUnit.IsDefender || !pIsAlly && !heroUnit.IsDefender)
        {
            unitManager.GetDefendersOnRange(center, pRange, auxiliarUnitList);
            buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList, center);
        }
        else
        {
            unitManager.GetAttackersOnRange(center, pRange, auxiliarUnitList);
            buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList, center);
        }
            
        // Units are validated and appended before buildings, so the output lists all units first.
        RemoveInvalidTargets(auxiliarUnitList, pTargetValidator);
        CopyUnits(auxiliarUnitList, pTargetListOutput);

        RemoveInvalidTargets(auxiliarBuildingList, pTargetValidator);
        CopyBuildings(auxiliarBuildingList, pTargetListOutput);
    }

    /// <summary>
    /// When an element is removed, i is not advanced, so the element that now sits at index i is
    /// still checked; the loop ends when i reaches the shrinking Count.
    /// </summary>
    private void RemoveInvalidTargets<T>(AStarList<T> pList, SkillTargetValidator pTargetValidator) where T : IAttackableEntity
    {
        int i = 0;
        while (i < pList.Count)
        {
            if (!pTargetValidator(pList[i]))
            {
                pList.RemoveAtIgnoreOrdering(i);
            }
            else
            {
                i++;
            }
        }
    } 

    /// <summary>
    /// Gathers valid units and buildings in range of the hero into one pool, then draws up to
    /// pCount entries at random. For example, a count of 3 with 2 candidates returns both.
    /// </summary>
    void GatherRandomUnits(List<IAttackableEntity> pTargetListOutput, int pCount, int pRange, bool pIsAlly, SkillTargetValidator pTargetValidator)
    {
        auxiliarUnitList.Clear();
        auxiliarBuildingList.Clear();

        if (pIsAlly && heroUnit.IsDefender || !pIsAlly && !heroUnit.IsDefender)
        {
            unitManager.GetDefendersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
            buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);        
        }
        else
        {
            unitManager.GetAttackersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
            buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
        }

        auxiliarGenericList.Clear();
        RemoveInvalidTargets(auxiliarUnitList, pTargetValidator);
        CopyUnits(auxiliarUnitList, auxiliarGenericList);

        RemoveInvalidTargets(auxiliarBuildingList, pTargetValidator);
        CopyBuildings(auxiliarBuildingList, auxiliarGenericList);

        while (pCount > 0 && auxiliarGenericList.Count > 0)
        {
            // Each drawn entry is removed from the pool, so no entity is picked twice in one call.
            int randomIndex = random.Range(0, auxiliarGenericList.Count);
            IAttackableEntity target = auxiliarGenericList[randomIndex];

            auxiliarGenericList.RemoveAtIgnoreOrdering(randomIndex);
            pTargetListOutput.Add(target);
            --pCount;
        } 
    }
        
    private void CopyUnits(AStarList<AbstractBattleMobileUnit> pUnitList, ICollection<IAttackableEntity> pOutput)
    {
        for (int i = 0; i < pUnitList.Count; ++i)
        {
            pOutput.Add(pUnitList[i]);
        }
    }

    private void CopyBuildings(AStarList<BattleBuildingEntity> pBuildingsList, ICollection<IAttackableEntity> pOutput)
    {
        for (int i = 0; i < pBuildingsList.Count; ++i)
        {
            pOutput.Add(pBuildingsList[i]);
        }
    }

    /// <summary>
    /// Used as the sort order for lowest-HP selection. For example, a hero with max 100 and current
    /// 80 comes before a soldier with current 10, because the damaged hero returns -1. Otherwise,
    /// including when both or neither are heroes, lower CurrentHealth comes first.
    /// </summary>
    private static int PreferDamagedBossesThenByLowestCurrentHP(IAttackableEntity pA, IAttackableEntity pB)
    {
        bool aIsHero = pA is BattleHeroMobileUnit;
        bool bIsHero = pB is BattleHeroMobileUnit;

        float aDamage = (pA.MaxHealth - pA.CurrentHealth);
        if (aIsHero && aDamage > 0 && !bIsHero)
        {
            return -1;
        }

        float bDamage = (pB.MaxHealth - pB.CurrentHealth);
        if (bIsHero && bDamage > 0 && !aIsHero)
        {
            return 1;
        }

        return pA.CurrentHealth.CompareTo(pB.CurrentHealth);
    }

    /// <summary>
    /// Candidates go straight into pTargetsOutput, which is then sorted as a whole and cut to
    /// pCount.
    /// </summary>
    void GatherUnitsWithLowestHP(List<IAttackableEntity> pTargetsOutput, int pRange, int pCount, bool pIsAlly, SkillTargetValidator pTargetValidator)
    {
        auxiliarUnitList.Clear();
        auxiliarBuildingList.Clear();

        // This picks the same side as the two-part condition in the other methods: true == true
        // for an ally of a defender, and false == false for an enemy of an attacker.
        if (pIsAlly == heroUnit.IsDefender)
        {
            unitManager.GetDefendersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
            buildingManager.GetDefenderBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);        
        }
        else
        {
            unitManager.GetAttackersOnRange(heroUnit.CurrentPosition, pRange, auxiliarUnitList);
            buildingManager.GetAttackerBuildingsInRange(heroUnit, pRange, auxiliarBuildingList);
        }           

        auxiliarGenericList.Clear();
        RemoveInvalidTargets(auxiliarUnitList, pTargetValidator);
        CopyUnits(auxiliarUnitList, pTargetsOutput);

        RemoveInvalidTargets(auxiliarBuildingList, pTargetValidator);
        CopyBuildings(auxiliarBuildingList, pTargetsOutput);

        pTargetsOutput.Sort(PreferDamagedBossesThenByLowestCurrentHP);

        // Keeps the first pCount entries. For example, a count of 3 with 5 entries calls
        // RemoveRange(3, 2); a count of 0 empties the list.
        if (pCount < pTargetsOutput.Count)
        {
            pTargetsOutput.RemoveRange(pCount, pTargetsOutput.Count - pCount);
        }
    }

    #region Fields
    BattleMobileUnitManager unitManager;
    BattleBuildingManager buildingManager;
    BattleHeroMobileUnit heroUnit;
    JalvedorRandom random;

    /// <summary>
    /// These reusable buffers are overwritten by every gather call; results only survive once
    /// copied into the caller's output list.
    /// </summary>
    AStarList<AbstractBattleMobileUnit> auxiliarUnitList;
    AStarList<BattleBuildingEntity> auxiliarBuildingList;
    AStarList<IAttackableEntity> auxiliarGenericList;

    readonly int INITIAL_AUXILIAR_LIST_SIZE = 10;
    #endregion
}
}
