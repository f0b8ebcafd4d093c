/*
 * Tracks timed modifiers on a unit, grouped by modifier type in a dictionary of lists. AddModifier
 * stamps each entry with the current time. Update filters each list against the provider's time
 * using the start plus duration of each entry. Queries return the live list for a type, or null if
 * that type was never added.
 */
using System;
using System.Collections.Generic; //Dictionary

using JALVEDOR;         //ITime
using JALVEDOR.AI;      //AStarList
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;

using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.GameConfiguration;

public class UnitModifierTracker : IDisposable
{
    private Dictionary<int, AStarList<UnitModifier>> modifierTable = new Dictionary<int, AStarList<UnitModifier>>();

    private ITime timeProvider;

    #region IDisposable implementation
    public void Dispose()
    {
        this.modifierTable.Clear();
    }
    #endregion

    public UnitModifierTracker(ITime pTimeProvider)
    {
        this.timeProvider = pTimeProvider;
    }

    public void Update(ITime pTimeProvider)
    {
        foreach(var keyAndValue in this.modifierTable)            
        {
            AStarList<UnitModifier> modifierList = keyAndValue.Value;
            // The test holds while StartTime + Duration is at or after the current time. For
            // example, start 10 and duration 3 still pass at time 13 and fail at 13.5.
            modifierList.FastRemoveUnless((UnitModifier modifier, float param) =>
            {
                return modifier.StartTime + modifier.Duration >= param;
            }, pTimeProvider.Time );
        }
    }

    /// <summary>
    /// Modifiers of the same type stack: each call adds a new entry, and the list for that type is
    /// created on first use.
    /// </summary>
    public void AddModifier(UnitModifierType pType, float pDuration, object pData = null)
    {
        AStarList<UnitModifier> modifierList;
        if (!this.modifierTable.TryGetValue((int)pType, out modifierList))
        {
            modifierList = new AStarList<UnitModifier>();
            this.modifierTable[(int)pType] = modifierList;
        } 

        modifierList.Add(new UnitModifier() {
            ModifierType = pType,
            Duration = pDuration,
            StartTime = this.timeProvider.Time,
            Data = pData
        });
    }

    public void RemoveModifiersOfType(UnitModifierType pType)
    {
        AStarList<UnitModifier> modifierList;
        if (this.modifierTable.TryGetValue((int)pType, out modifierList))
        {            
            // The emptied list stays in the table, so GetModifiers returns an empty list, not
            // null, and HasModifier returns false.
            modifierList.Clear();
        }      
    }

    public AStarList<UnitModifier> GetModifiers(UnitModifierType pType)
    {
        AStarList<UnitModifier> modifierList = null;
        this.modifierTable.TryGetValue((int)pType, out modifierList);
        // Returns the stored list itself, so callers see later additions and expiries.
        return modifierList;
    }

    public bool HasModifier(UnitModifierType pType)
    {
        AStarList<UnitModifier> modifierList = GetModifiers(pType);
        return modifierList != null && modifierList.Count > 0;
    }
}
