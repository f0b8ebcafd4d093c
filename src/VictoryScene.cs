/*
 * Waits for game data, then loads soldier 10 at level 1 into two standing slots and one slot per
 * dead location, one request at a time. Standing units copy their location's position and rotation
 * and loop Idle. Dead units get a random yaw and play Die once.
 */
using UnityEngine;
using System.Collections;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Utilities;
using System;

public class VictoryScene : MonoBehaviour {
	public Transform[] standingLocations;
	private GameObject[] standingUnits;
    
	public Transform[] deadLocations;
	private GameObject[] deadUnits;

	IEnumerator Start () {
		standingUnits = new GameObject[standingLocations.Length];
		deadUnits = new GameObject[deadLocations.Length];

		JALVEDOR.ZenriTia.Data.GameData.Instance.LoadAsynchronous (null);
		while (!JALVEDOR.ZenriTia.Data.GameData.Instance.IsLoaded) 
		{
			yield return null;
		}

		SoldierAssetManager.Instance.GetSoldier(10, 1, GameAssetContext.Loading, delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
			standingUnits[0] = unitObj;
		});

		// Each wait polls the slot every frame until the load callback fills it. At least two
		// standing locations are needed.
		while (standingUnits[0] == null) {
			yield return null;
		}

		SoldierAssetManager.Instance.GetSoldier(10, 1, GameAssetContext.Loading, delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
			standingUnits[1] = unitObj;
		});

		while (standingUnits[1] == null) {
			yield return null;
		}

		// The callback captures i. Because the coroutine waits on deadUnits[i] before the loop
		// advances, i still names this slot when the callback runs.
		for (int i = 0; i < deadLocations.Length; i++) {
			
			SoldierAssetManager.Instance.GetSoldier(10, 1, GameAssetContext.Loading, delegate(GameObject unitObj, MobileUnitAssetManager.LoadedUnitInfo info) {
				deadUnits[i] = unitObj;
			});
			while (deadUnits[i] == null) {
				yield return null;
			}
		}
	
		for (int i = 0; i < standingUnits.Length; i++) {
			standingUnits[i].transform.position = standingLocations[i].position;
			standingUnits[i].transform.rotation = standingLocations[i].rotation;

			MeshAnimator animator = standingUnits[i].GetComponentInChildren<MeshAnimator>();
			animator.Play("Idle", true);
		}

		for (int i = 0; i < deadUnits.Length; i++) {
			deadUnits[i].transform.position = deadLocations[i].position;
			deadUnits[i].transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.up);

			MeshAnimator animator = deadUnits[i].GetComponentInChildren<MeshAnimator>();
			animator.Play("Die", false);
		}
	}
}
