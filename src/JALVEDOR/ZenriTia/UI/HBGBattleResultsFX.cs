/*
 * Shows the end-of-battle results screen: a win or loss title, the clear time in neon digit
 * sprites, an optional trophy, loot totals and buttons. SetData passes the result data to four
 * serializable display helpers. Each helper sets up its sprites and labels, then replays its
 * tweens when its Play is called. The main component exposes separate Play steps for the title,
 * time, trophy, title-up and loot, which outside code calls in turn, and PlayTime starts the music
 * picked in SetData. On its first Update the component announces itself through the notification
 * center and raises the sparkle particles' render queue, keeping the altered materials so Destroy
 * can free them along with the UI root.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	public class HBGBattleResultsFX : MonoBehaviour
	{
		public GameObject UIRoot;

		public TweenPosition StatBlockPositionTween;
		public TweenScale StatBlockScaleTween;

		public HBGTitleDisplay TitleDisplay;

		public HBGTimeDisplay TimeDisplay;
		public GameObject TimeObject;

		public HBGTrophyDisplay TrophyDisplay;

		public HBGLootDisplay LootDisplay;

		public GameObject ButtonRoot;
		public TweenAlpha[] ButtonAlphaTween;

		public GameObject TitleSparkles;
		public GameObject BackGlow;

		/// <summary>
		/// Set false in Awake so the first Update sends the loaded notification exactly once.
		/// </summary>
		bool hasNotified;

		/// <summary>
		/// Filled on the first Update; Destroy walks this list, so Destroy relies on that Update
		/// having run.
		/// </summary>
		List<Material> alteredMats;
		private JALVEDOR.ZenriTia.Audio.Music battleMusic;

		void Awake()
		{
			hasNotified = false;
		}

		public void Destroy ()
		{
			for (int i = 0; i < alteredMats.Count; i ++)
			{
				Object.Destroy ( alteredMats[i] );
			}

			Object.Destroy (UIRoot);
		}

		void Update()
		{
			if (!hasNotified)
			{
				hasNotified = true;
				NotificationCenter.Instance.Notify<HBGBattleResultsFX> ("JALVEDOR.NC.Context.HBGContex.RESULT_FX_LOADED", this);

				// The materials returned for the sparkles are kept so Destroy can release them.
				alteredMats = UIUtil.AlterParticleRenderQueue ( new GameObject[] { TitleSparkles }, 5000);
			}
		}

		/// <summary>
		/// Cleared after its first use in ButtonClicked, so a second click does nothing.
		/// </summary>
		System.Action ButtonCallback = null;
		public void SetData(
			HBGContextNotification.ResultData pData,
			System.Action pCallback)
		{
			ButtonCallback = pCallback;

			//Title
			TitleDisplay.SetDisplay ( pData.isWin );
			//Time
			TimeDisplay.SetDisplay ( 
				pData.curMode,
				pData.totalPlayTime,
				pData.newRecord,
				pData.earnBoss,
                pData.isWin );
			//Trophy
			TrophyDisplay.SetDisplay ( pData.trophy );
			//Loot
			LootDisplay.SetDisplay( pData.curMode,
				pData.earnCash,
				pData.earnJuice,
				pData.earnStreetCredit,
				pData.earnBossGems,
				pData.earnExp,
				pData.earnGold,
				pData.earnBossId,
				pData.earnBoss );
            // Audio
            JALVEDOR.ZenriTia.Audio.MusicManager.Instance.Stop(0f);

		    // Only the track is chosen here; PlayTime starts it after the current music has been
		    // stopped above.
		    if (pData.isWin == true)
		    {
		        this.battleMusic = JALVEDOR.ZenriTia.Audio.Music.BattleWin;
		    }
		    else
		    {
		        this.battleMusic = JALVEDOR.ZenriTia.Audio.Music.BattleLoss;
		    }
		}

		public void Play()
		{
			PlayTitle ();
		}

		public void PlayTitle()
		{
			TitleDisplay.Play ();
		}

		public void PlayTime()
		{
			NGUITools.SetActive (TimeObject, true);
			TimeDisplay.Play ();
		    // Starts the win or loss track picked in SetData.
		    MusicManager.Instance.Play(this.battleMusic, 0f, false);
		}

		/// <summary>
		/// Moves and scales the stat block by replaying both of its tweens from the start.
		/// </summary>
		public void PlayTitleUp ()
		{
			StatBlockPositionTween.ResetToBeginning ();
			StatBlockPositionTween.enabled = true;
			StatBlockScaleTween.ResetToBeginning ();
			StatBlockScaleTween.enabled = true;
		}

		public void PlayTrophy()
		{
			// With a trophy, its fade plays along with the sparkles and glow; without one, the
			// stat block moves up instead.
			if ( TrophyDisplay.Play () == true )
			{
				UIUtil.SetActive ( TitleSparkles, true );
				UIUtil.SetActive ( BackGlow, true );
			}
			else
			{
				PlayTitleUp ();
			}
		}

		public void PlayLoot()
		{
			LootDisplay.Play ();
			NGUITools.SetActive (ButtonRoot, true);
			// Each button fade restarts from its beginning, so all buttons fade in together.
			for ( int i = 0; i < ButtonAlphaTween.Length; i ++ )
			{
				ButtonAlphaTween[i].ResetToBeginning ();
				ButtonAlphaTween[i].enabled = true;
			}
		}

		public void ButtonClicked()
		{
			if ( ButtonCallback != null )
			{
				ButtonCallback ();
				ButtonCallback = null;
			}
		}
	}
}

namespace JALVEDOR.ZenriTia.UI
{
	[System.Serializable]
	public class HBGTitleDisplay
	{
		[SerializeField]
		public UISprite TitleSprite;

		[SerializeField]
		public TweenPosition[] TitlePositionTweens;
		[SerializeField]
		public TweenScale[] TitleScaleTweens;
		[SerializeField]
		public TweenAlpha[] TitleAlphaTweens;

		bool isWinner;

		/// <summary>
		/// Index 0 is used for a win and 1 for a loss.
		/// </summary>
		string[] title = { "victory", "failure" };

		public void SetDisplay(
			bool pIsWinner)
		{
			isWinner = pIsWinner;
			TitleSprite.spriteName = title [ pIsWinner ? 0 : 1 ];
		}

		public void Play()
		{
			foreach ( TweenScale scale in TitleScaleTweens )
			{
				scale.ResetToBeginning ();
				scale.enabled = true;
			}

			foreach ( TweenPosition position in TitlePositionTweens )
			{
				position.ResetToBeginning ();
				position.enabled = true;
			}

			foreach ( TweenAlpha alpha in TitleAlphaTweens )
			{
				alpha.ResetToBeginning ();
				alpha.enabled = true;
			}
		}
	}

	[System.Serializable]
	public class HBGTimeDisplay
	{
		/// <summary>
		/// Each digit and the colon count as half their pixel width when laid out, so neighbours
		/// sit closer than their full widths.
		/// </summary>
		const float spacingFactor = 0.5f;

		[SerializeField]
		public UILabel ClearTimeLabel;
		[SerializeField]
		public UILabel NewRecordLabel;
		[SerializeField]
		public UISprite NewRecordSprite;

		[SerializeField]
		public UISprite ColonSprite;
		[SerializeField]
		public UISprite DigitSpriteOne;
		[SerializeField]
		public UISprite DigitSpriteTwo;
		[SerializeField]
		public UISprite DigitSpriteThree;
		[SerializeField]
		public UISprite DigitSpriteFour;

		[SerializeField]
		public TweenAlpha[] FadeInTweens;

		string[] greenSpriteNames = { 
			"neongreen__0001_0", 
			"neongreen__0010_1", 
			"neongreen__0010_2", 
			"neongreen__0010_3", 
			"neongreen__0010_4", 
			"neongreen__0010_5", 
			"neongreen__0010_6", 
			"neongreen__0010_7", 
			"neongreen__0010_8", 
			"neongreen__0010_9"
        };

		string[] redSpriteNames = { 
			"neon__0001_0", 
			"neon__0010_1", 
			"neon__0009_2", 
			"neon__0008_3", 
			"neon__0007_4", 
			"neon__0006_5", 
			"neon__0005_6", 
			"neon__0004_7", 
			"neon__0003_8", 
			"neon__0002_9" 
        };

		string[] colonNames = {
			"neon__0011_colon_green",
			"neon__0011_colon_red"
		};

		/// <summary>
		/// pTime is in whole seconds and is split into two minute digits and two second digits. For
		/// example, 125 gives 2 minutes and 5 seconds, shown as 02:05. Past 99 minutes the tens
		/// value reaches 10 or more, and SetNumber hides that digit.
		/// </summary>
		public void SetDisplay(
			HBGMode pCurMode,
			int pTime,
			bool pNewRecord,
			bool pGotBoss,
            bool isWinner)
		{
			int seconds = pTime % 60;
			int minutes = pTime / 60;

		    // Wins use the green digits and colon, and losses use the red ones.
		    if (isWinner)
		    {
		        ColonSprite.spriteName = this.colonNames[0];

                SetNumber(DigitSpriteOne, this.greenSpriteNames, minutes / 10);
                SetNumber(DigitSpriteTwo, this.greenSpriteNames, minutes % 10);
                SetNumber(DigitSpriteThree, this.greenSpriteNames, seconds / 10);
                SetNumber(DigitSpriteFour, this.greenSpriteNames, seconds % 10);

                // In TurfTactics, a new record hides the clear-time label and keeps the new-record
                // label and sprite; otherwise only the clear-time label stays.
                if (pCurMode == HBGMode.TurfTactics)
                {
                    if (pNewRecord == true)
                    {
                        this.ClearTimeLabel.text = TextHelper.GetText(2525);
                        NGUITools.SetActive(this.ClearTimeLabel.gameObject, false);
                    }
                    else
                    {
                        this.ClearTimeLabel.text = TextHelper.GetText(2526);
                        NGUITools.SetActive(this.NewRecordLabel.gameObject, false);
                        NGUITools.SetActive(this.NewRecordSprite.gameObject, false);
                    }
                }
                else
                {
                    // In other modes the new-record label is hidden, and the sprite stays only
                    // when the boss was earned.
                    this.ClearTimeLabel.text = TextHelper.GetText(2526);
                    NGUITools.SetActive(this.NewRecordLabel.gameObject, false);

                    if (pGotBoss == false)
                    {
                        NGUITools.SetActive(this.NewRecordSprite.gameObject, false);
                    }
                }
                
		    }
		    else
		    {
		        ColonSprite.spriteName = colonNames[1];

                SetNumber(DigitSpriteOne, this.redSpriteNames, minutes / 10);
                SetNumber(DigitSpriteTwo, this.redSpriteNames, minutes % 10);
                SetNumber(DigitSpriteThree, this.redSpriteNames, seconds / 10);
                SetNumber(DigitSpriteFour, this.redSpriteNames, seconds % 10);

                // A loss reuses the new-record label for its own text, with a pale red colour and
                // a red bottom gradient, and hides the clear-time label and the sprite.
                NewRecordLabel.text = TextHelper.GetText(2527);
                NewRecordLabel.color = new Color(1f, .7f, .7f);
                NewRecordLabel.gradientBottom = new Color(1f, 0f, 0f);

                NGUITools.SetActive(this.ClearTimeLabel.gameObject, false);
                NGUITools.SetActive(this.NewRecordSprite.gameObject, false);

		    }

			// Layout order is minutes, colon, then seconds.
			SetPositions ( new UISprite[] { 
				DigitSpriteOne,
				DigitSpriteTwo,
				ColonSprite,
				DigitSpriteThree,
				DigitSpriteFour } );
		}

		public void Play()
		{
			foreach ( TweenAlpha tween in FadeInTweens )
			{
				tween.ResetToBeginning ();
				tween.enabled = true;
			}
		}

		void SetNumber(
			UISprite pNumber,
			string[] pSpriteNames,
			int pValue )
		{
			// Values outside the sprite list, such as negatives or 10 and above, hide the digit
			// instead of showing it.
			if ( pValue >= 0 && pValue < pSpriteNames.Length )
			{
				pNumber.spriteName = pSpriteNames [ pValue ];
				pNumber.MakePixelPerfect ();
			}
			else
			{
				NGUITools.SetActive ( pNumber.gameObject, false );
			}
		}

		/// <summary>
		/// Centres the sprites on zero from left to right. With five sprites 40 wide, each counts
		/// 20, the half width is 50, and the centres land at -40, -20, 0, 20 and 40.
		/// </summary>
		void SetPositions(
			UISprite[] pSprites)
		{
			//Find the full width
			float totalWidth = 0;
			foreach ( UISprite sprite in pSprites )
			{
				totalWidth += sprite.width * spacingFactor;
			}

			//center it
			totalWidth = totalWidth / 2;

			//position each sprite
			foreach ( UISprite sprite in pSprites )
			{
				// Each centre is the remaining half width minus half the sprite's share; that
				// share is then subtracted before the next sprite.
				sprite.gameObject.transform.localPosition = new Vector3 ( -( totalWidth - ( ( sprite.width * spacingFactor ) / 2 ) ), 0, 0 );
				totalWidth -= ( sprite.width * spacingFactor );
			}
		}
	}

	[System.Serializable]
	public class HBGTrophyDisplay
	{
		[SerializeField]
		public UISprite TrophySprite;

		[SerializeField]
		public TweenAlpha[] FadeInTweens;

		bool hasTrophy;

		/// <summary>
		/// Trophy values 0 to 2 index this list.
		/// </summary>
		string[] trophyNames = { 
			"hbg_rank_result_bronze", 
			"hbg_rank_result_silver", 
			"hbg_rank_result_gold" };

		public void SetDisplay(
			int pTrophy)
		{
			// Out-of-range values, such as -1, mean no trophy and leave the sprite unchanged.
			if ( pTrophy >= 0 && pTrophy < trophyNames.Length )
			{
				TrophySprite.spriteName = trophyNames [ pTrophy ];
				hasTrophy = true;
			}
			else
			{
				hasTrophy = false;
			}
		}

		/// <summary>
		/// Returns false without starting any tween when there is no trophy; PlayTrophy uses the
		/// result to choose between the trophy effects and the title-up move.
		/// </summary>
		public bool Play()
		{
			if ( !hasTrophy )
			{ 
				return false;
			}

			foreach ( TweenAlpha tween in FadeInTweens )
			{
				tween.ResetToBeginning ();
				tween.enabled = true;
			}

			return hasTrophy;
		}
	}

	[System.Serializable]
	public class HBGLootDisplay
	{
		[SerializeField]
		public UILabel CashLabel;
		[SerializeField]
		public UILabel JuiceLable;
		[SerializeField]
		public UILabel StreetCredLabel;
		[SerializeField]
		public UILabel BossGemLabel;
		[SerializeField]
		public UILabel ExpLabel;

		[SerializeField]
		public UILabel BBBGoldLabel;
		[SerializeField]
		public UILabel BBBStreetCredLabel;
		[SerializeField]
		public UILabel BBBBossLabel;
		[SerializeField]
		public UISprite BBBBossSprite;
		[SerializeField]
		public UILabel BBBBossMsgLable;

		[SerializeField]
		public TweenPosition[] TTPositionTweens;
		[SerializeField]
		public TweenAlpha[] TTFadeInTweens;

		[SerializeField]
		public TweenPosition[] BBBPositionTweens;
		[SerializeField]
		public TweenAlpha[] BBBFadeInTweens;

		HBGMode curMode = HBGMode.NONE;

		bool gotBoss;

		public void SetDisplay (
			HBGMode pMode,
			int pMoney,
			int pBooze,
			int pCred,
			int pShards,
			int pExp,
			int pGold,
			int pBossID,
			bool pGotBoss)
		{
			curMode = pMode;
			// "N0" gives whole numbers with group separators, so 12345 shows as 12,345 in cultures
			// that group with commas.
			CashLabel.text = pMoney.ToString ("N0");
			JuiceLable.text = pBooze.ToString ("N0");
			StreetCredLabel.text = pCred.ToString ("N0");
			BossGemLabel.text = pShards.ToString ("N0");
			ExpLabel.text = pExp.ToString ("N0");

			HeroData bossData = GameData.Instance.HeroData.GetHeroData ( pBossID );
			// The boss icon is set only when hero data exists for pBossID, and it is scaled to 0.7
			// after MakePixelPerfect sizes it.
			if ( bossData != null )
			{
				BBBBossSprite.spriteName = bossData.IconS;
				BBBBossSprite.MakePixelPerfect ();
				BBBBossSprite.gameObject.transform.localScale = new Vector3 ( 0.7f, 0.7f, 1f );
			}

			gotBoss = pGotBoss;
			// The boss count reads 1 or 0 from the earned flag.
			BBBBossLabel.text = gotBoss ? "1" : "0";

			BBBGoldLabel.text = pGold.ToString ("N0");
			// pCred fills both street credit labels, the one in the Turf Tactics group and the one
			// in the BBB group.
			BBBStreetCredLabel.text = pCred.ToString ("N0");

			BBBBossMsgLable.text = gotBoss ?
				TextHelper.GetText ( 2567 ) :
				TextHelper.GetText ( 2568 );
		}

		public void Play()
		{
			// Only one tween set plays. TurfTactics mode uses the TT group, and every other mode, NONE
			// included, uses the BBB group.
			if ( curMode == HBGMode.TurfTactics )
			{
				foreach ( TweenPosition position in TTPositionTweens )
				{
					position.ResetToBeginning ();
					position.enabled = true;
				}

				foreach ( TweenAlpha alpha in TTFadeInTweens )
				{
					alpha.ResetToBeginning ();
					alpha.enabled = true;
				}
			}
			else
			{
				foreach ( TweenPosition position in BBBPositionTweens )
				{
					position.ResetToBeginning ();
					position.enabled = true;
				}

				foreach ( TweenAlpha alpha in BBBFadeInTweens )
				{
					alpha.ResetToBeginning ();
					alpha.enabled = true;
				}
			}

		}

	}

}
