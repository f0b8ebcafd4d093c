/*
 * Scene marker that exposes only the lane assigned to it in the inspector.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.FightClub;

namespace JALVEDOR.ZenriTia.FightClub {
public class WaypointLocation : MonoBehaviour {
	
	[SerializeField]
	private FightClubConsts.DeploymentPosition lane;
	
	public FightClubConsts.DeploymentPosition GetLane() {
		return lane;
	}
}
}
