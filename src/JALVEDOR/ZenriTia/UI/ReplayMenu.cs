/*
 * Drives the HUD of a battle replay in one of two modes, PvP or arena, chosen in the inspector.
 * Start subscribes to replay notifications and loads the BattleResultsFX scene additively, and
 * that scene's results view arrives later through BATTLE_RESULTS_FX_LOADED. When the replay ends,
 * the results are shown at once if the view is loaded. Otherwise they are parked in a waiting
 * field that Update checks each frame until the view appears. In arena mode the fighter names and
 * health bars also follow two DataCenter containers, and OnDestroy removes the same subscriptions
 * Start made.
 */
using UnityEngine;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.UI
{
public class ReplayMenu : MonoBehaviour
{
	/// <summary>
	/// Picks which end-of-battle notification this menu listens to and which results display it
	/// uses.
	/// </summary>
	private enum ReplayHudType
	{
		PVPREPLAY,
		ARENAREPLAY,
	}

	/// <summary>
	/// One fighter's name label and health bar: slot 0 shows the player and slot 1 the enemy.
	/// </summary>
	[System.Serializable]
	private class ArenaFighterHud
	{
		#region Unity Inspector Variables

		[SerializeField] private UILabel			NameLabel		= null;
		[SerializeField] private UIProgressBar		HealthBar		= null;

		#endregion

		public void SetName(string pName)
		{
			NameLabel.text = pName;
		}

		public void SetHealth(float pAmount)
		{
			HealthBar.value = pAmount;
		}
	}

	#region Unity Inspector Variables
	
	[SerializeField] private ReplayHudType					type				= ReplayHudType.PVPREPLAY;
	[SerializeField] private GameObject						hudRoot				= null;
	[SerializeField] private GameObject						BattleMainHUDRoot	= null;
	[SerializeField] private GameObject						BattleFinishedHUDRoot	= null;
	[SerializeField] private UILabel						BattleTimeLabel		= null;
	[SerializeField] private UILabel						FastForwardLabel	= null;
	[SerializeField] private ArenaFighterHud[]				ArenaFightersUI		= null;
	
	#endregion
	
	/// <summary>
	/// Results view from the additively loaded scene. It stays null until BATTLE_RESULTS_FX_LOADED
	/// arrives.
	/// </summary>
	private BattleResutlsFX 								battleResultsFX 	= null;
	/// <summary>
	/// PvP results that arrived before the results view. They are already sign-flipped and are
	/// shown once by BattleReplayUpdateCheck.
	/// </summary>
	private BattleResultData								waitingResults 		= null;
	private DataContainer<FightClubBattleHudData>			fightClubBattleHudDataContainer = null;
	private DataContainer<SharedData.BattleData>			battleSharedDataContainer = null;
	/// <summary>
	/// Arena results waiting for the results view, shown once by ArenaReplayUpdateCheck.
	/// </summary>
	private FightClubResultsData							waitingArenaResults	= null;

	void Start()
	{
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnContextExit);
		NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.IS_EXITING", OnContextExit);
		NotificationCenter.Instance.AddListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);
		NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Context.BattleReplayContext.TIME_UPDATE", ReplayTimerNotificationHandler);
		NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_SPEED_HAS_CHANGED", FastForwardHasChangedNotificationHandler);
		
		// Only the chosen mode's end notification is subscribed, and only arena mode hooks the
		// data containers. OnDestroy follows the same switch.
		switch(type)
		{
		case ReplayHudType.PVPREPLAY:
			NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_END_BATTLE", ReplayFinishedNotificationHandler);
			break;
		case ReplayHudType.ARENAREPLAY:
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			fightClubBattleHudDataContainer.OnDataChanged += FightClubHudDataGetChanged;
			// Calling the handler once here fills the HUD from the current data instead of waiting
			// for the next change.
			FightClubHudDataGetChanged(fightClubBattleHudDataContainer.Data);
			battleSharedDataContainer = DataCenter.Instance.GetData<SharedData.BattleData>("JALVEDOR.SharedData.BattleData");
			battleSharedDataContainer.OnDataChanged += BattleDataGetChanged;
			BattleDataGetChanged(battleSharedDataContainer.Data);
			NotificationCenter.Instance.AddListener<FightClubResultsData >("JALVEDOR.NC.Context.FightClubContext.BATTLE_ENDED", FightClubReplayFinishedNotificationHandler);
			break;
		}

		Application.LoadLevelAdditiveAsync("BattleResultsFX");
		// The label stays blank until the first TIME_UPDATE arrives.
		BattleTimeLabel.text = string.Empty;
	}

	private void Update()
	{
		switch(type)
		{
		case ReplayHudType.PVPREPLAY:
			BattleReplayUpdateCheck();
			break;
		case ReplayHudType.ARENAREPLAY:
			ArenaReplayUpdateCheck();
			break;
		}
	}

	private void BattleReplayUpdateCheck()
	{
		// Both must be present, because results may come in before the scene finishes loading.
		// Clearing waitingResults afterwards plays them only once.
		if(waitingResults != null && battleResultsFX != null)
		{ 
			int flameCount = UIUtil.GetFlameCount(waitingResults.StarsEarned);
			// StarsEarned modulo 128 gives the star count, so 130 gives 2. The flame count is read
			// from the same value by UIUtil.
			int starCount = (int)(waitingResults.StarsEarned % 128);
			bool reachXPCap = true;
			battleResultsFX.SetData(flameCount, starCount, reachXPCap, waitingResults, OnButtonEndGetClick);
			battleResultsFX.Play();
			waitingResults = null;
		}
	}

	private void OnBattleResultsFXLoad(BattleResutlsFX pFX)
	{
		// A newly loaded results view replaces the old one, which is destroyed first.
		if(battleResultsFX != null)
		{
			battleResultsFX.Destroy();
		}

		battleResultsFX = pFX;
	}

	private void ReplayFinishedNotificationHandler(BattleResultData pData)
	{
		NGUITools.SetActive(BattleMainHUDRoot,false);
		NGUITools.SetActive(BattleFinishedHUDRoot,true);
		// Gestures stay ignored until OnContextExit turns them back on.
		FingerGesturesController.Instance.IgnoreGestures = true;
		int flameCount = UIUtil.GetFlameCount(pData.StarsEarned);
		int starCount = (int)(pData.StarsEarned % 128);
		// Invert the result...bad T.T
		pData.EarnedMoney *= -1;
		pData.EarnedCrystal *= -1;
		pData.EarnedHonorPoints *= -1;
		pData.EarnedHeroExperience *= -1;
		pData.EarnedShards *= -1;

		if(battleResultsFX != null)
		{
			bool reachXPCap = true;
			battleResultsFX.SetData(flameCount, starCount, reachXPCap, pData, OnButtonEndGetClick);
			battleResultsFX.Play();
		}
		else
		{
			waitingResults = pData;
		}
	}

	private void ArenaReplayUpdateCheck()
	{
		if(waitingArenaResults != null && battleResultsFX != null)
		{ 
			battleResultsFX.SetDataArena(waitingArenaResults, OnButtonEndGetClick);
			battleResultsFX.PlayArena();
			waitingArenaResults = null;
		}
	}

	/// <summary>
	/// ArenaFightersUI needs at least two entries here, because index 0 gets the player name and
	/// index 1 the enemy name.
	/// </summary>
	private void FightClubHudDataGetChanged(FightClubBattleHudData pData)
	{
		ArenaFightersUI[0].SetName(pData.PlayerName);
		ArenaFightersUI[1].SetName(pData.EnemyName);
	}

	private void BattleDataGetChanged(SharedData.BattleData pData)
	{
		for(int i = 0; i < ArenaFightersUI.Length; ++i)
		{
			// BuildingData is keyed by fighter slot, and its bar gets Health / MaxHealth. A slot
			// with no entry keeps its last health value.
			if(pData.BuildingData.ContainsKey(i))
			{
				float healthPercentage = pData.BuildingData[i].Health / pData.BuildingData[i].MaxHealth;
				ArenaFightersUI[i].SetHealth(healthPercentage);
			}
		}
	}

	/// <summary>
	/// Uses the same deferral as the PvP handler, but flips no signs and leaves gesture input as it
	/// is.
	/// </summary>
	private void FightClubReplayFinishedNotificationHandler(FightClubResultsData pData)
	{ 
		NGUITools.SetActive(BattleMainHUDRoot,false);
		NGUITools.SetActive(BattleFinishedHUDRoot,true);

		if(battleResultsFX != null)
		{
			battleResultsFX.SetDataArena(pData, OnButtonEndGetClick);
			battleResultsFX.PlayArena();
		}
		else
		{
			waitingArenaResults = pData;
		}
	}

	private void ReplayTimerNotificationHandler(int pReplayTime)
	{ 
		BattleTimeLabel.text = UIUtil.GetTimeString(pReplayTime);
	}

	private void OnGameMenuEscapeNotificationHandler()
	{
		// The Android escape key and the end button both only send the exit request.
		NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT");
	}

	public void OnButtonEndGetClick()
	{
		NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT");
	}

	public void OnButtonFastForwardGetClick()
	{
		NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_FAST_FORWARD");
	}

	public void FastForwardHasChangedNotificationHandler(int pSpeed)
	{
		// Shows the speed as ">> 2" when pSpeed is 2.
		FastForwardLabel.text = string.Concat(">> ", pSpeed);
	}

	/// <summary>
	/// Runs on reload requests and on context exit. It turns gesture input back on and destroys the
	/// HUD root.
	/// </summary>
	private void OnContextExit()
	{
		FingerGesturesController.Instance.IgnoreGestures = false;
		if(hudRoot != null)
			NGUITools.Destroy(hudRoot);
	}

	void OnDestroy()
	{
		// Mirrors Start, so no handler of this menu stays registered on the shared
		// NotificationCenter after it is gone.
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnContextExit);
		NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.IS_EXITING", OnContextExit);
		NotificationCenter.Instance.RemoveListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);
		NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Context.BattleReplayContext.TIME_UPDATE", ReplayTimerNotificationHandler);
		NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_SPEED_HAS_CHANGED", FastForwardHasChangedNotificationHandler);

		switch(type)
		{
		case ReplayHudType.PVPREPLAY:
			NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_END_BATTLE", ReplayFinishedNotificationHandler);
			break;
		case ReplayHudType.ARENAREPLAY:
			// These containers are fetched in Start only in arena mode, which matches this branch.
			fightClubBattleHudDataContainer.OnDataChanged -= FightClubHudDataGetChanged;
			battleSharedDataContainer.OnDataChanged -= BattleDataGetChanged;
			NotificationCenter.Instance.RemoveListener<FightClubResultsData >("JALVEDOR.NC.Context.FightClubContext.BATTLE_ENDED", FightClubReplayFinishedNotificationHandler);
			break;
		}

		// The results view is destroyed together with this menu.
		if(battleResultsFX != null)
		{
			battleResultsFX.Destroy();
			battleResultsFX = null;
		}
	}

}
}
