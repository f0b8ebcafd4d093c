/*
 * Drives the end-of-battle results screen in two modes, a regular battle and an arena fight, which
 * share the casualty list, the button row and the click callback. One SetData overload fills every
 * sub-display and decides win or loss before any playback. The Play methods then restart tweens
 * stage by stage, and each later stage is a separate public call. On its first Update the
 * component announces that it has loaded and raises the render queue of two particle objects. It
 * keeps the changed materials so that Destroy can free them along with the UI root.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.UI.ResultsFX;
using JALVEDOR.UI;

using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class BattleResutlsFX : MonoBehaviour
	{
		public const string BATTLE_OVER_FX_PLAYING = "BATTLE_OVER_FX_PLAYING";

		/// <summary>
		/// Text IDs for the confirm button label: a replay gets EXIT_TEXT_ID and a live battle gets
		/// OK_TEXT_ID.
		/// </summary>
		public const int OK_TEXT_ID = 1;
		public const int EXIT_TEXT_ID = 67;

		public GameObject UIRoot;

		public ResultsTitleAndBacking TitleAndBacking;

		public ResultsPercentDisplay PercentDisplay;

		public ResultsLoot LootDisplay;

		public SkullFX[] Skulls;

		public ResultsCasualtyDisplay CasualtyDisplay;

		public TweenPosition StatBlockPositionTween;
		public TweenScale StatBlockScaleTween;

		public GameObject ButtonRoot;
		public TweenAlpha[] ButtonAlphaTween;

		public GameObject LossesButtonRoot;
		public TweenAlpha[] LossesButtonAlphaTween;

		[SerializeField]
		private UILabel ExitLabel;

		public GameObject LightSplashParticleFX;

		// arena variables
		public ArenaResultsTitleAndBacking AreaTitleAndBacking;

		public ArenaResultsRankUpDisplay AreaRankUpDisplay;

		public ResultsLoot ArenaLootDisplay;

		public TweenPosition ArenaStatBlockPositionTween;
		public TweenScale ArenaStatBlockScaleTween;

		public GameObject TitleSparkles;
		public GameObject BackGlow;

		/// <summary>
		/// Chosen in SetData and started in PlayPart2, so SetData must run before the regular
		/// playback.
		/// </summary>
		private Music BattleWinMusic;

		/// <summary>
		/// Set by either SetData overload and cleared after ButtonClicked first invokes it, so one
		/// result screen fires it at most once.
		/// </summary>
		private Action ButtonCallback;

		private string currentBattleResultSoundFXId;

        private bool hasNotified;
        /// <summary>
        /// Holds the materials returned by the render-queue change in Update; Destroy walks this
        /// list, so Update must have run at least once before Destroy.
        /// </summary>
        private List<Material> alteredMats;

		/// <summary>
		/// Set by whichever SetData overload ran last; PlayParticle and PlayArenaParticles show
		/// their effects only when it is true.
		/// </summary>
		private bool isWinner;

        /// <summary>
        /// The hasNotified flag makes this body run on the first frame only, after the object
        /// exists in the scene rather than at construction.
        /// </summary>
        private void Update()
        {
            if (!hasNotified)
            {
                hasNotified = true;
                JALVEDOR.NC.NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", this);
                alteredMats = UIUtil.AlterParticleRenderQueue(new GameObject[] {LightSplashParticleFX, TitleSparkles}, 5000);
            }
        }

		public void SetData(int pFlames, int pProgress, bool pIsReplay, BattleResultData pData, Action pCallback)
		{
			ButtonCallback = pCallback;

			// Main setup. Admittedly this is a bit garbled, but currently there is no way around
			TitleAndBacking.SetDisplay(pFlames, (pData.FinishFlag == BattleResultData.Finishing.Defender));
			PercentDisplay.SetDisplay(pProgress);

			MusicManager.Instance.Stop(0f);
			// Loss when "no flames" and "defending" agree. For example, an attacker with 2 flames
			// gives false ^ false, a win; a defender with 0 flames gives true ^ true, also a win;
			// an attacker with 0 flames gives true ^ false, a loss.
			if((pFlames == 0) ^ (pData.FinishFlag == BattleResultData.Finishing.Defender))
			{
				BattleWinMusic = Music.BattleLoss;
				
				isWinner = false;
			}
			else
			{
				BattleWinMusic = Music.BattleWin;

				isWinner = true;
			}

			foreach(SkullFX skull in Skulls)
			{
				// Each skull gets the flame count plus PlayWallJiggle as a callback, so the skulls
				// can shake the title wall themselves.
				skull.SetData(pFlames, PlayWallJiggle);
			}

			ExitLabel.text = TextHelper.GetText(pIsReplay ? EXIT_TEXT_ID : OK_TEXT_ID);

			CasualtyDisplay.PopulateCausultyList(pData);

			LootDisplay.SetDisplay(pData.EarnedMoney, pData.EarnedCrystal, pData.EarnedHonorPoints, pData.EarnedShards, pData.EarnedHeroExperience);
		}

		public void Play()
		{
			JALVEDOR.NC.NotificationCenter.Instance.Notify(BattleResutlsFX.BATTLE_OVER_FX_PLAYING);
			PlayPart1();
		}

		private void PlayPart1()
		{
			TitleAndBacking.Play();
		}

		public void PlayPart2()
		{
			// Part two starts the percent, the music and the skulls, then runs part three
			// immediately instead of waiting.
			PlayWallJiggle();

			PercentDisplay.Play();

			MusicManager.Instance.Play(BattleWinMusic, 0f, false);

			foreach(SkullFX skull in Skulls)
			{
				skull.Play();
			}

			PlayPart3();
		}

		public void PlayParticle()
		{
			if(isWinner)
			{
				UIUtil.SetActive(LightSplashParticleFX, true);
			}
		}

		public void PlayPart3()
		{
			CasualtyDisplay.Play();

			StatBlockPositionTween.ResetToBeginning();
			StatBlockPositionTween.enabled = true;
			StatBlockScaleTween.ResetToBeginning();
			StatBlockScaleTween.enabled = true;
		}

		public void PlayPart4()
		{
			LootDisplay.Play();

			NGUITools.SetActive(ButtonRoot, true);

			for(int index = 0; index < ButtonAlphaTween.Length; index++)
			{
				ButtonAlphaTween[index].ResetToBeginning();
				ButtonAlphaTween[index].enabled = true;
			}
		}

		private void PlayWallJiggle()
		{
			TitleAndBacking.JiggleWall();
		}

		public void SetDataArena(FightClub.FightClubResultsData pData, Action pCallback)
		{
			Dictionary<int, int> lMyHeroLoses = new Dictionary<int, int>();
			Dictionary<int, int> lEnemyHeroLoses = new Dictionary<int, int>();
			int lRank, lChange, lCredChange;

			// Maps attacker and defender onto "mine" and "enemy" by comparing the attacker with
			// the signed-in user; Dictionary.Add throws if a hero ID repeats within one side.
			if(pData.attackerUserId == Authentication.AuthManager.Instance.JalvedorId)
			{
				foreach(FightClub.FightClubResultsData.FightClubResultHero hero in pData.AttackerHeroes)
				{
					lMyHeroLoses.Add(hero.ID, hero.Level);
				}
				foreach(FightClub.FightClubResultsData.FightClubResultHero enemy in pData.DefenderHeroes)
				{
					lEnemyHeroLoses.Add(enemy.ID, enemy.Level);
				}

				lRank = pData.Rank;
				lChange = pData.RankChange;
				lCredChange = pData.HonourChange;
			}
			else
			{
				foreach(FightClub.FightClubResultsData.FightClubResultHero enemy in pData.AttackerHeroes)
				{
					lEnemyHeroLoses.Add(enemy.ID, enemy.Level);
				}
				foreach(FightClub.FightClubResultsData.FightClubResultHero hero in pData.DefenderHeroes)
				{
					lMyHeroLoses.Add(hero.ID, hero.Level);
				}
				// The defender sees the rank and change from the other side. For example, Rank 10
				// with RankChange 3 shows rank 13 and change -3, and the defender's credit change
				// is fixed at 0.
				lRank = pData.Rank + pData.RankChange;
				lChange = -pData.RankChange;
				lCredChange = 0;
			}

			SetDataArena(lRank, lChange, lCredChange, lMyHeroLoses, lEnemyHeroLoses, pCallback);
		}

		/// <summary>
		/// for the quest message popup that set the arena results
		/// </summary>
		public void SetDataArena(int pRank, int pRankUp, int pCredChange, Dictionary<int, int> pHeroList, Dictionary<int, int> pEnemyHeroList, Action pCallback)
		{

			ButtonCallback = pCallback;
			// A rank change of zero counts as a loss, so no sparkles or glow appear for it.
			isWinner = (pRankUp > 0);
			AreaTitleAndBacking.SetDisplay(isWinner);

			AreaRankUpDisplay.SetDisplay(pRankUp);

			// The loot display's two-argument overload shows rank and credit change in its first
			// two labels.
			ArenaLootDisplay.SetDisplay(pRank, pCredChange);

			CasualtyDisplay.PopulateCausultyList(pHeroList, pEnemyHeroList);
		}

		public void PlayArena()
		{
			PlayArenaPart1();
		}

		private void PlayArenaPart1()
		{
			AreaTitleAndBacking.Play();
		}

		public void PlayArenaPart2()
		{
			// Particles appear only on a win, and the casualty list and stat block come in during
			// the same step.
			PlayArenaParticles();

			AreaRankUpDisplay.Play();

            CasualtyDisplay.Play();
			ArenaStatBlockPositionTween.ResetToBeginning();
			ArenaStatBlockPositionTween.enabled = true;
			ArenaStatBlockScaleTween.ResetToBeginning();
			ArenaStatBlockScaleTween.enabled = true;
        }

		public void PlayArenaPart3() 
        {
			ArenaLootDisplay.Play();

			NGUITools.SetActive(ButtonRoot, true);

			for(int index = 0; index < ButtonAlphaTween.Length; index++)
			{
				ButtonAlphaTween[index].ResetToBeginning();
				ButtonAlphaTween[index].enabled = true;
			}
		}

		public void PlayArenaParticles()
		{
			if (isWinner)
			{
				UIUtil.SetActive(TitleSparkles, true);
				UIUtil.SetActive(BackGlow, true);
			}
		}

		public void PlayLoseTypeButton()
		{
			NGUITools.SetActive(LossesButtonRoot, true);

			for(int index = 0; index < LossesButtonAlphaTween.Length; index++)
			{
				LossesButtonAlphaTween[index].ResetToBeginning();
				LossesButtonAlphaTween[index].enabled = true;
			}
		}

		public void ButtonClicked()
		{
			if(ButtonCallback != null)
			{
				ButtonCallback();
				ButtonCallback = null;
			}
		}

		public void NextLossesButtonClicked()
		{
			CasualtyDisplay.ToggleCasualties();
		}

		public void Destroy()
		{
			// Frees the materials created by the render-queue change in Update, then the whole UI
			// root.
			for(int i = 0; i < alteredMats.Count; i ++)
			{
				Destroy(alteredMats[i]);
			}
			Destroy(UIRoot);
		}
	}
}
