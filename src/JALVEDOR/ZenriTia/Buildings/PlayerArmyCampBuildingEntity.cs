/*
 * Keeps the army camp's soldier state: a per-type count of finished soldiers, and a queue of
 * soldier types in training whose head is the one being trained now. Adding finished soldiers
 * spawns scene units through PlayerArmyCampUnitSpawner. The spawner's callback counts down an
 * initial-load target and raises SoldiersLoaded when it reaches zero; once loading is over, it
 * plays creation effects instead. Both lists are published to DataCenter only when
 * UpdateCompletedSoldiersSharedData or UpdateCreatingSoldiersSharedData is called, through two
 * containers that wrap one ArmyCampSharedData. Dispose removes the DataCenter entries and the
 * manager and notification subscriptions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.ZenriTia.Soldier;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;

namespace JALVEDOR.ZenriTia.Buildings 
{
	/// <summary>
	/// Player village army camp building entity.
	/// </summary>
	public class PlayerArmyCampBuildingEntity : PlayerBuildingEntity
	{
		/// <summary>
		/// Per-type record of finished soldiers; its hash code is simply SoldierId.
		/// </summary>
		private class SoldierCompletedInfo
		{
			public SoldierCompletedInfo (int pSoldierId)
			{
				SoldierId = pSoldierId;
			}

			public int SoldierId {get; private set;}
			public int Quantity {get; set;}


			public override bool Equals (object obj)
			{
				var info = obj as SoldierCreatingInfo;
				
				return info != null && info.SoldierId == SoldierId;
			}

			public override int GetHashCode ()
			{
				return SoldierId;
			}
			
			public override string ToString() 
			{
				return string.Format("[SoldierCompletedInfo: SoldierId={0}, Quantity={1}]",
					SoldierId, Quantity);
			}
		}

		/// <summary>
		/// Queue entry for one soldier type: Quantity is the units still in training, TotalTime
		/// their summed build seconds, and Timestamp the second at which the current unit started,
		/// with 0 meaning not started yet.
		/// </summary>
		private class SoldierCreatingInfo : SoldierCompletedInfo
		{
			public SoldierCreatingInfo (int pSoldierId)
				: base (pSoldierId)
			{
				TotalTime = 0;
				Timestamp = 0;
				Quantity = 0;
			}

			public int TotalTime {get; set;}
			public int Timestamp {get; set;}
			
			public override string ToString() 
			{
				return string.Format("[SoldierCreatingInfo: SoldierId={0}, Quantity={1} TotalTime={2}, Timestamp={3}]",
					SoldierId, Quantity, TotalTime, Timestamp);
			}
		}

		/// <summary>
		/// Keyed by soldier ID; an entry is removed when its quantity drops to zero.
		/// </summary>
		private Dictionary<int, SoldierCompletedInfo> completedSoldierData;
		/// <summary>
		/// Ordered training queue: the first node is the type being trained now, and new types are
		/// appended at the end.
		/// </summary>
		private LinkedList<SoldierCreatingInfo> creatingSoldierData;
		private ArmyCampSharedData sharedData;
		/// <summary>
		/// Both containers wrap the same sharedData instance under IDs derived from IndexId; each
		/// Update*SharedData call notifies only its own container.
		/// </summary>
		private DataContainer<ArmyCampSharedData> completedSoldierSharedData;
		private DataContainer<ArmyCampSharedData> creatingSoldierSharedData;
		
		private PlayerArmyCampUnitSpawner unitSpawner;
		
		/// <summary>
		/// Positive while initial spawns are pending, 0 before any, and -1 once loading has
		/// finished or a notification has declared it finished. While it is not negative, every
		/// added soldier raises it.
		/// </summary>
		private int soldierLoadingTarget;
		/// <summary>
		/// Guards SetSceneObject, which the base constructor calls before these fields are
		/// assigned.
		/// </summary>
		private bool isInitialized;

		public PlayerArmyCampBuildingEntity (int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord,
			GameObject pInstantiatedObject) 
			: base (pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
		{
			completedSoldierData = new Dictionary<int, SoldierCompletedInfo>();
			creatingSoldierData = new LinkedList<SoldierCreatingInfo>();
			sharedData = new ArmyCampSharedData();
			// The IDs come from pIndexId; Dispose removes the entries using the same IDs through
			// IndexId.
			completedSoldierSharedData = DataCenter.Instance.CreateData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(pIndexId), sharedData);
			creatingSoldierSharedData = DataCenter.Instance.CreateData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(pIndexId), sharedData);

			unitSpawner = new PlayerArmyCampUnitSpawner(this);
			unitSpawner.MobileUnitSpawned += MobileUnitSpawnedEventHandler;

			var buildingManager = pBuildingMan as PlayerBaseBuildingManager;
			if (buildingManager != null)
			{
				// Only a PlayerBaseBuildingManager supplies the deselection event; with any other
				// manager, the spawner receives no deselection calls.
				buildingManager.BuildingDeselectedEvent += BuildingDeselectedEventHandler;
			}

			// The load-finished notification forces the target to -1, so later spawns play effects
			// instead of counting toward SoldiersLoaded.
			NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED", SetTargetLoadNone);
			soldierLoadingTarget = 0;
			isInitialized = true;
		}

		/// <summary>
		/// Raised when the initial-load countdown reaches zero.
		/// </summary>
		public event Action<PlayerArmyCampBuildingEntity> SoldiersLoaded;

		public bool IsCreatingSoldiers ()
		{
			return creatingSoldierData.Count > 0;
		}

		public bool IsCreatingSoldier (int pSoldierId)
		{
			return GetSoldierCreatingInfo(pSoldierId, true) != null;
		}

		public bool HasCompletedSoldiers ()
		{
			return completedSoldierData.Count > 0;
		}

		public bool HasCompletedSoldier (int pSoldierId)
		{
			return completedSoldierData.ContainsKey(pSoldierId);
		}
		
		public bool IsArmyCampFull ()
		{
			bool result = false;
			int spaceUsed = CalculateCompletedSoldiersSpace();

			// Capacity comes from the level data only when it is barrack level data; otherwise the
			// camp never reports full. For example, capacity 20 with four soldiers of space 5 uses
			// 20, so the camp is full.
			var armyCampLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as BarrackBuildingLevelData;
			if (armyCampLevelData != null)
			{
				result = spaceUsed >= armyCampLevelData.SoldiersTotalNumber;
			}

			return result;	
		}
		
		private int CalculateCompletedSoldiersSpace ()
		{
			int usedSpace = 0;
			foreach (SoldierCompletedInfo creationInfo in completedSoldierData.Values)
			{
				// Soldier IDs with no data add no space; each known type adds Space times
				// Quantity.
				var soldierLevelData = GameData.Instance.SoldierData.GetSoldierData(creationInfo.SoldierId);
				if (soldierLevelData != null)
				{
					int soldierSpace = soldierLevelData.Space * creationInfo.Quantity;
					usedSpace += soldierSpace;
				}
			}
			
			return usedSpace;
		}
		
		#region Events
		
		/// <summary>
		/// Mobile units spawned event handler.
		/// </summary>
		private void MobileUnitSpawnedEventHandler (BuildingBoundMobileUnit pUnit)
		{
			// Initial load counts down: target 3 becomes 2, 1, 0, and at 0 SoldiersLoaded fires
			// and the target is parked at -1, so later adds stop counting.
			if (soldierLoadingTarget > 0)
			{
				soldierLoadingTarget--;
				if (soldierLoadingTarget <= 0)
				{
					OnSoldiersLoaded();
					soldierLoadingTarget = -1;
				}
			}
			else
			{
				// Outside the load countdown, each spawn plays the creation effect at the new
				// unit's position; SceneObject is dereferenced here, so it must be set.
				var effectsPlayer = SceneObject.GetComponent<ArmyCampBuildingEffectsPlayer>();
				if (effectsPlayer != null)
				{
					effectsPlayer.OnSoldierCreated(pUnit.SceneObject.transform.position);
					
					UpdateSoldierBeingCreatedEffect();
				}
			}
			
			// The bubble shows whether there is still room in the camp.
			UpdateInfoBubble();
		}
		
		private void OnSoldiersLoaded ()
		{
			if (SoldiersLoaded != null)
			{
				SoldiersLoaded(this);
			}
		}
		#endregion
		
		public void ResetCompletedSoldiers ()
		{
			// Clears the counts only; units that were already spawned are not despawned here.
			completedSoldierData.Clear();
		}

		public void ResetSoldiersBeingCreated ()
		{
			creatingSoldierData.Clear();
		}
		
		public void AddCompleteSoldier (int pSoldierId, int pSoldierCount = 1)
		{
			PerformAddingNewCompleteSoldier(pSoldierId, pSoldierCount);
		}
		
		private void PerformAddingNewCompleteSoldier (int pSoldierId, int pSoldierCount)
		{
			// Get the completed soldier infos.
			SoldierCompletedInfo soldierCompletedInfo = null;
			if (completedSoldierData.ContainsKey(pSoldierId))
			{
				soldierCompletedInfo = completedSoldierData[pSoldierId];
			}
			else
			{
				soldierCompletedInfo = new SoldierCompletedInfo(pSoldierId);
				completedSoldierData[pSoldierId] = soldierCompletedInfo;
			}
			
			// Counted only while the load target is still tracked; once it is -1 it stays there.
			if (soldierLoadingTarget >= 0)
			{
				soldierLoadingTarget += pSoldierCount;
			}
			unitSpawner.SpawnNewUnit(pSoldierId, pSoldierCount);
			
			soldierCompletedInfo.Quantity += pSoldierCount;
		}
		
		private void SetTargetLoadNone ()
		{
			soldierLoadingTarget = -1;
		}
		
		public void SpeedUpSoldier (int pSoldierId, int pSoldierCount = 1)
		{
			// Speeding up moves units straight from the queue to the finished count. It is treated
			// as a cancel, so the queue timestamp is not advanced. The type must be queued,
			// because a missing entry comes back as null.
			var soldierCreatingInfo = GetSoldierCreatingInfo(pSoldierId, true);
			PerformRemovingSoldierBeingCreated(soldierCreatingInfo, true, pSoldierCount);
			
			PerformAddingNewCompleteSoldier(pSoldierId, pSoldierCount);
		}
		
		public void UpdateSoldiersBeingCreated (int pSoldierId, int pSoldierCount, int pNeedTime)
		{
			// Creates the queue entry at the back if this type is not queued yet.
			var creationInfo = GetSoldierCreatingInfo(pSoldierId);
			
			creationInfo.Quantity += pSoldierCount;
			creationInfo.TotalTime += pNeedTime;
			// Only a fresh entry gets a start time; adding to an existing entry keeps its start.
			// For example, 2 units of 30 s, then 1 more, give Quantity 3 and TotalTime 90 with the
			// first start unchanged.
			if (creationInfo.Timestamp <= 0)
			{
				creationInfo.Timestamp = Time.GetCurrentTimeStampSec();
			}
		}
		
		private SoldierCreatingInfo GetSoldierCreatingInfo(int pSoldierId, bool pReturnNullIfNotFound = false)
		{
			// Find the soldier info.
			SoldierCreatingInfo soldierCreatingInfo = null;
			// Linear search; the first matching entry wins.
			foreach (SoldierCreatingInfo creationInfo in creatingSoldierData)
			{
				if (creationInfo.SoldierId == pSoldierId)
				{
					soldierCreatingInfo = creationInfo;
					break;
				}
			}
			
			// A missing type is appended, unless the caller asked for null instead.
			if ((soldierCreatingInfo == null) && 
			    (pReturnNullIfNotFound == false))
			{
				soldierCreatingInfo = new SoldierCreatingInfo(pSoldierId);
				creatingSoldierData.AddLast(soldierCreatingInfo);
			}
			
			return soldierCreatingInfo;
		}
		
		public void CancelSoldiersBeingCreated (int pSoldierId, int pRemainingTime)
		{
			SoldierCreatingInfo soldierCreatingInfo = GetSoldierCreatingInfo(pSoldierId, true);
			
			// Removes one unit as a cancel, leaving the timestamp unchanged.
			PerformRemovingSoldierBeingCreated(soldierCreatingInfo, true, 1);
		}
		
		private void PerformRemovingSoldierBeingCreated (SoldierCreatingInfo pSoldierCreatingInfo, bool pWasCancelled, int pQuantity)
		{
			// Update the soldier's quantity.
			pSoldierCreatingInfo.Quantity -= pQuantity;
			
			// If the quantity is 0, remove from the list.
			// Otherwise update the time.
			if (pSoldierCreatingInfo.Quantity <= 0)
			{
				// Checked before removal, because afterwards First already refers to the next
				// entry.
				bool wasCurrentlyBeingCreated = (creatingSoldierData.First.Value == pSoldierCreatingInfo);
				creatingSoldierData.Remove(pSoldierCreatingInfo);
				
				// If the removed item was being created, restart the timer of the next one.
				if ((creatingSoldierData.Count > 0))
				{
					if (wasCurrentlyBeingCreated)
					{
						var firstCreation = creatingSoldierData.First.Value;
						int currentTimestamp = Time.GetCurrentTimeStampSec();
						// The new head restarts from now only when the removed entry was the head.
						firstCreation.Timestamp = currentTimestamp;
					}
				}
			}
			else
			{
				// TotalTime drops by the per-unit build time times the removed count. For a
				// finished unit, the start moves forward by the same amount. For example, 3 units
				// at 30 s with TotalTime 90 and start 1000: one finishes, leaving TotalTime 60 and
				// start 1030.
				pSoldierCreatingInfo.TotalTime -= GetCreationTime (pSoldierCreatingInfo.SoldierId) * pQuantity;
				if (!pWasCancelled)
				{
					pSoldierCreatingInfo.Timestamp += GetCreationTime (pSoldierCreatingInfo.SoldierId) * pQuantity; 
				}

				// Effects and bubble are refreshed only in this branch, not when the whole entry
				// is removed.
				UpdateSoldierBeingCreatedEffect();
				UpdateInfoBubble();
			}
		}
		
		public void ProcessSoldierCreated (int pSoldierId)
		{
			SoldierCreatingInfo soldierCreatingInfo = GetSoldierCreatingInfo(pSoldierId, true);
			// A finished unit leaves the queue as a non-cancelled removal, then joins the finished
			// count and is spawned.
			PerformRemovingSoldierBeingCreated(soldierCreatingInfo, false, 1);
			PerformAddingNewCompleteSoldier(pSoldierId, 1);
		}
		
		public void DeleteExistingSoldier (int pSoldierId)
		{
			SoldierCompletedInfo soldierCompletedInfo = null;
			if (completedSoldierData.ContainsKey(pSoldierId))
			{
				soldierCompletedInfo = completedSoldierData[pSoldierId];
			}
			// A delete request for a type with none finished is ignored.
			if ((soldierCompletedInfo == null) ||
			    (soldierCompletedInfo.Quantity == 0))
			{
				// Cannot delete a soldier if we have none!
				return;
			}
			
			soldierCompletedInfo.Quantity -= 1;
			// One unit is despawned per call.
			unitSpawner.DespawnUnit(pSoldierId);
			if (soldierCompletedInfo.Quantity <= 0)
			{
				completedSoldierData.Remove(soldierCompletedInfo.SoldierId);
			}
			
			var creationInfo = GetSoldierCreatingInfo(pSoldierId, true);
			// A queued entry of the same type restarts from now, with TotalTime rebuilt as
			// Quantity times build time; for example, 2 queued at 30 s give 60.
			if (creationInfo != null)
			{
				// Set the current time as time stamp.
				creationInfo.Timestamp = Time.GetCurrentTimeStampSec();
				
				// Calculate trainTime for the soldier.
				int trainTime = GetCreationTime (pSoldierId);
				creationInfo.TotalTime = creationInfo.Quantity * trainTime;
			}
			
			UpdateInfoBubble();
		}
		
		public void UpdateCompletedSoldiersSharedData ()
		{
			// Rebuilt from scratch on each call, so types that were removed disappear from the
			// shared data.
			sharedData.ResetCompletedSoldiers();
			foreach (KeyValuePair<int, SoldierCompletedInfo> kvp in completedSoldierData)
			{
				var data = new ArmyCampSharedData.SoldierCompleted(kvp.Key, kvp.Value.Quantity, -1);
				sharedData.AddCompletedSoldier(ref data);
			}
			
			completedSoldierSharedData.NotifyChange();
		}
		
		#region Update Graphics
		
		public override void SetSceneObject (GameObject pSceneObject)
		{
			base.SetSceneObject(pSceneObject);
			
			// During the base constructor this is false and the collections are still null, so
			// effects wait until construction has finished.
			if (isInitialized)
			{
				UpdateSoldierBeingCreatedEffect();
				UpdateInfoBubble();
			}
		}

		private void UpdateSoldierBeingCreatedEffect ()
		{
			if (SceneObject != null)
			{
				var effectsPlayer = SceneObject.GetComponent<ArmyCampBuildingEffectsPlayer>();
				if (effectsPlayer != null)
				{
					// The training effect runs only while something is queued and the camp still
					// has room.
					if (IsCreatingSoldiers() && !IsArmyCampFull())
					{
						// Start effect.
						effectsPlayer.OnBeginSoldierConstruction();
					}
					else
					{
						// Stop effect.
						effectsPlayer.OnEndSoldierConstruction();
					}
				}
			}
		}
		
		private void UpdateInfoBubble ()
		{
			if (SceneObject != null)
			{
				var buildingBubble = SceneObject.GetComponent<BuildingBubbleController>();
				// Unity's object-to-bool conversion makes a missing component count as false.
				if (buildingBubble)
					buildingBubble.ShowBubble(!IsArmyCampFull());
			}
		}
		#endregion
		
		public void UpdateCreatingSoldiersSharedData ()
		{
			sharedData.ResetCreatingSoldiers();
			UpdateSoldierBeingCreatedEffect();
			UpdateInfoBubble();
			
			foreach (SoldierCreatingInfo creationInfo in creatingSoldierData)
			{
				int creationTime = GetCreationTime(creationInfo.SoldierId);
				// finishTime is when this entry's current unit completes: TotalTime minus the time
				// for the other units, plus the start. For example, 3 units at 30 s with TotalTime
				// 90 and start 1000 give 90 - 60 = 30, so they finish at 1030.
				int leftTimeInQueue = creationInfo.TotalTime - creationTime * (creationInfo.Quantity - 1);
				int finishTime = leftTimeInQueue + creationInfo.Timestamp;
				
				var data = new ArmyCampSharedData.SoldierCreating(creationInfo.SoldierId, creationInfo.Quantity, finishTime, creationTime);
				sharedData.AddCreatingSoldier(ref data);
			}
			
			creatingSoldierSharedData.NotifyChange();
		}
		
		private int GetCreationTime (int pSoldierId)
		{
			var soldierConfig = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);

			// Level 0 is used unless the training center reports the soldier as available; the int
			// cast truncates BuildTime to whole seconds.
			int currentSoldierLevel = 0;
			if (TrainingCenterManager.Instance.IsSoldierAvailable(pSoldierId))
			{
				currentSoldierLevel = TrainingCenterManager.Instance.GetSoldierLevel(pSoldierId);
			}

			return (int)soldierConfig.LevelData[currentSoldierLevel].BuildTime;
		}

		private void BuildingDeselectedEventHandler (object sender, BuildingSelectionEventArgs e)
		{
			var building = e.Entity as BuildingEntity;

			if (building != null)
			{
				// Every deselected building reaches this handler; the spawner is told whether it
				// was this camp.
				unitSpawner.NotifyBuildingReplaced(building == this);
			}
		}

		public string GetDebugString ()
		{
			string output = "---------------\n";
			foreach (KeyValuePair<int, SoldierCompletedInfo> kvp in completedSoldierData)
			{
				output += kvp.Value.ToString() + "\n";
			}
			output += "---\n";
			foreach (SoldierCreatingInfo kvp in creatingSoldierData)
			{
				output += kvp.ToString() + "\n";
			}
			output += "---------------\n";
			
			return output;
		}
		
		public override void Dispose ()
		{
			// The collections are cleared and the DataCenter entries removed using the IDs from
			// construction; base.Dispose runs last and destroys the scene object.
			completedSoldierData.Clear();
			creatingSoldierData.Clear();
			
			DataCenter.Instance.Remove(ArmyCampSharedData.GetCompletedSoldierSharedDataId(IndexId));
			DataCenter.Instance.Remove(ArmyCampSharedData.GetCreatingSoldierSharedDataId(IndexId));
			
			var buildingManager = Manager as PlayerBaseBuildingManager;
			if (buildingManager != null)
			{
				buildingManager.BuildingDeselectedEvent -= BuildingDeselectedEventHandler;
			}

			soldierLoadingTarget = 0;
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED", SetTargetLoadNone);
			SoldiersLoaded = null;
			unitSpawner.Dispose();
			base.Dispose();
		}
	}
}
