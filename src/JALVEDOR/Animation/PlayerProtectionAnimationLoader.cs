/*
 * Shows a protection animation, parented to this object, while the player's protection timestamp
 * is still ahead of the current time, and destroys it once that time has passed. Start subscribes
 * to the data container's change event and runs the handler once; OnDestroy unsubscribes.
 */
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.Animation
{

	public class PlayerProtectionAnimationLoader : MonoBehaviour
	{
		/// <summary>
		/// Prefabs
		/// </summary>
		public GameObject ProtectionAnimPrefab;
		/// <summary>
		/// Null whenever no animation is shown, so only one instance is created.
		/// </summary>
		GameObject ProtectionAnimInstance;

		DataContainer<PlayerData> playerResourceDataContainer;

		void Start()
		{
			playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_PROTECTION");
			playerResourceDataContainer.OnDataChanged += PlayerDataChangedHandler;
			// Applies the current data right away instead of waiting for the first change.
			PlayerDataChangedHandler(playerResourceDataContainer.Data);
		}

		void PlayerDataChangedHandler(PlayerData pPlayerData)
		{
			GameObject battleContext = GameObject.Find("PlayerViewGameSceneContextParentObject");
			// While the named scene object exists, any existing instance is left untouched.
			if (battleContext != null)
			{
				return;
			}
			if (pPlayerData != null)
			{
				if (pPlayerData.ProtectTimeStamp > Time.GetCurrentTimeStampSec()
				    && ProtectionAnimPrefab != null
				    && ProtectionAnimInstance == null)
				{
					ProtectionAnimInstance = (GameObject)Instantiate(ProtectionAnimPrefab);
					ProtectionAnimInstance.transform.parent = transform;

				}
				if (pPlayerData.ProtectTimeStamp <= Time.GetCurrentTimeStampSec()
				    && ProtectionAnimInstance != null)
				{
					Destroy(ProtectionAnimInstance);
					ProtectionAnimInstance = null;
				}
			}
		}

		void OnDestroy()
		{
			playerResourceDataContainer.OnDataChanged -= PlayerDataChangedHandler;
		}
	}
}
