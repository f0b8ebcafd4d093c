/*
 * Runs the HUD for a wave-based battle mode, driven entirely by notifications from the battle
 * context. Awake subscribes to each battle stage, and OnDestroy removes the same listeners.
 * Prepare and start-wave messages set a target timestamp that Update turns into a countdown label;
 * end-wave stops it, and reward messages fade in a reward box. The results effect arrives through
 * its own notification after an additive scene load started in Awake, and SHOW_RESULT hands it the
 * result data and the exit callback. Exit or disconnect tears down the results effect and the HUD
 * root; exit also pops the game context and posts EXIT_BATTLE.
 */
#region Using Statements

using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.UI;
using UnityEngine;

#endregion

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	///	Main battle menu class for Pre-Defense here be gangsters game mode.
	/// </summary>
	public class HBGBattleMenu : MonoBehaviour
	{
		#region Public Properties

		public GameObject HUDRoot;
		public GameObject BattleMainHUDRoot;
		public GameObject FinishedBattleHUDRoot;
		public GameObject WaveStart;
		public GameObject Reward;
		public UILabel BattleButtonTitleLabel;
		public UILabel BattleTimeTitleLabel;
		public UILabel BattleTimeLabel;
		public UILabel WaveLabel;
		public UILabel WaveStartLabel;
		public UILabel RewardLabel;
		public TweenAlpha RewardTweenAlpha;
		public TweenAlpha WaveStartTweenAlpha;
		
		private HBGMode curMode = HBGMode.NONE;
		#endregion
		#region Event Handlers

		private void Awake()
		{
			// Each AddListener here has a matching RemoveListener in OnDestroy with the same type
			// arguments, so a change to one signature must be made in both places.
			NotificationCenter.Instance.AddListener<HBGMode>("JALVEDOR.NC.Context.HBGContex.INITIALIZED_BATTLE", BattleInitializedNotificationHandler);
			NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Context.HBGContex.PREPARE_BATTLE", BattlePrepareNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Context.HBGContex.START_A_WAVE", StartAWaveNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.HBGContex.END_A_WAVE", EndAWaveNotificationHandler);
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Context.HBGContex.SHOW_REWARD_BOX", ShowRewardBoxNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.HBGContex.FINISHED_BATTLE", BattleFinishedNotificationHandler);
			NotificationCenter.Instance.AddListener<HBGContextNotification.ResultData>("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", ShowResultNotificationHandler);
			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", GameDisconnectNotificationHandler);
			NotificationCenter.Instance.AddListener<HBGBattleResultsFX>("JALVEDOR.NC.Context.HBGContex.RESULT_FX_LOADED", ResultFXLoadedNotificationHandler);

			
			//Initialize localized messages
			BattleButtonTitleLabel.text = TextHelper.GetText(1504);
			BattleTimeTitleLabel.text = TextHelper.GetText(1501);

			// Cached for the reward lookups and the TurfTactics wave labels.
			battleData = GameData.Instance.DefensiveBattleData;
			// Load the results scene asynchronously
			Application.LoadLevelAdditiveAsync("HereBeGangstersResultsFX");
		}
		
		private void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener<HBGMode>("JALVEDOR.NC.Context.HBGContex.INITIALIZED_BATTLE", BattleInitializedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Context.HBGContex.PREPARE_BATTLE", BattlePrepareNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Context.HBGContex.START_A_WAVE", StartAWaveNotificationHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.HBGContex.END_A_WAVE", EndAWaveNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Context.HBGContex.SHOW_REWARD_BOX", ShowRewardBoxNotificationHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.HBGContex.FINISHED_BATTLE", BattleFinishedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<HBGContextNotification.ResultData>("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", ShowResultNotificationHandler);
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", GameDisconnectNotificationHandler);
			NotificationCenter.Instance.RemoveListener<HBGBattleResultsFX>("JALVEDOR.NC.Context.HBGContex.RESULT_FX_LOADED", ResultFXLoadedNotificationHandler);
		}
		
		private void Update() {
			// Runs only while a countdown is active and a nonzero target is set; setting
			// timeLeftTimeStamp to 0 stops further label writes.
			if(updateTimeStamp && timeLeftTimeStamp > 0) {
				// Both values are in seconds. For example, a target of 1000090 with a current time
				// of 1000000 shows 90 seconds.
				int secondsLeft = timeLeftTimeStamp - Time.GetCurrentTimeStampSec();
				if(secondsLeft > 0) {
					BattleTimeLabel.text = UIUtil.GetTimeString(secondsLeft);
				} else {
					// Once the target has passed, the label is pinned at zero and the target is
					// cleared, so Update stops recomputing.
					BattleTimeLabel.text = UIUtil.GetTimeString(0);
					timeLeftTimeStamp = 0;
				}
			}
		}
		
		/// <summary>
		/// Shared by the exit path and the disconnect handler.
		/// </summary>
		private void Destory() {
			// The results controller may not have loaded yet.
			if ( resultFX != null )
			{
				resultFX.Destroy();
			}
			HUDRoot.SetActive(false);
			NGUITools.Destroy(HUDRoot);
		}
		
		private void ExitButtonPressEnentHandler() {
			// Order: the HUD and results effect go first, then the context is popped, then
			// EXIT_BATTLE is announced.
			Destory();
			GameContextManager.Instance.PopContext();
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.EXIT_BATTLE");
		}
		
		private void BattleInitializedNotificationHandler(HBGMode pMode) {
			// The stored mode picks the wave label format in BattlePrepareNotificationHandler. It
			// is NONE until this message arrives, and NONE takes the non-TurfTactics branch.
			curMode = pMode;
			BattleMainHUDRoot.SetActive(true);
			FinishedBattleHUDRoot.SetActive(false);
		}
		
		private void BattlePrepareNotificationHandler(int pLevel, int pWave, int pTimeLeftTimeStamp) {
			// TurfTactics labels read prefix, tier name, then a dash and the wave number, such as
			// "<prefix> <tier>-3". Other modes leave out the wave and take the tier name from
			// HeroInvadeData.
			if(curMode==HBGMode.TurfTactics) {
				int wave = battleData.GetCurrentWaveFromID(pLevel, pWave);
				WaveLabel.text = TextHelper.GetText(2519) + " " + TextHelper.GetText( battleData.GetTierNameID(pLevel) ) +"-" + wave;
			}
			else
			{
				WaveLabel.text = TextHelper.GetText(2519) + " " + TextHelper.GetText( GameData.Instance.HeroInvadeData.GetTierNameID(pLevel) );
			}
			// The wave start banner shows the same text as the wave label.
			WaveStartLabel.text = WaveLabel.text;
			Reward.SetActive(false);
			WaveStart.SetActive(true);
			
			// Restarting the tween on each prepare replays the banner fade, even if an earlier
			// fade has finished.
			WaveStartTweenAlpha.ResetToBeginning();
			WaveStartTweenAlpha.enabled = true;
			
			// Switches the title back to the prepare text; StartAWaveNotificationHandler switches
			// it to the wave text.
			BattleTimeTitleLabel.text = TextHelper.GetText(1501);
			updateTimeStamp = true;
			timeLeftTimeStamp = pTimeLeftTimeStamp;
		}
		
		private void StartAWaveNotificationHandler(int pTimeLeftTimeStamp) {
			WaveStart.SetActive(false);
			BattleTimeTitleLabel.text = TextHelper.GetText(1502);
			updateTimeStamp = true;
			timeLeftTimeStamp = pTimeLeftTimeStamp;
		}
		
		private void EndAWaveNotificationHandler() {
			// Only stops label updates; the last time shown stays on screen.
			updateTimeStamp = false;
		}
		
		private void ShowRewardBoxNotificationHandler(int pRewardId, int pQuantity) {
			Reward.SetActive(true);
			// Restarting the tween replays the reward fade for each reward.
			RewardTweenAlpha.ResetToBeginning();
			RewardTweenAlpha.enabled = true;
			
			DefensiveBattleRewardDataItem reward = battleData.GetRewardItem(pRewardId);
			// The reward's own text ID is formatted with the quantity.
			RewardLabel.text = TextHelper.GetFormattedText(reward.TextId, pQuantity);
		}
		
		private void BattleFinishedNotificationHandler() {
			
		}

		private void ShowResultNotificationHandler(HBGContextNotification.ResultData pResultData) {
			FinishedBattleHUDRoot.SetActive(true);
			BattleMainHUDRoot.SetActive(false);
			
			// Needs RESULT_FX_LOADED to have arrived first, because resultFX is set only in that
			// handler.
			resultFX.SetData( pResultData, ExitButtonPressEnentHandler );
			resultFX.Play();
		}
		
		private void GameDisconnectNotificationHandler(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo) {
			// Clearing the target stops Update from writing to the countdown label before the HUD
			// is destroyed.
			timeLeftTimeStamp = 0;
			Destory();
		}

		private void ResultFXLoadedNotificationHandler( HBGBattleResultsFX pResultsFX )
		{
			// A newly loaded effect replaces the previous one, which is destroyed, so only one
			// results controller is kept.
			if ( resultFX != null )
			{
				resultFX.Destroy();
			}
			
			resultFX = pResultsFX;
		}
		#endregion
		#region Interface

		public void OnEndBattleButtonPress() {
			// Only announces the request; this menu changes nothing until later context
			// notifications arrive.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.PRESS_END_BATTLE");
		}
		
		#endregion
		
		/// <summary>
		///	Current wave data
		/// </summary>
		private DefensiveBattleDataBag battleData;
		
		/// <summary>
		///	Count down timer flag for Battle Time label
		/// </summary>
		private bool updateTimeStamp;
		
		/// <summary>
		///	End time seconds when count down
		/// </summary>
		private int timeLeftTimeStamp;

		/// <summary>
		///	Results FX controller
		/// </summary>
		private HBGBattleResultsFX resultFX;
	}
}
