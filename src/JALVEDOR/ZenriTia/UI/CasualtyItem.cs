/*
 * Fills one result tile for a lost soldier, a hero or a magic. It switches between the unit and
 * magic sprite groups, and between the soldier and hero icons and backings, so only the matching
 * ones are visible. SetTweenIn slides the tile in from off screen to the right and runs an
 * optional callback when the slide ends, and SetCollider toggles its touch area.
 */
using UnityEngine;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	public class CasualtyItem : MonoBehaviour
	{
		public GameObject UnitSpritesRoot;
		public GameObject MagicSpritesRoot;

		public UISprite Icon;
		public UISprite IconHero;
		public UISprite UnitBacking;
		public UISprite HeroBacking;
		public UILabel ValueLabel;
		public UISprite MagicIcon;

		public GameObject AnimatedRoot;
		public BoxCollider uiCollider;

		public GameObject SlashSprite;

		System.Action inPlaceCallback;

		public void SetSoldier ( 
			int pSoldierID, 
			int pLevel,
			int pAmount)
		{
			// The object name is a kind prefix plus a zero-padded ID, so soldier 7 is named
			// "1_007".
			name = "1_" + pSoldierID.ToString ( "D3" );

			NGUITools.SetActive(UnitSpritesRoot, true );
			NGUITools.SetActive(MagicSpritesRoot, false );

			// pLevel is one-based, and the level data is looked up at pLevel - 1.
			SoldierLevelData soldierLevel = GameData.Instance.SoldierData.GetSoldierLevelData ( pSoldierID, pLevel - 1);
			//Color
			NGUITools.SetActive( UnitBacking.gameObject, true);
			NGUITools.SetActive( HeroBacking.gameObject, false);
			//Icon
			Icon.spriteName = soldierLevel.Icon_s;
			Icon.MakePixelPerfect();
			NGUITools.SetActive(Icon.gameObject, true);
			NGUITools.SetActive(IconHero.gameObject, false);

			ValueLabel.text = TextHelper.GetFormattedText(1849, pAmount);
		}

		public void SetHero(
			int pHeroID,
			int pLevel )
		{
			name = "0_" + pHeroID.ToString ( "D3" );

			NGUITools.SetActive(UnitSpritesRoot, true );
			NGUITools.SetActive(MagicSpritesRoot, false );

			HeroData hero = GameData.Instance.HeroData.GetHeroData ( pHeroID );

			//Color
			NGUITools.SetActive( UnitBacking.gameObject, false);
			NGUITools.SetActive( HeroBacking.gameObject, true);
			//Icon
			IconHero.spriteName = hero.IconS;
			IconHero.MakePixelPerfect();
			NGUITools.SetActive(Icon.gameObject, false);
			NGUITools.SetActive(IconHero.gameObject, true);

			// The hero backing sprite is chosen from the hero's quality.
			HeroBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName( hero.Quality );

			ValueLabel.text = TextHelper.GetFormattedText(1888, pLevel);
		}

		public void SetMagic(
			int pMagicID )
		{
			name = "2_" + pMagicID.ToString ( "D3" );

			NGUITools.SetActive ( UnitSpritesRoot, false );
			NGUITools.SetActive ( MagicSpritesRoot, true );

			MagicData magicData = GameData.Instance.MagicData.GetMagicData ( pMagicID );

			// Only the magic icon is set; the value label is not touched here.
			MagicIcon.spriteName = magicData.ImageIcon;
		}

		void OnPress ( bool isPressed )
		{
		}

		public void SetTweenIn(
			float pDelay,
			System.Action pCallback = null )
		{
			inPlaceCallback = pCallback;

			// Start x is the screen aspect ratio times 1080, so on a 1920 by 1080 screen the tile
			// starts at x 1920 and tweens back to zero.
			Vector3 startPos = new Vector3 ( (float)Screen.width / (float)Screen.height * 1080, 0, 0 );
			TweenPosition tween = AnimatedRoot.AddMissingComponent<TweenPosition> ();
			AnimatedRoot.transform.localPosition = startPos;
			UIUtil.SetActive ( AnimatedRoot, true );
			tween.from = startPos;
			tween.to = Vector3.zero;
			tween.delay = pDelay;
			// The finish handler is added on every call, and the reset makes each call replay the
			// slide from startPos after pDelay.
			EventDelegate.Add ( tween.onFinished, TweenFinishedHandler );
			tween.ResetToBeginning ();
			tween.enabled = true;

		}

		/// <summary>
		/// The stored callback is kept after it fires, so it runs again if the tween finishes
		/// again.
		/// </summary>
		void TweenFinishedHandler()
		{
			if ( inPlaceCallback != null )
			{
				inPlaceCallback ();
			}
		}

		public void SetCollider(
			bool pIsEnabled )
		{
			uiCollider.enabled = pIsEnabled;
		}

		void OnDestroy()
		{
			// Dropping the callback releases the caller's delegate once the tile is destroyed.
			inPlaceCallback = null;
		}
	}
}
