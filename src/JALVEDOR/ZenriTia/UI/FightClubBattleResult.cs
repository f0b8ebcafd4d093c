/*
 * Popup shown after a fight club battle. The static OpenWindow overloads package a rank change and
 * a battle type into dialog parameters. SetupDialog reads them, queues win or loss music and loads
 * the BattleResultsFX scene additively. When that scene reports it has loaded,
 * OnBattleResultsFXLoad fills it with ranking, honor and team data and plays it. Its exit callback
 * returns to the fight club section, and destruction restores base music and removes the effect.
 */
using System.Collections.Generic;
using UnityEngine;

using JALVEDOR;
using JALVEDOR.Core;
using JALVEDOR.UI;
using JALVEDOR.GeneralGraphics;
using JALVEDOR.GameContext;
using JALVEDOR.DC;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Net;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Net.RPCResponseReceivers;

namespace JALVEDOR.ZenriTia.UI
{
	public class FightClubBattleResult : PopupWindowSceneController {

		private const string	WINDOW_SCENE_NAME = "FightClubBattleResult";
		private	const string 	BATTLE_HONOR_WINFLAG = "BATTLE_HONOR_WINFLAG";
		private	const string 	BATTLE_HONOR_TYPE = "BATTLE_HONOR_TYPE";

		/// <summary>
		/// Holds the rank change passed as BATTLE_HONOR_WINFLAG, not a plain flag; a positive value
		/// counts as a win and -1 means no parameter was given.
		/// </summary>
		private int WinFlag = -1;
		private int BattleType = -1;

		private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer;
		private DataContainer<FightClubData> fightClubDataContainer;

		private global::JALVEDOR.ZenriTia.Audio.Music BattleWinMusic;

		
		/// <summary>
		/// Static, so one effect instance is shared across popups; a newly loaded one destroys the
		/// previous one.
		/// </summary>
		private static BattleResutlsFX battleResultsFX;

		private void InitData()
		{
			WinFlag = -1;
			BattleType = -1;
			fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			fightClubDataContainer = DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData");
		}

		public override void SetupDialog(Dictionary<string, object> pParameters, System.Action pOnSetupDone)
		{
			// InitData resets both values to -1 before the parameters are read, so a missing key
			// leaves the popup on the loss path.
			InitData();
			if (pParameters.ContainsKey(BATTLE_HONOR_WINFLAG)) {
				WinFlag = (int)pParameters[BATTLE_HONOR_WINFLAG];
			}
			if (pParameters.ContainsKey(BATTLE_HONOR_TYPE)) {
				BattleType = (int)pParameters[BATTLE_HONOR_TYPE];
			}
			// Runs after the parameters are read, because the music choice depends on WinFlag.
			PlayBattleEndSound();
			base.SetupDialog(pParameters, pOnSetupDone);
			
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.BATTLE_RESULT_WINDOW_OPENED");

			// The listener must be registered before the scene load starts so the loaded
			// notification is not missed.
			NotificationCenter.Instance.AddListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);

			Application.LoadLevelAdditiveAsync("BattleResultsFX"); 
		}

		public static void OpenWindow(int pRankChange, int pType)
		{
			DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			// Records the heroes used in the battle before the window opens.
			fightClubBattleHudDataContainer.Data.RecordHerosUsed();
			OpenWindowGeneric(pRankChange, pType);
		}

		public static void OpenWindow(bool pIsWinner, int pType)
		{
			DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer = DataCenter.Instance.GetData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData");
			// A win reports the stored WinRankChange, cast to int; a loss always reports 0, which
			// later selects loss music.
			int rankChange = pIsWinner ? (int)fightClubBattleHudDataContainer.Data.WinRankChange : 0;
			OpenWindowGeneric(rankChange, pType);
		}

		private static void OpenWindowGeneric(int pRankChange, int pType)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[BATTLE_HONOR_WINFLAG] = pRankChange;
			parameters[BATTLE_HONOR_TYPE] = pType;

			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		private void PlayBattleEndSound()
		{
			// Only a positive rank change counts as a win; 0 and -1 both play the loss track.
			if (WinFlag > 0)
			{
				BattleWinMusic = global::JALVEDOR.ZenriTia.Audio.Music.BattleWin;
			}
			else
			{
				BattleWinMusic = global::JALVEDOR.ZenriTia.Audio.Music.BattleLoss;
			}
			
			float fadeOutTime = 0.25f;
			global::JALVEDOR.ZenriTia.Audio.MusicManager.Instance.Enqueue(BattleWinMusic,fadeOutTime);
		}

		private void OnBattleResultsFXLoad(BattleResutlsFX pFX)
		{
			if(battleResultsFX != null)
			{
				battleResultsFX.Destroy();
			}
			battleResultsFX = pFX;
			
			int rankingId = (int)fightClubDataContainer.Data.RankingId;
			int winflag = 0;
			int honor = 0;

			Dictionary<int, int> Attackers;
			Dictionary<int, int> Defenders;
			
			// In an attack, the player's side is LastAttackers. A rank change of 12 passes winflag
			// 12 with WinHonor, and a rank change of 0 passes winflag 0 with LoseHonor negated.
			if (BattleType == (int)FightClub.FightClubDataManager.BATTLE_TYPE.ATTACK_OTHER)
			{
				Attackers = fightClubBattleHudDataContainer.Data.LastAttackers;
				Defenders = fightClubBattleHudDataContainer.Data.LastDefenders;
				if (WinFlag > 0)
				{
					winflag = WinFlag;
					honor = fightClubBattleHudDataContainer.Data.WinHonor;
				}
				else
				{
					winflag = 0;
					honor = - fightClubBattleHudDataContainer.Data.LoseHonor;
				}
			}
			else 
			{
				// For any other battle type the sides are swapped so the player's defenders appear
				// as attackers. The raw WinFlag is passed through, and the honor change is 0.
				Attackers = fightClubBattleHudDataContainer.Data.LastDefenders;
				Defenders = fightClubBattleHudDataContainer.Data.LastAttackers;
				winflag = WinFlag;
				honor = 0;
			}
			
			battleResultsFX.SetDataArena(rankingId, winflag, honor, Attackers, Defenders, ButtonExitGetClick);
			
			battleResultsFX.PlayArena();
		}
		
		public void ButtonExitGetClick()
		{
			// The game context is popped only when more than one is on the stack, so the last
			// context is never removed.
			if(GameContextManager.Instance.ContextCount > 1) 
			{
				GameContextManager.Instance.PopContext();
			}
			WindowManager.Instance.PopDialog();
			FightClubSection.OpenWindow();
		}

		private void OnDestroy()
		{
			// Base music is queued as the popup closes, replacing the win or loss track.
			global::JALVEDOR.ZenriTia.Audio.MusicManager.Instance.Enqueue(JALVEDOR.ZenriTia.Audio.Music.PlayerBase, 1.0f, 1.0f, true);
			NotificationCenter.Instance.RemoveListener<BattleResutlsFX>("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);

			if(battleResultsFX != null)
			{
				battleResultsFX.Destroy();
			}
		}	
	}
}
