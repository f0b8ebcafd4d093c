/*
 * Shows tombstones where soldiers and heroes die and removes them after a timeout. Soldier
 * tombstones come from a stack pool preallocated to MaxSoldierTombstones. They are recycled when
 * they expire or when the cap forces out the oldest one. Hero tombstones are instantiated per
 * quality colour and destroyed on expiry. Each kind sits in a queue in spawn order, so the oldest
 * is always at the front. Init must run before any spawn, and UpdateTombstones must be called by
 * the owner to expire entries.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Utils;
using JALVEDOR.Pool.Generic;
using UnityEngine;

public class TombstoneManager : MonoBehaviourBase
{
	private struct TombstoneRef
	{
		public GameObject TombstoneInstance;
		/// <summary>
		/// Taken from BattleUtils.Time, the same clock UpdateTombstones compares against.
		/// </summary>
		public float SpawnTime;
	}

	private class TombstonePool : StackPool<GameObject>
	{
		/// <summary>
		/// The allocator makes inactive instances parented under pDefaultParent. Preallocation
		/// pushes pPreallocateCount of them into the pool up front.
		/// </summary>
		public TombstonePool(GameObject pPrefab, Transform pDefaultParent, int pPreallocateCount = 0)
			: base(() => { return Allocate(pPrefab, pDefaultParent); }, Destroy)
		{
			for (int i = 0; i < pPreallocateCount; i++)
			{
				this.Recycle(Allocate(pPrefab, pDefaultParent));
			}
		}

		private static GameObject Allocate(GameObject pPrefab, Transform pParent)
		{
			GameObject instance = (GameObject)UnityEngine.Object.Instantiate(pPrefab);
			instance.SetActive(false);
			instance.transform.parent = pParent;
			return instance;
		}

		private static void Destroy(GameObject pObject)
		{
			UnityEngine.MonoBehaviour.Destroy(pObject);
		}
	}

	[SerializeField] private float SoldierTombstoneTimeoutSec;
	[SerializeField] private float HeroTombstoneTimeoutSec;
	/// <summary>
	/// A value of 0 or less turns off the cap in SpawnSoldierTombstone.
	/// </summary>
	[SerializeField] private int MaxSoldierTombstones = 120;
	[SerializeField] private GameObject SoldierTombstonePrefab;
	[SerializeField] private GameObject GreenTombstonePrefab;
	[SerializeField] private GameObject BlueTombstonePrefab;
	[SerializeField] private GameObject PurpleTombstonePrefab;
	private Queue<TombstoneRef> activeSoldierTombstones;
	private Queue<TombstoneRef> activeHeroTombstones;
	private TombstonePool soldierTombstonePool;
	private bool Initialized;

	/// <summary>
	/// Does nothing before Init. Otherwise it destroys every live tombstone of both kinds, empties
	/// both queues and disposes the pool.
	/// </summary>
	public void Cleanup()
	{
		if (Initialized)
		{
			foreach (var item in activeSoldierTombstones)
			{
				Destroy(item.TombstoneInstance);
			}
			activeSoldierTombstones.Clear();

			foreach (var item in activeHeroTombstones)
			{
				Destroy(item.TombstoneInstance);
			}
			activeHeroTombstones.Clear();

			soldierTombstonePool.Dispose();
		}
	}

	/// <summary>
	/// White and unlisted qualities have no prefab. They get an empty placeholder GameObject, which
	/// is still tracked and expired like a real tombstone.
	/// </summary>
	public void SpawnHeroTombstone(Vector3 pLocation, HeroQuality pColour)
	{
		GameObject prefab = GetHeroPrefabByColour(pColour);
		GameObject instance =
			prefab != null
			? (GameObject)UnityEngine.Object.Instantiate(prefab)
			: new GameObject("MissingHeroTombstonePrefab");
		ActivateTombstoneObject(instance, pLocation, activeHeroTombstones);
	}

	public void SpawnSoldierTombstone(Vector3 pLocation)
	{
		// At the cap the oldest entry is recycled first. With the cap at 120 and 120 active, the
		// count drops to 119 and the new spawn brings it back to 120.
		if (MaxSoldierTombstones > 0 && activeSoldierTombstones.Count >= MaxSoldierTombstones)
		{
			RemoveOldestSoldierTombstone();
		}

		GameObject tombstoneObject = soldierTombstonePool.Acquire();
		if (tombstoneObject != null)
		{
			ActivateTombstoneObject(tombstoneObject, pLocation, activeSoldierTombstones);
		}
	}

	public void Init()
	{
		base.Awake();
		activeSoldierTombstones = new Queue<TombstoneRef>();
		activeHeroTombstones = new Queue<TombstoneRef>();
		// The pool is preallocated to the cap. If no soldier prefab is assigned, a named empty
		// object is cloned instead.
		soldierTombstonePool = new TombstonePool(SoldierTombstonePrefab ?? new GameObject("MissingSoldierTombstonePrefab"), this.transform, MaxSoldierTombstones);
		Initialized = true;
	}

	private void ActivateTombstoneObject(GameObject pInstance, Vector3 pLocation, Queue<TombstoneRef> pTrackingList)
	{
		pInstance.transform.position = pLocation;
		pInstance.SetActive(true);
		pTrackingList.Enqueue(new TombstoneRef()
		{
			SpawnTime = BattleUtils.Time.Time,
			TombstoneInstance = pInstance,
		});
	}

	private GameObject GetHeroPrefabByColour(HeroQuality pColour)
	{
		switch (pColour)
		{
			case HeroQuality.Green:
				return GreenTombstonePrefab;

			case HeroQuality.Blue:
				return BlueTombstonePrefab;

			case HeroQuality.Purple:
				return PurpleTombstonePrefab;

			case HeroQuality.White:
				return null;

			default:
				return null;
		}
	}

	/// <summary>
	/// Soldier tombstones are deactivated and returned to the pool for reuse rather than destroyed.
	/// </summary>
	private void RemoveOldestSoldierTombstone()
	{
		GameObject instance = activeSoldierTombstones.Dequeue().TombstoneInstance;
		instance.SetActive(false);
		soldierTombstonePool.Recycle(instance);
	}

	/// <summary>
	/// A timeout of 0 or less disables expiry for that kind. Because each queue is in spawn order,
	/// the loops stop at the first entry that has not expired. With a 10 s timeout, an entry
	/// spawned at 5 is removed once time exceeds 15, but not at exactly 15.
	/// </summary>
	public void UpdateTombstones()
	{
		float time = BattleUtils.Time.Time;

		if (SoldierTombstoneTimeoutSec > 0.0f)
		{
			while (activeSoldierTombstones.Count > 0 && time > activeSoldierTombstones.Peek().SpawnTime + SoldierTombstoneTimeoutSec)
			{
				RemoveOldestSoldierTombstone();
			}
		}

		if (HeroTombstoneTimeoutSec > 0.0f)
		{
			while (activeHeroTombstones.Count > 0 && time > activeHeroTombstones.Peek().SpawnTime + HeroTombstoneTimeoutSec)
			{
				TombstoneRef tombstoneRef = activeHeroTombstones.Dequeue();
				Destroy(tombstoneRef.TombstoneInstance);
			}
		}
	}

	/// <summary>
	/// Clears the flag after cleanup so a later Cleanup call does nothing until Init runs again.
	/// </summary>
	void OnDestroy()
	{
		Cleanup();
		this.Initialized = false;
	}
}
