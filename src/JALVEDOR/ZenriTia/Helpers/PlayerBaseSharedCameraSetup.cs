/*
 * On Awake, publishes this object's camera to the shared data center under the player-base camera
 * key.
 */
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Helpers
{
	public class PlayerBaseSharedCameraSetup : MonoBehaviour
	{
		void Awake()
		{
			DataCenter.Instance.CreateData<Camera>("JALVEDOR.ZenriTia.SharedData.PlayerBaseContextData.PLAYER_BASE_CAMERA", camera);
		}
	}
}
