using UnityEngine;
using JALVEDOR;
using JALVEDOR.Singleton;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Battle;


namespace JALVEDOR.ZenriTia
{
	/// <summary>
	/// This calculates frame rate during various game play to make SystemCapability.CPU
	/// more accurate. Since CPU capability can vary depending on which game play we are in,
	/// SystemCapability.CPU is lowered if we detect repeated dips below a certain fps.
	/// </summary>
	public class CPUCapabilityEvaluator : MonoBehaviour
	{
		/// <summary>
		/// Different areas of game play.
		/// </summary>
		private enum ContextType
		{
			None = 0,
			Battle,
			PlayerBase,
			FightClub
		}
		
		// Threshold at which we say there are performance issues.
		// Everything under means that performance is below the playable threshold.
		const float LOW_FRAMERATE_THRESHOLD_BATTLE 		= 20.0f;
		const float LOW_FRAMERATE_THRESHOLD_PLAYER_BASE	= 25.0f;
		const float LOW_FRAMERATE_THRESHOLD_FIGHTCLUB 	= 25.0f;
	
		public float updateInterval = 0.5f;
		
		private static CPUCapabilityEvaluator instance 	= null;
		
		private float 	accum 		= 0; // FPS accumulated over the interval
		private int 	frames 		= 0; // Frames drawn over the interval
		private float 	timeleft 	= 0; // Left time for current interval

		const int MAX_FRAMERATE_DIPS = 3;
		int frameRateDipCount = 0;

		private ContextType currentContext = ContextType.None;

		
		public static void Create()
		{
			if(object.ReferenceEquals(instance, null))
			{
				SystemCapability.CPU = SystemCapability.Power.High;
				instance = new GameObject("_cpuCapabilityEvaluator").AddComponent<CPUCapabilityEvaluator>();
				instance.transform.parent = SingletonHolder.PermanentGameObjectParent;
				instance.SetNotificationCallbacks();

				instance.SwitchToContext(ContextType.None);
			}
		}
		
		public void OnDestroy()
		{
			if(!object.ReferenceEquals(instance, null))
			{
				instance = null;
				this.RemoveNotificationCallbacks();
			}
		}

		void Reset()
		{
			this.accum 			= 0;
			this.frames 		= 0;
			this.timeleft 		= this.updateInterval;
			this.frameRateDipCount 	= 0;
		}
		
		// Update is called once per frame
		void Update()
		{
			this.timeleft -= Time.deltaTime;
			// Dividing time scale by frame time gives instant fps scaled by game speed; it is
			// averaged over the frames in the interval.
			this.accum += Time.timeScale / Time.deltaTime;
			frames++;
			
			// Interval ended - evaluate frame rate and start new interval
			if (this.timeleft <= 0.0) 
			{
				float fps = this.accum / this.frames;
				this.FrameRateUpdate(fps);

				this.timeleft = this.updateInterval;
				this.accum 	= 0f;
				this.frames = 0;
			}
		}

		private void SwitchToContext(ContextType pNewContext)
		{
			this.Reset();
			this.currentContext = pNewContext;
			// The component is off outside a tracked context, so Update stops sampling and dips
			// outside battles are not counted.
			this.enabled = pNewContext != ContextType.None;
		}

		void FrameRateUpdate(float pFps)
		{
			switch(this.currentContext)
			{
			case ContextType.Battle:
				this.UpdateCPUCapability(pFps, LOW_FRAMERATE_THRESHOLD_BATTLE);
				break;
			case ContextType.PlayerBase:
				this.UpdateCPUCapability(pFps, LOW_FRAMERATE_THRESHOLD_PLAYER_BASE);
				break;
			case ContextType.FightClub:
				this.UpdateCPUCapability(pFps, LOW_FRAMERATE_THRESHOLD_FIGHTCLUB);
				break;
			}
		}

		void UpdateCPUCapability(float pFps, float pThreshold)
		{
			if(pFps < pThreshold)
			{
				++this.frameRateDipCount;

				// Capability drops one level only on the fourth low interval, since the check is
				// greater than 3; with the 0.5s interval that is at least 2 seconds of low fps.
				if(this.frameRateDipCount > CPUCapabilityEvaluator.MAX_FRAMERATE_DIPS)
				{
					var cpuCapability = SystemCapability.CPU;
					// Power.Low is the floor, so capability never goes below it.
					if(cpuCapability > SystemCapability.Power.Low)
					{
						cpuCapability --;
						SystemCapability.CPU = cpuCapability;
					}

					// The count goes back to zero after each drop, so one more level needs four
					// new low intervals.
					this.frameRateDipCount = 0;
				}
			}
		}

		void SetNotificationCallbacks()
		{
	        // Both battle types share one handler pair, so the Battle context covers
	        // player-versus-player and mission battles alike.
	        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", BattleStartedNotificationHandler);
	        NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", BattleStartedNotificationHandler);

	        NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
	        NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
		}

		void RemoveNotificationCallbacks()
		{
	        NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", BattleStartedNotificationHandler);
	        NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", BattleStartedNotificationHandler);
			
	        NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
	        NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
		}
		
		void BattleStartedNotificationHandler(int pTimestamp)
		{
			this.SwitchToContext(ContextType.Battle);
		}
		
        void BattleFinishedNotificationHandler(BattleResultData pTimestamp)
        {
			// The end of any battle turns sampling off and clears the dip count through Reset.
			this.SwitchToContext(ContextType.None);
        }
	}
}
