/*
 * Waits for game data to finish loading, then loads one unit per spawn point and plays a looping
 * MeshAnimator clip on each. When unitID is 200 or more, units come from HeroAssetManager;
 * otherwise they come from SoldierAssetManager. Each load is awaited by polling its array slot
 * each frame until the callback fills it. After that, every unit is moved to its spawn point and
 * started.
 */
using System.Collections;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using UnityEngine;

public class FXsMeshAnimation : MonoBehaviour {
	public Transform[] spawnLocation;
	private GameObject[] unit;
	
	public int unitID = 1;
	
	private string[] animationNames = {
		"Idle",
		"Walk",
		"Attack",
		"Die"
	};

	private IEnumerator Start() {
		yield return null;

		GameData.Instance.LoadAsynchronous(null);
		
		// Polls once per frame until loading reports done.
		while (!GameData.Instance.IsLoaded)
		{
			yield return null;
		}

		unit = new GameObject[spawnLocation.Length];
		
		for (int i = 0; i < spawnLocation.Length; i++)
		{
			if (unitID >= 200)
			{
				HeroAssetManager.Instance.GetHero(unitID, (short)1, GameAssetContext.Loading, (GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) => {
					unit[i] = unitObj;
				});
			}
			else
			{
				SoldierAssetManager.Instance.GetSoldier(unitID, 1, GameAssetContext.Loading, (GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) => {
					unit[i] = unitObj;
				});
			}
			
			while (unit[i] == null)
			{
				yield return null;
			}
		}

		for (int i = 0; i < spawnLocation.Length; i++)
		{
			unit[i].transform.position = spawnLocation[i].position;
			unit[i].transform.rotation = spawnLocation[i].rotation;
			
			MeshAnimator animator = unit[i].GetComponentInChildren<MeshAnimator>();
			// The spawn index picks the clip: 0 Idle, 1 Walk, 2 Attack, 3 Die.
			animator.Play(animationNames[i], true);
		}
	}
}
