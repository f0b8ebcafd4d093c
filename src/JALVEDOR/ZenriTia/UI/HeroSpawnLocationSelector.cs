/*
 * Turns a picked spawn position into a deploy request. It listens for DEPLOYMENT_POSITION_PICKED
 * from Start until OnDestroy. On each pick it reads the selected hero from the shared HUD data. It
 * sends DEPLOY with the hero id, lane and depth only if a hero is selected, the position belongs
 * to this selector's team and the hero is not already deployed.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.UI {
public class HeroSpawnLocationSelector : MonoBehaviour {
	
	public const int INVALID_HERO_ID = -1;
	
	[SerializeField]
	private FightClubConsts.Team teamForSpawningLocations;
	
	
	
	private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
	
	/// <summary>
	/// Refreshed from the shared HUD data on every pick, so it holds a value only while a pick is
	/// being handled.
	/// </summary>
	private int currentlySelectedHeroServerId = INVALID_HERO_ID;
	
	// Use this for initialization
	void Start() {
		// The container is looked up in Start, so the shared HUD data must already be registered
		// by then.
		fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
		NotificationCenter.Instance.AddListener<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>(NC.Context.FightClubContextNotification.DEPLOYMENT_POSITION_PICKED, OnDeploymentPositionClicked);
	}
	
	void OnDestroy() {
		NotificationCenter.Instance.RemoveListener<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>(NC.Context.FightClubContextNotification.DEPLOYMENT_POSITION_PICKED, OnDeploymentPositionClicked);
	}
	
	private void OnDeploymentPositionClicked(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, FightClubConsts.Team pTeam) {
		// The selection is taken from the shared model, not from any earlier pick, so a change
		// made elsewhere is used at once.
		currentlySelectedHeroServerId = fightClubBattleHudDataContainer.Data.CurrentSelectedHeroId;
		
		bool heroIsSelected = currentlySelectedHeroServerId != INVALID_HERO_ID;
		// A selector only responds to positions of its own configured team, so one selector can
		// exist per team.
		bool positionIsOfCorrectTeam = pTeam == teamForSpawningLocations;
		bool heroIsNotDeployed = !fightClubBattleHudDataContainer.Data.IsDeployed(currentlySelectedHeroServerId);
		
		// All three conditions must hold. If any fails, the pick is ignored and nothing is sent.
		bool canSpawn = heroIsSelected && positionIsOfCorrectTeam && heroIsNotDeployed;
		
		if( canSpawn) {
			NotificationCenter.Instance.Notify<int, FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition>(NC.Context.FightClubContextNotification.DEPLOY, currentlySelectedHeroServerId, pLane, pDepth);
			currentlySelectedHeroServerId = INVALID_HERO_ID;
		}
	}

}
}
