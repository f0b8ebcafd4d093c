/*
 * Serializable record of one arena battle's outcome. The rank, rank change, honour change, winner
 * flag and attacker id are fixed in the constructor. Heroes on each side are appended afterwards
 * through AddAttackerHero and AddDefenderHero.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JALVEDOR.ZenriTia.FightClub {
[System.Serializable]
public class FightClubResultsData {
	
	public readonly int Rank;
	public readonly int RankChange;
	public readonly int HonourChange;
	public readonly bool IsAttackerVictorious;
	public readonly long attackerUserId;
	
	[System.Serializable]
	public struct FightClubResultHero {
		public int ID;
		public int Level;
		public bool isDead;
	}
	
	/// <summary>
	/// Created empty in the constructor and filled only through the Add methods, since the setters
	/// are private.
	/// </summary>
	public List<FightClubResultHero> AttackerHeroes { get; private set; }
	public List<FightClubResultHero> DefenderHeroes { get; private set; }
	
	public FightClubResultsData(int pRank, int pRankChange, int pHonourChange, bool pIsAttackerVictorious, long pAttackerUserId) {
		AttackerHeroes = new List<FightClubResultHero>();
		DefenderHeroes = new List<FightClubResultHero>();
		Rank = pRank;
		RankChange = pRankChange;
		HonourChange = pHonourChange;
		IsAttackerVictorious = pIsAttackerVictorious;
		attackerUserId = pAttackerUserId;
	}
	
	public void AddAttackerHero(int pID, int pLevel, bool pIsDead) {
		// All three fields of the struct local are assigned before it is added, which C# requires
		// before the value can be used.
		FightClubResultHero hero;
		hero.ID = pID;
		hero.Level = pLevel;
		hero.isDead = pIsDead;
		
		AttackerHeroes.Add(hero);
	}
	
	public void AddDefenderHero(int pID, int pLevel, bool pIsDead) {
		FightClubResultHero hero;
		hero.ID = pID;
		hero.Level = pLevel;
		hero.isDead = pIsDead;
		
		DefenderHeroes.Add(hero);
	}
}
}
