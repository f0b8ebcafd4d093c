/*
 * Keeps every battle mobile unit in one AStarList and finds them by linear scans over server
 * index, hero type or unique id. Each lookup returns the first match in list order, or null. Units
 * can be inserted at an index or appended, replaced by index, or removed by unique id. Dispose
 * disposes every unit and then drops the list, so the container cannot be used afterwards.
 */
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Battle
{
	public class BattleHeroContainer
	{
		public BattleHeroContainer ()
		{
			allHeros = new AStarList<AbstractBattleMobileUnit>();
		}
		
		public void Dispose()
		{
			// Each unit is disposed before the list is cleared and set to null.
			foreach (AbstractBattleMobileUnit hero in allHeros)
			{	
				hero.Dispose();
			}
			allHeros.Clear();
			allHeros = null;
		}

		public AStarList<AbstractBattleMobileUnit> GetAllHeros()
		{
			return allHeros;
		}
		public BattleHeroMobileUnit GetHeroByServerIndex(int pServerIndex)
		{
			BattleHeroMobileUnit result = null;
			for (int i = 0; i < allHeros.Count; i++)
			{
				BattleHeroMobileUnit hero = allHeros[i] as BattleHeroMobileUnit;
				if (hero.HeroServerIndexId == pServerIndex)
				{
					result = hero;
					break;
				}
			}
			return result;
		}
		
		public BattleHeroMobileUnit GetHeroByType(int pTypeId)
		{
			BattleHeroMobileUnit result = null;
			for (int i = 0; i < allHeros.Count; i++)
			{
				BattleHeroMobileUnit hero = allHeros[i] as BattleHeroMobileUnit;
				if (hero.HeroTypeId == pTypeId)
				{
					result = hero;
					break;
				}
			}
			return result;
		}

		public AbstractBattleMobileUnit GetHeroByUniqueId(int pUniqueId)
		{
			AbstractBattleMobileUnit result = null;
			for (int i = 0; i < allHeros.Count; i++)
			{
				if (allHeros[i].UniqueUnitId == pUniqueId)
				{
					result = allHeros[i];
					break;
				}
			}
			return result;
		}
		
		public void AddHero(AbstractBattleMobileUnit pHeroUnit, int pIndex = -1)
		{
			// A negative index, including the default -1, appends at the end.
			if (pIndex < 0)
			{
				pIndex = allHeros.Count;
			}
			allHeros.Insert(pIndex, pHeroUnit);
		}
		
		public void ReplaceHeroAtIndex(AbstractBattleMobileUnit pHeroUnit, int pIndex)
		{
			allHeros.ReplaceWithExpansion(pIndex, pHeroUnit);
		}
		
		/// <summary>
		/// Matches by UniqueUnitId rather than by reference. Only the first matching unit is
		/// removed, and the method returns false when none matches.
		/// </summary>
		public bool RemoveHero(AbstractBattleMobileUnit pHeroUnit)
		{
			bool heroWasRemoved = false;
			int targetUnitId = pHeroUnit.UniqueUnitId;
			for (int i = 0; i < allHeros.Count; i++)
			{
				if (allHeros[i].UniqueUnitId == targetUnitId)
				{
					allHeros.RemoveAtIgnoreOrdering(i);
					heroWasRemoved = true;
					break;
				}
			}
			return heroWasRemoved;
		}
		
		private AStarList<AbstractBattleMobileUnit> allHeros;
	}
}
