/*
 * Plays a recorded battle forward one simulated frame at a time inside a coroutine. It puts replay
 * time, replay input and a dummy camera into BattleUtils and fires the recorded deploy events on
 * their frames. Callers construct the controller, may adjust speed or set a warp target, and then
 * call StartBattle. The coroutine moves the state from WaitingStart to Started, and then to
 * Finished when time runs out. CancelReplay moves it to Cancelled instead and suppresses the
 * finish callback. Each Unity frame runs as many simulated frames as real time, the speed setting
 * or a pending warp call for.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.Util;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Replay
{
	public class ReplayProgressionController
	{
		/// <summary>
		/// Upper limit on simulated frames per Unity frame while warping, so a far target is
		/// reached over several Unity frames.
		/// </summary>
		public const int MAXIMUM_WARP_SPEED = 100;
		/// <summary>
		/// Marks that no warp is pending.
		/// </summary>
		public const int NO_WARP_FRAME = -1;
		
		private enum InternalState
		{
			WaitingStart,
			Started,
			Finished,
			Cancelled
		}
		
		private ReplayTime replayTime;
		private ReplayInput replayInput;
		
		private BattleController battleController;
		private FightClubBattleController fightClubBattleController;
		
		private IEnumerator battleProgressEnumerator;
		
		/// <summary>
		/// Cursors into the event lists below; each only moves forward, and everything before it
		/// has already been fired.
		/// </summary>
		private int nextSoldierDeployIndex;
		private int nextHeroDeployIndex;
		private int nextBackupDeployOnGroundIndex;
		private int nextBackupDeployOnHeroIndex;
		
		private int nextFightClubHeroDeployIndex;
		private int nextFightClubClearDeployIndex;
		private int nextFightClubDeploymentFinishedIndex;
		
		private IList<ReplayDeployedAttackingSoldierData> soldierDeployList;	
		private IList<ReplayDeployedAttackingHeroData> heroDeployList;
		private IList<ReplayDeployedBackupTargetingGroundData> backupDeployTargetingGroundList;
		private IList<ReplayDeployedBackupTargetingHeroData> backupDeployTargetingHeroList;
		
		private IList<ReplayFightClubDeployedAttackingHeroData> fightClubHeroDeployList;
		private IList<ReplayFightClubClearDeployedAttackingHeroesData> fightClubClearDeployList;
		private IList<ReplayFightClubHeroDeploymentFinishedData> fightClubDeploymentFinishedList;
		
		/// <summary>
		/// Target time index; while it is set, it overrides the playback speed.
		/// </summary>
		private int warpToFrame = NO_WARP_FRAME;
		private Action warpToFrameCallback;
		
		private Action BattleFinishedCallback;
		
		private InternalState state;
		private int replayPlaybackSpeed = 1;
		
		public ReplayProgressionController(ReplayData pReplayData, BattleController pBattleController, Action pBattleFinishedCallback = null)
		{
			replayTime = new ReplayTime(pReplayData.TimeData);
			
			battleController = pBattleController;
			// Null unless the battle is a fight club battle; DeployAttacks uses this to decide
			// whether to fire fight club events.
			fightClubBattleController = pBattleController as FightClubBattleController;
			
			nextSoldierDeployIndex = 0;
			nextHeroDeployIndex = 0;
			nextBackupDeployOnGroundIndex = 0;
			nextBackupDeployOnHeroIndex = 0;
			
			replayPlaybackSpeed = 1;
			state = InternalState.WaitingStart;
			
			// Only creates the iterator; none of its body runs until StartBattle hands it to a
			// coroutine.
			battleProgressEnumerator = ProgressBattleTime();
			
			BattleFinishedCallback = pBattleFinishedCallback;
			
			InitializeFromReplayData(pReplayData);
		}
		
		public int ReplaySpeed{ get{ return replayPlaybackSpeed; } }
		
		/// <summary>
		/// Cycles the minimum frames per Unity frame: 1 becomes 2, 2 becomes 4, and 4 becomes 8,
		/// which is over 4 and so wraps back to 1.
		/// </summary>
		public void FastForward()
		{
			replayPlaybackSpeed *= 2;
			if(replayPlaybackSpeed > 4)
			{
				replayPlaybackSpeed = 1;
			}
		}
		
		/// <summary>
		/// The loop runs at warp speed until CurrentTimeIndex reaches pWarpFrame. It then calls
		/// pOnWarpFrameReached once and resets the speed to 1. A target already passed fires the
		/// callback after one more loop pass.
		/// </summary>
		public void WarpToFrame(int pWarpFrame, Action pOnWarpFrameReached)
		{
			warpToFrame = pWarpFrame;
			warpToFrameCallback = pOnWarpFrameReached;
		}
		
		private void InitializeFromReplayData(ReplayData pReplayData)
		{
			// Exactly one set of lists comes from the data. The other set gets empty lists, so
			// DeployAttacks can walk all seven without null checks.
			FightClubReplayData fightClubReplayData = pReplayData as FightClubReplayData;
			
			if(fightClubReplayData != null)
			{
				soldierDeployList = new List<ReplayDeployedAttackingSoldierData>();
				heroDeployList = new List<ReplayDeployedAttackingHeroData>();
				backupDeployTargetingGroundList = new List<ReplayDeployedBackupTargetingGroundData>();
				backupDeployTargetingHeroList = new List<ReplayDeployedBackupTargetingHeroData>();
				
				fightClubHeroDeployList = fightClubReplayData.FightClubData.FightClubDeployedHeroes;
				fightClubClearDeployList = fightClubReplayData.FightClubData.FightClubClearDeployedAttackingHeroes;
				fightClubDeploymentFinishedList = fightClubReplayData.FightClubData.FightClubHeroDeploymentFinished;
				// Fight club replays get a ReplayInput built without recorded input data.
				replayInput = new ReplayInput();
			}
			else
			{
				PlayerBaseReplayData normalReplayData = pReplayData as PlayerBaseReplayData;
				
				if(normalReplayData != null)
				{
					soldierDeployList = normalReplayData.AttackingArmyData.DeployedSoldiers;
					heroDeployList = normalReplayData.AttackingArmyData.DeployedHeros;
					backupDeployTargetingGroundList = normalReplayData.AttackingArmyData.DeployedBackupsTargetingGround;
					backupDeployTargetingHeroList = normalReplayData.AttackingArmyData.DeployedBackupsTargetingHero;
					
					fightClubHeroDeployList = new List<ReplayFightClubDeployedAttackingHeroData>();
					fightClubClearDeployList = new List<ReplayFightClubClearDeployedAttackingHeroesData>();
					fightClubDeploymentFinishedList = new List<ReplayFightClubHeroDeploymentFinishedData>();
					
					replayInput = new ReplayInput(normalReplayData.InputData);
				}
			}
		}
		
		public void StartBattle()
		{
			// Only the first call starts the coroutine; later calls, and calls after a finish or
			// cancel, do nothing.
			if(state == InternalState.WaitingStart)
			{
				state = InternalState.Started;
				MonoBehaviourUtility.Instance.StartCoroutine(battleProgressEnumerator);
			}
		}
		
		public void CancelReplay()
		{
			// Only a running replay can be cancelled. The coroutine sees the new state at its next
			// IsReplayOn check and stops without calling the cleared callback.
			if(state == InternalState.Started)
			{
				BattleFinishedCallback = null;
				state = InternalState.Cancelled;
			}
		}
		
		private IEnumerator ProgressBattleTime()
		{
			// wait one frame for the camera to initialize and get proper deltaTime;
			yield return null;
			
			// A cancel during the first waiting frame cannot happen, because CancelReplay needs
			// Started. This exit covers any state other than Started.
			if(state != InternalState.Started)
			{
				yield break;
			}
			
			BattleUtils.Reset();
			BattleUtils.Time = replayTime;
			BattleUtils.Input = replayInput;
			BattleUtils.WorldCamera = new DummyWorldCamera();
			
			battleController.StartBattle();
			
			// First frame is 0, initial time
			replayTime.AdvanceFrame();
			
			float lastFrameTime = UnityEngine.Time.time;
			float currentDelta = replayTime.DeltaTime;
			
			float lastSecond = replayTime.Time;
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED");
			
			int replayPlaybackFrame = 0;
			
			bool isRunningReplay = true;
			
			do
			{
				int effectiveReplaySpeed = GetReplaySpeed();
				
				isRunningReplay = IsReplayOn() && !replayTime.IsOver();
				
				float currentTime = UnityEngine.Time.time;
				
				// A simulated frame runs while real time has caught up with the recorded delta, or
				// while fewer frames than the speed have run this Unity frame. Example: speed 2,
				// delta 0.02, 0.033 s elapsed. The first frame runs and leaves 0.013 s. The second
				// runs on the speed rule, pushing lastFrameTime 0.007 s ahead of real time.
				while( (currentTime - lastFrameTime >= currentDelta || replayPlaybackFrame < effectiveReplaySpeed) && isRunningReplay )
				{		
					// Events are fired before the update of the frame whose index they carry, as
					// during recording.
					DeployAttacks(replayTime.CurrentTimeIndex);
					
					replayInput.ExecuteGroundCallbacks();
					battleController.Update();
					BattleUtils.CoroutineProcessor.Update();
					
					// Time and input advance together so both keep indexing the same frame.
					replayTime.AdvanceFrame();
					replayInput.AdvanceFrame();
					
					float currentSecond = replayTime.Time;
					
					float changeInTime = currentSecond - lastSecond;
					
					// The notification fires once per recorded second of battle time. lastSecond
					// jumps to the current time, not to a whole-second step.
					if( changeInTime >= 1f )
					{
						lastSecond = currentSecond;
						NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED");
					}
					
					lastFrameTime += currentDelta;
					currentDelta = replayTime.DeltaTime;
					// Checked again after every frame, so the batch stops as soon as time runs out
					// or the state leaves Started.
					isRunningReplay = IsReplayOn() && !replayTime.IsOver();
					
					++replayPlaybackFrame;
				}
				
				replayPlaybackFrame = 0;
				
				// Checked once per Unity frame after the batch, so the reached index can be past
				// the target when many frames ran.
				if(warpToFrame != NO_WARP_FRAME && replayTime.CurrentTimeIndex >= warpToFrame)
				{
					warpToFrameCallback();
					
					replayPlaybackSpeed = 1;
					warpToFrame = NO_WARP_FRAME;
					warpToFrameCallback = null;
				}
				
				yield return null;
			}
			while(isRunningReplay);
			
			BattleUtils.Time = null;
			BattleUtils.Input = null;
			
			// A cancelled replay ends here without becoming Finished and without calling the
			// callback.
			if(IsReplayOn())
			{	
				state = InternalState.Finished;
				
				if( BattleFinishedCallback != null )
				{
					BattleFinishedCallback();
				}
			}
		}
		
		private int GetReplaySpeed()
		{
			int effectiveReplaySpeed = replayPlaybackSpeed;
			
			if(warpToFrame != NO_WARP_FRAME)
			{
				effectiveReplaySpeed = GetWarpSpeed();
			}
			
			return effectiveReplaySpeed;
		}
		
		/// <summary>
		/// Example: target 250 at index 100 gives 150, clamped to 100; at index 240 it gives 10; at
		/// or past the target it gives 1.
		/// </summary>
		private int GetWarpSpeed()
		{
			int frameDifference = warpToFrame - replayTime.CurrentTimeIndex;
			
			int clampedSpeed = Mathf.Clamp(frameDifference, 1, MAXIMUM_WARP_SPEED);
			
			return clampedSpeed;
		}
		
		/// <summary>
		/// Each list is read in order from its cursor. Every event whose Frame is at or before
		/// pCurrentTimeIndex fires, and the first later event stops that list. Lists must therefore
		/// be sorted by Frame, because an out-of-order early event waits behind a later one. Events
		/// with frames already passed still fire, just late.
		/// </summary>
		private void DeployAttacks(int pCurrentTimeIndex)
		{	
			while( nextSoldierDeployIndex < soldierDeployList.Count )
			{
				ReplayDeployedAttackingSoldierData soldierDeployData = soldierDeployList[nextSoldierDeployIndex];
				
				int deployEventTimeIndex = soldierDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{
					SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Unit", 0f);
					battleController.MobileUnitManager.AddAttackerSoldier( soldierDeployData.Position,
						                                                   soldierDeployData.SoldierId,
						                                                   soldierDeployData.Level,
						                                                   -1,
						                                                   true );
					
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED");
					
					++nextSoldierDeployIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			while( nextHeroDeployIndex < heroDeployList.Count )
			{
				ReplayDeployedAttackingHeroData heroDeployData = heroDeployList[nextHeroDeployIndex];
				
				int deployEventTimeIndex = heroDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{
					SoundFXManager.Instance.PlaySoundFX("Battle_Drop_Boss", 0f);
					battleController.MobileUnitManager.AddAttackerHero( heroDeployData.Position,
						                                                heroDeployData.HeroId,
						                                                -1,
						                                                heroDeployData.Level,
						                                                heroDeployData.SkillLevel,
						                                                heroDeployData.TalentId,
						                                                true );
					
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED");
					
					++nextHeroDeployIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			// Magic deploys notify listeners but play no drop sound, unlike soldiers and heroes.
			while( nextBackupDeployOnGroundIndex < backupDeployTargetingGroundList.Count )
			{
				ReplayDeployedBackupTargetingGroundData backupDeployData = backupDeployTargetingGroundList[nextBackupDeployOnGroundIndex];
				
				int deployEventTimeIndex = backupDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{
					battleController.MagicManager.DeployMagic( backupDeployData.MagicId,
						                                       backupDeployData.Level,
						                                       backupDeployData.Position );
					
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED");
					
					++nextBackupDeployOnGroundIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			while( nextBackupDeployOnHeroIndex < backupDeployTargetingHeroList.Count )
			{
				ReplayDeployedBackupTargetingHeroData backupDeployData = backupDeployTargetingHeroList[nextBackupDeployOnHeroIndex];
				
				int deployEventTimeIndex = backupDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{
					battleController.MagicManager.DeployMagic( backupDeployData.MagicId,
						                                       backupDeployData.Level,
						                                       backupDeployData.TargetHeroType,
						                                       backupDeployData.IsTargetHeroAttacker );
					
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED");
					
					++nextBackupDeployOnHeroIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			if(fightClubBattleController != null)
			{
				DeployFightClubAttacks(pCurrentTimeIndex);
			}
		}
		
		/// <summary>
		/// Within one frame, hero deploys fire before clears and clears before the finished event.
		/// A deploy and a clear on the same frame therefore leave no deployed heroes.
		/// </summary>
		private void DeployFightClubAttacks(int pCurrentTimeIndex)
		{	
			while( nextFightClubHeroDeployIndex < fightClubHeroDeployList.Count )
			{
				ReplayFightClubDeployedAttackingHeroData heroDeployData = fightClubHeroDeployList[nextFightClubHeroDeployIndex];
				
				int deployEventTimeIndex = heroDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{	
					PlayerAttackingArmySharedData.HeroInfo heroInfo = new PlayerAttackingArmySharedData.HeroInfo( heroDeployData.ServerIndexId,
						                                                                                          heroDeployData.HeroId, 
						                                                                                          heroDeployData.Level,
						                                                                                          heroDeployData.SkillLevel,
						                                                                                          heroDeployData.TalentId );
					
					fightClubBattleController.DeployHero( heroInfo, heroDeployData.Lane, heroDeployData.Depth );
					
					++nextFightClubHeroDeployIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			while( nextFightClubClearDeployIndex < fightClubClearDeployList.Count )
			{
				ReplayFightClubClearDeployedAttackingHeroesData clearChampionsDeployData = fightClubClearDeployList[nextFightClubClearDeployIndex];
				
				int deployEventTimeIndex = clearChampionsDeployData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{	
					fightClubBattleController.ClearPlayerDeployment();
					
					++nextFightClubClearDeployIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
			
			while(nextFightClubDeploymentFinishedIndex < fightClubDeploymentFinishedList.Count)
			{
				ReplayFightClubHeroDeploymentFinishedData deploymentFinishedData = fightClubDeploymentFinishedList[nextFightClubDeploymentFinishedIndex];
				
				int deployEventTimeIndex = deploymentFinishedData.Frame;
				
				if( deployEventTimeIndex <= pCurrentTimeIndex )
				{	
					// Deployment finishing is only relayed as a notification; the battle
					// controller is not called directly.
					NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.START_BATTLE");
					
					++nextFightClubDeploymentFinishedIndex;
				}
				
				if( deployEventTimeIndex > pCurrentTimeIndex )
				{
					break;
				}
			}
		}
		
		/// <summary>
		/// Only the Started state counts; Finished and Cancelled both stop the loop.
		/// </summary>
		private bool IsReplayOn()
		{
			return state == InternalState.Started;
		}
	}
}
