/*
 * Holds a battle's mobile units in one list that callers can read directly through GetAllSoldiers.
 * Soldiers are inserted at an index or appended, and are removed by matching UniqueUnitId. Dispose
 * also disposes every unit it holds.
 */
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Battle
{
public class BattleSoldierContainer
{
    public BattleSoldierContainer()
    {
        this.allSoldiers = new AStarList<AbstractBattleMobileUnit>();
    }
        
    public void Dispose()
    {       
        AbstractBattleMobileUnit unit;
        var enumerator = allSoldiers.GetEnumerator();
        while (enumerator.MoveNext())
        {
            unit = enumerator.Current;
            unit.Dispose();
        }
        allSoldiers.Clear();
        // After this the list field is null, so GetAllSoldiers returns null and the other members
        // cannot be used.
        allSoldiers = null;
    }
       
    public AStarList<AbstractBattleMobileUnit> GetAllSoldiers()
    {
        return allSoldiers;
    }
        
    /// <summary>
    /// A negative index means append, for example an index of -1 on 4 soldiers inserts at 4. Any
    /// other index must be within 0..Count.
    /// </summary>
    public void AddSoldier(BattleSoldierMobileUnit pSoldierUnit, int pIndex = -1)
    {
        if (pIndex < 0)
        {
            pIndex = this.allSoldiers.Count;
        }
        this.allSoldiers.Insert(pIndex, pSoldierUnit);
    }
         
    public bool RemoveSoldier(BattleSoldierMobileUnit pSoldierUnit)
    {
        bool removed = false;
        int unitUniqueId = pSoldierUnit.UniqueUnitId;

        for (int i = 0; i < this.allSoldiers.Count; i++)
        {
            if (this.allSoldiers[i].UniqueUnitId == unitUniqueId)
            {
				// Only the first unit with a matching id is removed, and the method returns false
				// when none matches.
				this.allSoldiers.RemoveAtIgnoreOrdering(i);
                removed = true;
                break; // no more special logic, we can exit here
            }
        }
            
        return removed;
    }
        
    private AStarList<AbstractBattleMobileUnit> allSoldiers;       
}
}
