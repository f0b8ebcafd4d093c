/*
 * Clickable scene marker whose lane, depth and team are set in the inspector. On click it
 * broadcasts DEPLOYMENT_POSITION_PICKED with those three values.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.FightClub {
	public class SpawnLocation : MonoBehaviour {
		
		[SerializeField]
		private FightClubConsts.DeploymentPosition lane;

		[SerializeField]
		private FightClubConsts.SubPosition depth;
		
		[SerializeField]
		private FightClubConsts.Team team;
		
		public FightClubConsts.DeploymentPosition GetLane() {
			return lane;
		}
		
		public FightClubConsts.Team GetTeam() {
			return team;
		}
		
		public FightClubConsts.SubPosition GetDepth() {
			return depth;
		}
		
		/// <summary>
		/// Handles the UI click message sent to this object. Listeners filter the broadcast by the
		/// team it carries.
		/// </summary>
		void OnClick() {
			NotificationCenter.Instance.Notify<FightClubConsts.DeploymentPosition, FightClubConsts.SubPosition, FightClubConsts.Team>(NC.Context.FightClubContextNotification.DEPLOYMENT_POSITION_PICKED, lane,depth, team);
		}
	}
}
