using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.ZenriTia;
using JALVEDOR.Timers;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Network;

public class BattleManager
{
	///<summary>
	/// A constant value that represents the time (in seconds) i.e. buffer value that is added
	/// to our estimated battle ending time, to display the end battle notification.
	///</summary>
	protected const float END_BATTLE_NOTIFICATION_DELAY = 1.5f;

	// TimeSpan for CheckBattleTime process
	private const int CHECKBATTLETIME_MAX_ELAPSED_TIME = 10;

	protected BattleController		battleController;

	// For checking battle timing
	private MSG_REQUEST_CHECKBATTLETIME	checkBattleTimeMessage = null;
	private JALVEDOR.Timers.Timer					checkBattleTimer = null;
	private HashSet<int>	UnitSent = new HashSet<int>();

	/// <summary>
	/// Determines whether battle data will be verfied
	/// If a replay is reviewed do not send verifications with it.
	/// </summary>
	private readonly bool	shouldSendBattleVerificationData = false;

	// ==============================================================

	// Properties

	// Accessors / Mutators
	public bool IsDisposed { get; protected set; }

	public BattleController GetBattleController()
	{
		return battleController;
	}

	// ==============================================================

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="pParent"></param>
	public BattleManager(GameObject pParent, bool pShouldSendBattleVerificationData)
	{
		// Set before Init, because Init reads it. Init is virtual and runs from this constructor,
		// so an override runs before a derived constructor body.
		shouldSendBattleVerificationData = pShouldSendBattleVerificationData;

		IsDisposed = false;
		Init(pParent);
	}

	/// <summary>
	/// Initialization
	/// </summary>
	/// <param name="pParent"></param>
	protected virtual void Init(GameObject pParent)
	{
		battleController = new BattleController(pParent);
		// Moved this so it gets the NavMeshSource Data Ref. when Entities are constructed
		// Entities check ref. on Initialize()/View Construction.
		// Battle has-no-need for the map, just for the navMeshSource Ref. in MapGenerator
		// with our current navMesh agents setup.
		battleController.ConstructInitialize();

		// Must follow controller construction, because it subscribes to the controller's unit and
		// building managers.
		InitCheckBattleTime();
	}

	protected void InitCheckBattleTime()
	{
		// When verification is off, the timer and message stay null, so CheckBattleTimeUpdate must
		// not run; the flag check at 226 ensures this.
		if (shouldSendBattleVerificationData)
		{
			checkBattleTimer = new JALVEDOR.Timers.Timer(CHECKBATTLETIME_MAX_ELAPSED_TIME);
			checkBattleTimer.Elapsed += CheckBattleTimerElapsedEventHandler;

			// Register battle event
			battleController.MobileUnitManager.EntityWasHit += EntityWasHitEventHandler;
			battleController.BuildingManager.BuildingWasHit += BuildingWasHitEventHandler;

			// Create CheckBattleTime request message instance
			checkBattleTimeMessage = MsgFactory.Create<MSG_REQUEST_CHECKBATTLETIME>();
		}
	}

	private void CheckBattleTimeUpdate(AbstractBattleMobileUnit attackerUnit)
	{
		if (attackerUnit == null)
		{
			return;
		}

		// UnitSent is cleared on every send, so each unit is recorded at most once per batch but
		// can appear again in later batches.
		if (UnitSent.Contains(attackerUnit.UniqueUnitId))
		{
			return;
		}

		// Only the attacking side is reported; defenders are ignored.
		if (attackerUnit.IsDefender)
		{
			return;
		}

		BattleSoldierMobileUnit soldierUnit = attackerUnit as BattleSoldierMobileUnit;
		if (soldierUnit != null)
		{
			if (checkBattleTimeMessage.SoldierLen < checkBattleTimeMessage.SoldierData.Length)
			{
				int dataIndex = checkBattleTimeMessage.SoldierLen++;
				checkBattleTimeMessage.SoldierData[dataIndex].SoldierId = (byte)soldierUnit.SoldierData.Id;
				// Soldier level is sent one lower than the unit's level (level 3 goes out as 2);
				// hero level at 139 is sent unchanged.
				checkBattleTimeMessage.SoldierData[dataIndex].Level = (byte)(soldierUnit.Level - 1);
				checkBattleTimeMessage.SoldierData[dataIndex].Attack = (ushort)soldierUnit.SoldierLevelData.Attack;
				checkBattleTimeMessage.SoldierData[dataIndex].HP = (ushort)soldierUnit.SoldierLevelData.HP;
				checkBattleTimeMessage.SoldierData[dataIndex].Range = (byte)soldierUnit.SoldierData.Range;
				// Divided by 100 to fit a byte, e.g. 1500 becomes 15.
				checkBattleTimeMessage.SoldierData[dataIndex].Attack_Speed = (byte)(soldierUnit.SoldierData.Attack_Speed / 100);

				UnitSent.Add(attackerUnit.UniqueUnitId);
			}
		}

		BattleHeroMobileUnit heroUnit = attackerUnit as BattleHeroMobileUnit;
		if (heroUnit != null)
		{
			if (checkBattleTimeMessage.HeroLen < checkBattleTimeMessage.HeroData.Length)
			{
				int dataIndex = checkBattleTimeMessage.HeroLen++;
				checkBattleTimeMessage.HeroData[dataIndex].HeroIndexId = (byte)heroUnit.HeroServerIndexId;
				checkBattleTimeMessage.HeroData[dataIndex].Level = (byte)heroUnit.Level;
				checkBattleTimeMessage.HeroData[dataIndex].SkillLevel = (byte)heroUnit.SkillLevel;

				UnitSent.Add(attackerUnit.UniqueUnitId);
			}

			if (checkBattleTimeMessage.HeroLen2 < checkBattleTimeMessage.HeroData2.Length)
			{
				int dataIndex = checkBattleTimeMessage.HeroLen2++;
				// Scaled to fit the field and truncated toward zero, e.g. Attack 12345 gives 123
				// and AttackGrow 57 gives 5.
				checkBattleTimeMessage.HeroData2[dataIndex].Attack = (ushort)(heroUnit.HeroData.Attack * 0.01f);
				checkBattleTimeMessage.HeroData2[dataIndex].Attack_Grow = (byte)(heroUnit.HeroData.AttackGrow * 0.1f);
				checkBattleTimeMessage.HeroData2[dataIndex].HP = (ushort)(heroUnit.HeroData.HP * 0.01f);
				checkBattleTimeMessage.HeroData2[dataIndex].HP_Grow = (byte)(heroUnit.HeroData.HPGrow * 0.1f);
				checkBattleTimeMessage.HeroData2[dataIndex].Move_Speed = (byte)(heroUnit.HeroData.MoveSpeed * 0.1f);
				checkBattleTimeMessage.HeroData2[dataIndex].Range = (byte)heroUnit.HeroData.Range;

				UnitSent.Add(attackerUnit.UniqueUnitId);
			}
		}

		// Send message
		if (checkBattleTimeMessage.HeroLen2 >= checkBattleTimeMessage.HeroData2.Length ||
			checkBattleTimeMessage.HeroLen >= checkBattleTimeMessage.HeroData.Length ||
			checkBattleTimeMessage.SoldierLen >= checkBattleTimeMessage.SoldierData.Length)
		{
			CheckBattleTimeSendMessage();

			// Stop then Start restarts the interval, so the next timed send comes a full interval
			// after this batch flush rather than soon after it.
			checkBattleTimer.Stop();
			checkBattleTimer.Start();
		}
	}

	private void CheckBattleTimeSendMessage()
	{
		// Timer ticks with an empty batch send nothing and leave UnitSent as it is.
		if ((checkBattleTimeMessage.SoldierLen +
			checkBattleTimeMessage.HeroLen +
			checkBattleTimeMessage.HeroLen2) > 0)
		{
			// Calculate pass time
			int currentTime = (int)JALVEDOR.Time.GetTimeAtStartOfCurrentFrame();
			// PassTime uses the frame start time, so every send within one frame reports the same
			// elapsed value.
			checkBattleTimeMessage.PassTime = currentTime - battleController.StartBattleTimestamp;

			// Send message
			ZenriTiaServerConnection.Instance.SendMessage(checkBattleTimeMessage);

			// Clear
			checkBattleTimeMessage.SoldierLen = 0;
			checkBattleTimeMessage.HeroLen = 0;
			checkBattleTimeMessage.HeroLen2 = 0;
			UnitSent.Clear();

		}
	}

	private void CheckBattleTimerElapsedEventHandler(JALVEDOR.Timers.Timer pTimer)
	{
		// Timer ticks before the battle starts send nothing.
		if (battleController.IsBattleStarted)
		{
			CheckBattleTimeSendMessage();
		}
	}

	/// <summary>
	/// Releases all resources used by this <see cref="BattleManager"/> object.
	/// </summary>
	public virtual void Dispose()
	{
		IsDisposed = true;

		if(battleController != null)
		{
			battleController.Dispose();
			battleController = null;
		}

		if(checkBattleTimer != null)
		{
			checkBattleTimer.Stop();
			checkBattleTimer.Dispose();
			checkBattleTimer = null;
		}
	}

	// Entity Event Handlers
	protected virtual void EntityWasHitEventHandler(IAttackerEntity attackerUnit)
	{
		AbstractBattleMobileUnit mobileUnit = attackerUnit as AbstractBattleMobileUnit;
		if (mobileUnit != null && shouldSendBattleVerificationData)
		{
			CheckBattleTimeUpdate(mobileUnit);
		}
	}
	/// <summary>
	/// Building hits are reported by attacker only; the building itself is not used.
	/// </summary>
	protected virtual void BuildingWasHitEventHandler(BattleBuildingEntity pAttackedBuilding, IAttackerEntity pAttacker)
	{
		EntityWasHitEventHandler(pAttacker);
	}

	public void SetUIReferenceToBattleCamera(Camera battleCamera)
	{
		battleController.SetUIReferenceToBattleCamera(battleCamera);
	}
}
