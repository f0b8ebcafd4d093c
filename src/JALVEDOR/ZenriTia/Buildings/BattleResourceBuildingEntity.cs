/*
 * Resource storage building that turns damage taken into looted resources. MaxLootableAmount is
 * the stored amount times LootScale, which is the base scale times the battle modifier;
 * remainingLoot tracks what can still be taken. Each hit steals a share equal to damage over
 * MaxHealth and raises ResourceStolen with that amount. The fullness display shows stored amount
 * over capacity.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleResourceBuildingEntity : BattleBuildingEntity
    {
	    private const float MISSION_LOOT_SCALE = 1.0f;

	    private int remainingLoot;
	    private float baseLootScale = MISSION_LOOT_SCALE;
	    private float battleMaxLootModifier = 1.0f;

        public  BattleResourceBuildingEntity(int pIndexId,
        BuildingManager pBuildingMan,
        BaseBuildingData pEntityData,
        int pLevel,
        Point2D pTopLeftCoord,
        GameObject pInstantiatedObject,
        int pStorage)
        :base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            StoredAmount = pStorage;
            StorageBuildingLevelData data = GameData.Instance.BuildingData.GetBuildingLevelData(pEntityData.ID, pLevel) as StorageBuildingLevelData;
            // Without storage level data, StorageAmount stays 0, and SetSceneObject then shows the
            // building as empty.
            if (data != null)
            {
                StorageAmount = data.StorageAmount;

            }
		    
            BaseLootScale = MISSION_LOOT_SCALE;
		    // Entity IDs 4 and 6 map to Gold, and 5 and 7 to Crystal; any other ID keeps the
		    // enum's default.
		    if (EntityData.ID == 4 || EntityData.ID == 6)
		    {
			    TypeOfResource = ResourceType.Gold;
		    }
			else if (EntityData.ID == 5 || EntityData.ID == 7)
		    {
			    TypeOfResource = ResourceType.Crystal;
		    }
		    
		    remainingLoot = MaxLootableAmount;
        }

        public event ResourceStolenCallBack ResourceStolen;

        public int StoredAmount { get; private set; }
        public int StorageAmount { get; private set; }

        /// <summary>
        /// Write-only. Setting it recomputes remainingLoot from scratch, so loot already taken is
        /// no longer subtracted.
        /// </summary>
        public float BaseLootScale
        {
	        set
	        {
		        baseLootScale = value;
		        remainingLoot = MaxLootableAmount;
	        }
        }

        public float LootScale
        {
	        get { return baseLootScale * battleMaxLootModifier; }
        }

	    public float BattleMaxLootModifier
	    {
		    get{ return battleMaxLootModifier; }
		    set
		    {
			    // Rescales what is left instead of resetting it: 500 remaining at modifier 1.0
			    // becomes 250 when the modifier is set to 0.5.
			    remainingLoot = Mathf.RoundToInt(remainingLoot * value / battleMaxLootModifier);
				battleMaxLootModifier = value;
		    }
	    }

        public int MaxLootableAmount
        {
	        get
	        {
		        // A stored amount of 1000 with base scale 1.0 and modifier 0.5 gives 500.
		        return (int) System.Math.Round(StoredAmount*LootScale);
	        }
        }
        
		public ResourceType TypeOfResource { get; private set; }

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);
            UpdateFullnessVisualization(StorageAmount > 0 ? (float) StoredAmount / StorageAmount : 0.0f);
        }

        private void UpdateFullnessVisualization(float percent)
        {
            ResourceBuildingFullnessVisualization visualizer = SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
            if (visualizer != null && visualizer.enabled)
                visualizer.NotifyFullnessChanged(percent);
        }

        public override void ReceiveDamage(Damage pDamage)
        {
            DefendableBuildingLevelData defenderData = GameData.Instance.BuildingData.GetBuildingLevelData(EntityData.ID, Level) as DefendableBuildingLevelData;
            // Loot is worked out before the base applies the damage, so CurrentHealth and
            // IsDestroyed still describe the building before this hit.
            CalculateStolenResources(pDamage.GetAmount(defenderData.Defense.Type, 1.0f));
            base.ReceiveDamage(pDamage);
        }

        private void CalculateStolenResources(float amountOfDamage)
        {
			if (!IsDestroyed)
			{
                // The share matches the damage: 100 damage on 1000 max health with 500 lootable
                // steals 50. A hit that reaches current health, or a share larger than what is
                // left, takes all the remaining loot.
                int stolenResources = Mathf.RoundToInt(MaxLootableAmount * (amountOfDamage / MaxHealth));                
                if (amountOfDamage >= CurrentHealth || stolenResources > remainingLoot)
                {
                    stolenResources = remainingLoot;
                }
                remainingLoot -= stolenResources;
                if (ResourceStolen != null)
				{
                    ResourceStolen(IndexId, TypeOfResource, stolenResources);
				}

				ResourceBuildingEffectsPlayer resourceBuildingEffectsPlayer = SceneObject.GetComponent<ResourceBuildingEffectsPlayer>();
				// The effect plays only if the component exists and the OnResourceCollection bit
				// is set in ParticleFxMask.
				if(resourceBuildingEffectsPlayer && (ParticleFxMask & BattleBuildingParticleFXMask.OnResourceCollection) == BattleBuildingParticleFXMask.OnResourceCollection)
				{
					resourceBuildingEffectsPlayer.OnResourceStolen(stolenResources, MaxLootableAmount);
				}
			}
        }

        public delegate void ResourceStolenCallBack(int indexId, ResourceType resourceType, int resourceAmount);
    }
}
