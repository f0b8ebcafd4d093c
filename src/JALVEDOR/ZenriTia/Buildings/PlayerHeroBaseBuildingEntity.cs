/*
 * Ties a hero unit to a player building. The constructor looks up the hero for the stored index,
 * spawns its unit through a HeroBaseUnitSpawner, and subscribes to the manager's deselection event
 * so the unit's grid entity or path is refreshed afterwards. Once the unit arrives,
 * UpdateHeroStatus reads the shared hero data. A dead hero is held on the last Die frame with its
 * shadow hidden, and revival is triggered either by a Timer or by a data change showing the death
 * time has passed, whichever comes first. The info bubble shows when the hero ID is -1 or the
 * assigned hero's HeroSiteID is 0.
 */
using System;
using System.Collections;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Timers;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{

    public class PlayerHeroBaseBuildingEntity : PlayerBuildingEntity
    {
        
        
        #region Constructors
        public PlayerHeroBaseBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, GameObject pInstantiatedObject, int pHeroIndexID)
        : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
        {
            // BuildingHeroStorage keeps the index and is the key into the shared hero data;
            // BuildingHeroID holds the resolved ID once a spawn is requested.
            this.BuildingHeroStorage = pHeroIndexID;
			
			int heroID = HeroManager.Instance.GetHeroIDByIndex (pHeroIndexID);
            
            // With -1 this only creates the spawner and wires the handler, spawning nothing.
            SpawnNewUnit(heroID);

			this.shouldShowInfoBubble = heroID == -1;

            // Cached for revive handling; IsHeroDead and UpdateHeroStatus fetch the container
            // again themselves.
            this.playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");

            PlayerBaseBuildingManager playerBaseMan = pBuildingMan as PlayerBaseBuildingManager;
            if(playerBaseMan != null)
            { 
                // Removed again in Dispose.
                playerBaseMan.BuildingDeselectedEvent += BuildingDeselectedEventHandler;
            }
        }

        #endregion 

	    
	    #region Members
	    
	    
	    #endregion
	    
	    #region Properties
	    
		public HeroBaseUnitSpawner UnitSpawner { get; private set; }

        public int BuildingHeroStorage { get; set; }

        /// <summary>
        /// Set by SpawnNewUnit when a real ID is passed, reset to -1 by DespawnUnit.
        /// </summary>
        public int BuildingHeroID { get; set; }

        #endregion

        #region Events


        //The event called when the hero is loaded.
        public event Action HeroBaseLoaded;
        
        #endregion
        
        #region Methods

        //Pass -1 as the hero ID if you don't know the heroID at the time.
		public void SpawnNewUnit(int pHeroID, Action<BuildingBoundMobileUnit> pCallback = null)
	    {
            // The callback is stored even when pHeroID is -1, so it fires on whichever spawn
            // completes next; a later call replaces it.
            m_onSpawnCallback = pCallback;
            
			// Created once and reused for later spawns.
			if (UnitSpawner == null)
			{
				UnitSpawner = new HeroBaseUnitSpawner(this);
			}
	        // Removed before being added, so at most one handler is subscribed; it is removed
	        // again after a spawn completes.
	        UnitSpawner.HeroSpawned -= OnHeroMobileUnitSpawned;
	        UnitSpawner.HeroSpawned += OnHeroMobileUnitSpawned;
			if (pHeroID != -1)
			{
				BuildingHeroID = pHeroID;
				UnitSpawner.SpawnNewUnit(BuildingHeroID);
			}
	    }

        /// <summary>
        /// Relies on UnitSpawner, which the constructor's SpawnNewUnit call always creates.
        /// </summary>
        public void DespawnUnit()
	    {
            UnitSpawner.DespawnHero();
            BuildingHeroID = -1;
	    }

	    #endregion

        #region OverrideMethods

	    public override void SetSceneObject(GameObject pSceneObject)
	    {
            base.SetSceneObject(pSceneObject);
            // The new scene object carries its own bubble controller, so the bubble state is
            // applied again.
            UpdateInfoBubble();
	        
	    }
        #endregion
        
        #region Public ProtocolMethods

    	/// <summary>
		/// Updates the info bubble when the hero of the base changes.
		/// </summary>
		/// <param name="pHero">The hero of the base.</param>
		public void OnBaseHeroChange( HeroEntity pHero )
		{
			// A null hero leaves the previous bubble state unchanged.
			if (pHero != null)
			{
				this.shouldShowInfoBubble = pHero.HeroSiteID == 0;
				UpdateInfoBubble ();
			}
		}

		#endregion

		
        #region EventHandlers

		private void UpdateInfoBubble()
		{
			if (this.SceneObject!=null)
			{
				BuildingBubbleController bubbleController = this.SceneObject.GetComponent<BuildingBubbleController>();
				if (bubbleController)
				{
					bubbleController.ShowBubble (this.shouldShowInfoBubble);
				}
			}
		}

        /// <summary>
        /// Runs for every building the manager deselects, not only this one. With a dead hero, only
        /// this base's deselection matters: if UpdateGridEntity(…, false) returns true, the unit is
        /// moved to a random walkable tile of the building. With a live hero, this base's
        /// deselection re-registers the unit on it, and any other building's deselection makes the
        /// unit recompute its path.
        /// </summary>
        private void BuildingDeselectedEventHandler(object sender, BuildingSelectionEventArgs e)
        {
            BuildingEntity beingSelectedBuilding = e.Entity as BuildingEntity;
            if (m_mobileUnit !=null && !m_mobileUnit.IsDisposed)
            {
                if (IsHeroDead())
                {
                    if (beingSelectedBuilding == this && m_mobileUnit.UpdateGridEntity(beingSelectedBuilding, false))
                    {
                        Point2D newCoord = GridUtil.GetRandomBuildingWalkableTile(beingSelectedBuilding);
                        m_mobileUnit.PathFollower.SetPosition(newCoord);
                    }
                } else
                { 
                    if (beingSelectedBuilding == this)
                        m_mobileUnit.UpdateGridEntity(this);
                    else
                        m_mobileUnit.UpdatePath();
                }
            }
        }

        /// <summary>
        /// One-shot: the handler unsubscribes after the first spawn, and the stored callback is
        /// invoked once and cleared. Status is refreshed before HeroBaseLoaded so listeners already
        /// see a dead hero posed as dead.
        /// </summary>
        private void OnHeroMobileUnitSpawned(BuildingBoundMobileUnit pUnit)
        {
            m_mobileUnit = pUnit;

            MeshAnimatorSoundFXPlayer heroUnitSound = m_mobileUnit.SceneObject.GetComponent<MeshAnimatorSoundFXPlayer>();

            // Animator events no longer trigger sounds on the hero unit.
            heroUnitSound.IgnoreAnimatorEvents = true;

            UpdateHeroStatus();
            OnHeroBaseLoaded();
            UnitSpawner.HeroSpawned -= OnHeroMobileUnitSpawned;
            
            if (m_onSpawnCallback != null)
                m_onSpawnCallback(pUnit);
            m_onSpawnCallback = null;
        }

        private void OnHeroBaseLoaded()
        {
            if(HeroBaseLoaded != null)
			{
                HeroBaseLoaded();
			}
        }



        #endregion

        #region IDisposable Implementation

        public override void Dispose()
        {
			HeroBaseLoaded = null;

            // UnitSpawner is always set by the constructor. The data handler is removed whether or
            // not UpdateHeroStatus added it, since removing an absent delegate has no effect.
            UnitSpawner.Dispose();
			
			playerHeroDataContainer.OnDataChanged -= HeroDataChangeHandler;
            PlayerBaseBuildingManager playerBaseMan = Manager as PlayerBaseBuildingManager;
            if(playerBaseMan != null)
            { 
                playerBaseMan.BuildingDeselectedEvent -= BuildingDeselectedEventHandler;
            }
            
            base.Dispose();
        }

        /// <summary>
        /// Determines whether hero is dead.
        /// 
        /// </summary>
        /// <returns><c>true</c> if this instance is hero dead; otherwise, <c>false</c>.</returns>
        private bool IsHeroDead()
        {
            DataContainer<PlayerHeroData> playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData> ("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
            HeroEntity baseHero = playerHeroDataContainer.Data.GetHeroInfoByID ( BuildingHeroStorage );
            return baseHero != null && baseHero.DeathEndTime > Time.GetCurrentTimeStampSec ();
        }

#endregion

        /// <summary>
        /// Re-evaluates death from the shared hero data. It first removes the data handler and
        /// disposes any earlier timer, so repeated calls leave at most one of each. If DeathEndTime
        /// is still ahead and the unit is alive, it schedules revival: for example, DeathEndTime
        /// 1300 at now 1240 sends HERO_REVIVE_TIMER_STARTED with 60 and starts a 60-second Timer.
        /// </summary>
        public void UpdateHeroStatus ()
		{
			DataContainer<PlayerHeroData> playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData> ("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			HeroEntity baseHero = playerHeroDataContainer.Data.GetHeroInfoByID ( BuildingHeroStorage );
			playerHeroDataContainer.OnDataChanged -= HeroDataChangeHandler;
			
			if ( timer != null )
			{
				timer.Dispose();
				timer = null;
			}

			if ( baseHero != null && baseHero.DeathEndTime > Time.GetCurrentTimeStampSec () )
			{
				if ( m_mobileUnit!=null && !m_mobileUnit.IsDisposed)
				{
					m_mobileUnit.Activate(false);
					MeshAnimator heroAnimator = m_mobileUnit.SceneObject.GetComponent<MeshAnimator>();
					// Frames count from zero, so the last one is count minus one; equal start and
					// end frames hold the final death pose.
					int lastFrame = heroAnimator.GetAnimationFrameCount("Die")-1;
					heroAnimator.PlayRange( "Die", false, lastFrame, lastFrame );

					BlobShadow shadow = m_mobileUnit.SceneObject.GetComponent<BlobShadow>();
					if (shadow != null && shadow.ShadowObject != null) {
						shadow.ShadowObject.SetActive( false );
					}
					playerHeroDataContainer.OnDataChanged += HeroDataChangeHandler;
					float secondsUntilRevive = (float)(baseHero.DeathEndTime - Time.GetCurrentTimeStampSec ());

					NotificationCenter.Instance.Notify ( "HERO_REVIVE_TIMER_STARTED", baseHero.ServerIndexId, secondsUntilRevive );

					timer = new Timer( secondsUntilRevive );
					timer.Elapsed += ReviveHero;

				}
				// Runs for a dead hero even when no unit exists yet, because the coroutine waits
				// for a scene object before notifying.
				MonoBehaviourUtility.Instance.StartCoroutine( WaitToNotifyHeroDeath( baseHero ) );

			}

			
		}

		/// <summary>
		/// Checks once per frame until SceneObject is set, then sends HERO_KILLED with the seconds
		/// still left at that moment, rounded down.
		/// </summary>
		private IEnumerator WaitToNotifyHeroDeath( HeroEntity pBaseHero )
		{
			while ( this.SceneObject==null )
			{
				yield return null;
			}
			NotificationCenter.Instance.Notify ( "JALVEDOR.NC.Manager.Building.HERO_KILLED", IndexId, Mathf.FloorToInt((float)(pBaseHero.DeathEndTime - Time.GetCurrentTimeStampSec ())), this.SceneObject.transform );
		}
		
        /// <summary>
        /// Called either by the timer's Elapsed event or from HeroDataChangeHandler with the
        /// current timer. It reactivates the unit and shadow, drops the data handler, and calls
        /// NotifyChange so other listeners see the revive.
        /// </summary>
        public void ReviveHero(Timer pTimer)
        {
            if (m_mobileUnit != null && !m_mobileUnit.IsDisposed)
            {
                m_mobileUnit.Activate(true);
				
				BlobShadow shadow = m_mobileUnit.SceneObject.GetComponent<BlobShadow>();
				if (shadow != null && shadow.ShadowObject != null) {
					shadow.ShadowObject.SetActive( true );
				}
				playerHeroDataContainer.OnDataChanged -= HeroDataChangeHandler;
                playerHeroDataContainer.NotifyChange();
            }
            if (pTimer != null)
            {
                pTimer.Dispose();
            }
        }

		private void HeroDataChangeHandler (PlayerHeroData pData)
		{
			// Revives as soon as changed data shows DeathEndTime at or before now, without waiting
			// for the timer.
			if ( pData!= null && pData.GetHeroInfoByID( BuildingHeroStorage )!= null && pData.GetHeroInfoByID( BuildingHeroStorage ).DeathEndTime <= Time.GetCurrentTimeStampSec () )
			{
				ReviveHero( timer );
			}
		}
	    #region Members

	    /// <summary>
	    /// Set when the spawner reports the unit; checked against IsDisposed before each use.
	    /// </summary>
	    private BuildingBoundMobileUnit m_mobileUnit;
        
        private DataContainer<PlayerHeroData> playerHeroDataContainer;
        private Timer timer;
		private bool shouldShowInfoBubble;
        private Action<BuildingBoundMobileUnit> m_onSpawnCallback;
	    #endregion
    }
}
