/*
 * Plays a burst of resource items that fly from a building's HUD spot to the matching resource
 * icon in the main menu. SetData must run first: it hides every template, picks the
 * CollectionAnimUnit whose BuildingType matches the building and picks the icon the items fly to.
 * StartAnim then starts one delayed SingleProcess coroutine per item. Each coroutine spawns a copy
 * from UIPool, copies the template's local transform and hands the unit's motion settings to
 * HudResourcesCollectionAnimItem, which does the flying. spawnedAnimCount counts coroutines not
 * yet spawned, and the last one to spawn schedules this HUD's destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC.Manager;
using UnityEngine; 

namespace JALVEDOR.ZenriTia.UI
{
	public class HudResourcesCollectionAnim : TargetFollowingUI
	{
		public List<CollectionAnimUnit> animUnits;
		private CollectionAnimUnit targetUnit;
		private GameObject durationObj;
		private int spawnedAnimCount;
		private int buildingId = (int)Constant.Building.MONEY_MINE;

		void Awake()
		{
			SpaceOffsetY = 2.0f;
		}

		public void SetData(BuildingManagerNotification.FactoryBuildingInfo pInfo)
		{
			// Every template is hidden, and each spawned copy is set active on its own in
			// SingleProcess.
			foreach(CollectionAnimUnit unit in animUnits)
				unit.AnimPrefab.SetActive(false);
			buildingId = pInfo.data.ID;
			BuildingDataBag.BuildingType targetType = BuildingDataBag.BuildingType.Unkown;

			if(buildingId == (int)Constant.Building.MONEY_MINE)
			{
				durationObj = MainMenu.Instance.ResourcesMenu.MoneyIcon;
				targetType = BuildingDataBag.BuildingType.GoldMine;
			}
			else if(buildingId == (int)Constant.Building.MANA_MINE)
			{
				durationObj = MainMenu.Instance.ResourcesMenu.BoozeIcon;
				targetType = BuildingDataBag.BuildingType.ManaMine;
			}
			else if(buildingId >= (int)Constant.Building.STUMP_DEBRIS)
			{
				durationObj = MainMenu.Instance.ResourcesMenu.GoldIcon;
				targetType = BuildingDataBag.BuildingType.Debris;
			}
			targetUnit = animUnits.Find(u=>{return u.BuildingType == targetType;});

			if(targetUnit != null)
			{
				// Debris spawns one item per level, so level 3 gives 3 items. This writes into the
				// unit held in animUnits, so the count stays for later calls.
				if(buildingId >= (int)Constant.Building.STUMP_DEBRIS) 
				{
					targetUnit.SpawnCount = pInfo.level;
				}
			} 
			else 
			{
				return;
			}
		}

		public void StartAnim()
		{ 
			manager.UpdateSingleItem(followingData);
			SoundFXManager.Instance.PlaySoundFX(targetUnit.CollectionStartSFX_ID);
			spawnedAnimCount = 0;

			// StartCoroutine runs each SingleProcess up to its first wait right away, so the
			// counter reaches SpawnCount before any coroutine decrements it.
			for(int i = 0; i < targetUnit.SpawnCount; i ++)
			{
				spawnedAnimCount++;
				StartCoroutine(SingleProcess(i));
			}
		}

		/// <summary>
		/// Only active children are destroyed, and inactive children stay under this transform.
		/// </summary>
		public void CleanUp()
		{
			foreach(Transform child in transform)
			{ 
				if(child.gameObject.activeSelf)
				{
					Destroy(child.gameObject);
				}
			}
		}

		private IEnumerator SingleProcess(int pSpawnIndex)
		{
			// Item i waits StartAnimDelay plus SpawnInterval times (i + 1). With a delay of 0 and
			// an interval of 0.1, item 0 appears at 0.1 s and item 9 at 1.0 s.
			yield return new WaitForSeconds(targetUnit.StartAnimDelay + targetUnit.SpawnInterval + targetUnit.SpawnInterval * pSpawnIndex);

			GameObject newAnimObj = UIPool.Instance.Spawn(targetUnit.AnimPrefab);
			newAnimObj.transform.parent = transform;
			newAnimObj.transform.localPosition = targetUnit.AnimPrefab.transform.localPosition;
			newAnimObj.transform.localEulerAngles = targetUnit.AnimPrefab.transform.localEulerAngles;
			newAnimObj.transform.localScale = targetUnit.AnimPrefab.transform.localScale;
			newAnimObj.SetActive(true);

			HudResourcesCollectionAnimItem hudResourcesCollectionAnimItem = newAnimObj.GetComponent<HudResourcesCollectionAnimItem>();
			hudResourcesCollectionAnimItem.Init(
				durationObj,
				GetRandomVector2(targetUnit.InitExplosionSpeedRange),
				targetUnit.MaxSpeed,
				targetUnit.MagnetSpeed,
				targetUnit.RotationRange,
				targetUnit.MinScale,
				targetUnit.MaxScale,
				targetUnit.CollectionPopSFX_ID
			);

			// The last coroutine to spawn destroys this HUD, and any items still parented under
			// it, 5 seconds later. With a SpawnCount of zero no coroutine runs, so this is never
			// reached.
			spawnedAnimCount--;
			if(spawnedAnimCount <= 0)
			{
				// Destory self
				Destroy(this.gameObject, 5.0f);
			}
		}

		/// <summary>
		/// Returns a random offset with x and y each in [-pFloat, pFloat] and z at 0; 1.6 gives
		/// components between -1.6 and 1.6.
		/// </summary>
		public Vector3 GetRandomVector2(float pFloat)
		{
			return new Vector2(UnityEngine.Random.Range(-pFloat,pFloat), UnityEngine.Random.Range(-pFloat,pFloat));
		}
	}

	[Serializable]
	public class CollectionAnimUnit
	{
		public BuildingDataBag.BuildingType BuildingType;
		public GameObject AnimPrefab;
		public float StartAnimDelay;

		public string CollectionStartSFX_ID = null;
		public string CollectionPopSFX_ID = null;

		public float InitExplosionSpeedRange = 1.6f;
		public float MagnetSpeed = 4.92f;
		public float MaxSpeed = 1.96f;

		public int SpawnCount = 10;
		public float SpawnInterval = 0.1f;
		public Vector3 RotationRange = new Vector3(15.0f,15.0f,-20.0f);

		public float MinScale = 0.8f;
		public float MaxScale = 1.5f;
	}
} // end of namespace JALVEDOR.ZenriTia.UI
