/*
 * Drives one row of the deploy bar, which shows either a soldier stack or a hero. SetSoldier and
 * SetHero fill the same widgets in different ways and record unitID, value and heroServerIndexID.
 * Any hero index other than -1 marks the row as a hero for GetIsHero, GetID and Select. For
 * heroes, SetHero subscribes once to the shared battle data so the health bar follows the
 * attacking copy of that hero. It also requests a skill effect that PlaySkillFiredFx later spawns
 * from the battle pool. Select reports the row through one of four notifications, chosen by unit
 * kind and by whether the row is used up.
 */
#region Using Statements

using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;

#endregion

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	///	Fusion of SoldierItemhud and HeroItemuhd
	/// </summary>
	public class DeployUnitItem : MonoBehaviour
	{
		/// <summary>
		/// Sentinel for heroServerIndexID that means the row holds a soldier; it is also the
		/// starting value of unitID.
		/// </summary>
		private const int INVALID_HERO_SERVER_INDEX_ID = -1;
		
		[SerializeField]
		private UISprite Icon = null;
		[SerializeField]
		private UISprite IconHero = null;
		[SerializeField]
		private UISprite SoldierBacking = null;
		[SerializeField]
		private UISprite HeroBacking = null;
		[SerializeField]
		private GameObject SelectSprite = null;
		/// <summary>
		/// SetGrayscale grays or restores every sprite listed here together.
		/// </summary>
		[SerializeField]
		private UISprite[] SpriteToGrayscale = {};
		
		[SerializeField]
		private UILabel ValueLabel= null;
		
		[SerializeField]
		private UISprite DeadSlash = null;
		[SerializeField]
		private UILabel StarLabel = null;
		[SerializeField]
		private UISlider HealthBar = null;
		
		private int unitID = INVALID_HERO_SERVER_INDEX_ID;
		private int value = 0;
		private int heroServerIndexID = INVALID_HERO_SERVER_INDEX_ID;
		
		private bool isUsedUp = false;
		
		/// <summary>
		/// Set when the asynchronous skill effect load answers; while it is null, PlaySkillFiredFx
		/// does nothing.
		/// </summary>
		private ParticleSystem heroSkillFiredFx;
		private DataContainer<BattleData> battleDataContainer;
		
		#region Public Properties

		public int UnitId	{ get { return unitID; }		}
		
		public int HeroServerId	{ get { return heroServerIndexID; }		}
		
		#endregion

		#region Event Handlers

		private void SetupDataContainers()
		{
			// Subscribes only on the first call, so repeated SetHero calls add one handler in
			// total, and OnDestroy removes that one.
			if (battleDataContainer == null)
			{
				battleDataContainer = DataCenter.Instance.GetData<BattleData>( "JALVEDOR.SharedData.BattleData" );
				battleDataContainer.OnDataChanged += BattleDataChangeHandler;
			}
		}

		private void OnDestroy()
		{
			if (battleDataContainer != null)
			{
				battleDataContainer.OnDataChanged -= BattleDataChangeHandler;
			}
		}

		private void BattleDataChangeHandler(BattleData pData)
		{
			// Soldier rows ignore battle updates because only heroes show a health bar.
			bool isHero = GetIsHero();
			if ( isHero )
			{
				HeroSharedBattleData attackerHero = GetSharedDataForAttackerHero(pData, heroServerIndexID);
				if (attackerHero != null)
				{
					SetHealthBar(attackerHero.Health, attackerHero.MaxHealth);
				}
			}
		}
		#endregion

		#region Public and Protected Functions

		/// <summary>
		/// Finds the shared battle data of this hero on the attacking side.
		/// </summary>
		private HeroSharedBattleData GetSharedDataForAttackerHero(BattleData pData, int pHeroServerIndexId)
		{
			HeroSharedBattleData attackerHero = null;

			foreach(KeyValuePair<int, HeroSharedBattleData> pair in pData.HeroData)
			{
				HeroSharedBattleData heroData = pair.Value;
				
				// Compares against the row's own HeroServerId property and requires AttackUnit, so
				// a defending entry with the same index is skipped.
				if (heroData.ServerIndexId == HeroServerId && heroData.AttackUnit)
				{
					attackerHero = heroData;
					break;
					
				}
			}
			// Null when no attacking hero matches; the caller then leaves the health bar
			// unchanged.
			return attackerHero;
		}
		
		
		private void SetHealthBar(float pCurrentHealth, float pMaxHealth)
		{
			if (HealthBar != null)
			{
				// Example: 30 of 120 health gives 0.25. The clamp keeps health above max or below
				// zero inside the slider's 0..1 range.
				float percent = pCurrentHealth / pMaxHealth;
				percent = Mathf.Clamp(percent, 0, 1);
				HealthBar.value = percent;
			}
		}

		public void SetSoldier(int pSoldierID, int pSoldierLevel, int pAmount, bool pIsDead)
		{
			// The object name is 1_ plus the ID padded to three digits, so ID 7 becomes 1_007;
			// hero rows use the 0_ prefix.
			name = "1_" + pSoldierID.ToString("D3");
			
			unitID = pSoldierID;
			value = pAmount;
			// Resetting to the sentinel makes GetIsHero false and sends Select to the soldier
			// notifications, even if this row held a hero before.
			heroServerIndexID = -1;
			
			// A stack with zero or a negative amount counts as used up and is grayed.
			isUsedUp = (pAmount <= 0);
			
			SoldierLevelData soldierData = GameData.Instance.SoldierData.GetSoldierLevelData(
				pSoldierID, 
				pSoldierLevel - 1); //for soldier we need to subtract 1 because the level always starts from 1.
			
			NGUITools.SetActive(SoldierBacking.gameObject, true);
			NGUITools.SetActive(HeroBacking.gameObject, false);
			
			Icon.spriteName = soldierData.Icon_s;
			Icon.MakePixelPerfect();

			SetGrayscale(isUsedUp);
			
			NGUITools.SetActive(this.Icon.gameObject, true);
			NGUITools.SetActive(this.IconHero.gameObject, false);
			NGUITools.SetActive(this.SelectSprite, false);
			
			NGUITools.SetActive(DeadSlash.gameObject, pIsDead);
			NGUITools.SetActive(this.HealthBar.gameObject, false);

			ValueLabel.text = TextHelper.GetFormattedText(1849, pAmount);
			
			StarLabel.text = pSoldierLevel.ToString(); //Use directly the level, because soldier levels start from 1, not 0

            // Drops any hero effect left from an earlier SetHero.
            heroSkillFiredFx = null;
		}
		
		public void SetHero(int pHeroID, int pLevel, int pServerIndexId, int pSkillId, bool pIsUsedUp, bool pIsDead)
		{
			name = "0_" + pHeroID.ToString("D3");
			
			// Kept for the comparison below, so the skill effect is requested only when the hero
			// ID changes.
			int oldHeroID = unitID;
			unitID = pHeroID;
			// For heroes, value holds the level, so GetValue returns the level here and the amount
			// for soldiers.
			value = pLevel;
			heroServerIndexID = pServerIndexId;
			isUsedUp = pIsUsedUp;
			
			// Must run before the handler call so battleDataContainer is set. Calling the handler
			// at once fills the health bar from current data instead of waiting for the next
			// change.
			SetupDataContainers();
			BattleDataChangeHandler(battleDataContainer.Data);
			
			HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroID);
			
			NGUITools.SetActive(SoldierBacking.gameObject, false);

			NGUITools.SetActive(HeroBacking.gameObject, true);
			IconHero.spriteName = heroData.IconS;
			IconHero.MakePixelPerfect();
			
			SetGrayscale(isUsedUp);
			
			NGUITools.SetActive(this.Icon.gameObject, false);
			NGUITools.SetActive(this.IconHero.gameObject, true);
			NGUITools.SetActive(this.SelectSprite, false);
			
			NGUITools.SetActive(DeadSlash.gameObject, pIsDead);
			NGUITools.SetActive(this.HealthBar.gameObject, true);
			
			HeroBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName( heroData.Quality );
			ValueLabel.text = TextHelper.GetFormattedText(1888, pLevel );
			StarLabel.text = heroData.Star.ToString();
			
            //Load fx
            if (oldHeroID != unitID)
            {
                heroSkillFiredFx = null;
                // The load is asynchronous: UpdateSkillUIFx stores the result later, and
                // heroSkillFiredFx stays null until then.
                Asset.HeroAssetManager.Instance.GetHeroSkillUIFx(pSkillId, UpdateSkillUIFx);
            }
		}

        private void UpdateSkillUIFx(ParticleSystem pSystem, int pSkillId)
        {
            heroSkillFiredFx = pSystem;
            // Registers the effect prefab with the battle pool so SpawnAndPlayEmitter can spawn it
            // from there.
            Battle.BattlePool.Instance.RegisterPrefab(heroSkillFiredFx.gameObject, 1);
        }

        public void PlaySkillFiredFx()
        {
            if (heroSkillFiredFx)
            {
                GameObject go = Battle.BattlePool.Instance.SpawnAndPlayEmitter(heroSkillFiredFx, transform, Vector3.zero);
                // Sets unit scale on the emitter spawned under this row's transform.
                go.transform.localScale = Vector3.one;
            }
        }

		public void Select()
		{
			// Used-up rows send the DEPLOYED messages and the others send UNDEPLOYED. Heroes send
			// their server index and soldiers their unit ID.
			if (!isUsedUp)
			{
				if (heroServerIndexID != INVALID_HERO_SERVER_INDEX_ID)
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_HERO", heroServerIndexID); 
				}
				else
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER", unitID); 
				}
			}
			else
			{
				if (heroServerIndexID != INVALID_HERO_SERVER_INDEX_ID)
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_HERO", heroServerIndexID);  
				}
				else
				{
					NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_SELECT_DEPLOYED_SOLDIER", unitID);  
				}
			}
		}
		
		private void SetGrayscale(bool pIsGrayscaled)
		{
			foreach (UISprite sprite in SpriteToGrayscale)
			{		
				sprite.IsGrayscaled = pIsGrayscaled;
			}
		}
		
		public void SetSelected()
		{
			NGUITools.SetActive(SelectSprite, true);
		}

		private void OnPress(bool isPressed)
		{
			// Turns gesture handling off while the row is held and back on when it is released.
			FingerGesturesController.Instance.IgnoreGestures = isPressed;
		}
		
		public int GetID()
		{
			// Heroes are identified by their server index and soldiers by their unit ID.
			return ( heroServerIndexID == INVALID_HERO_SERVER_INDEX_ID ) ? unitID : heroServerIndexID;
		}
		
		public int GetValue()
		{
			return value;
		}
		
		public bool GetIsHero()
		{
			return ( heroServerIndexID != INVALID_HERO_SERVER_INDEX_ID );
		}

		#endregion

	}
}
