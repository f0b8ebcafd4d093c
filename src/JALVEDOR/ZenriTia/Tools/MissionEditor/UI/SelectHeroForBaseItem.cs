/*
 * Renders one hero entry in the base hero picker, filling icon, level, star, career, lock and
 * selection state from a HeroEntity and its HeroData. A click reports the entity's ServerIndexId
 * to the callback given by the owning list.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor.UI
{
	public class SelectHeroForBaseItem : MonoBehaviour
	{
		public UISprite HeroIcon;

		public UISprite ColoredBacking;

		public UILabel LevelLabel;

		public UILabel StarLabel;

		public UISprite StarIcon;

		public UISprite CareerIcon;

		public GameObject LockIcon;

		public GameObject SelectSprite;

		[SerializeField]
		private GameObject[] UIFX;
		
		private int heroId;
		
		private Action<int> onClickCallback;
		
		public void InitHeroItemData( HeroEntity pHeroEntity, bool pIsSelected, Action<int> pOnClickCallback )
		{
			onClickCallback = pOnClickCallback;
			HeroData data = GameData.Instance.HeroData.GetHeroData( pHeroEntity.HeroID );
			
			// Object name encodes inverted quality and level so lexical order puts higher quality,
			// then higher level, first; quality 2 and level 45 give "7_954_" followed by the
			// hero's text entry.
			name = ( 9 - ( int )data.Quality ).ToString( "D1" ) + "_" + ( 999 - pHeroEntity.Lvl ).ToString( "D3" ) + "_" + GameData.Instance.Textdata.GetTextEntry( data.NameId );

			// The click callback receives this ServerIndexId, not the HeroID.
			heroId = pHeroEntity.ServerIndexId;
			HeroIcon.spriteName = data.IconS;
			HeroIcon.MakePixelPerfect();
			ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName( data.Quality );
			LevelLabel.text = TextHelper.GetFormattedText( 1888, pHeroEntity.Lvl );
			StarLabel.text = data.Star.ToString();
			CareerIcon.spriteName = UIUtil.GetHeroCareerSpriteName( data.Career );
			
			NGUITools.SetActive( SelectSprite, pIsSelected );
			NGUITools.SetActive( LockIcon, pHeroEntity.Lock );

			for( int i = 0; i < UIFX.Length; i++ )
			{
				// Exactly the effect whose array index equals the quality value is shown; the rest
				// are hidden.
				NGUITools.SetActive( UIFX[ i ].gameObject, ( i == ( int )data.Quality ) );
			}
		}
		
		public int getID()
		{
			return heroId;
		}

		private void OnClick()
		{
			// Clicks before InitHeroItemData has set a callback are ignored.
			if( onClickCallback != null )
			{
				onClickCallback( heroId );
			}		
		}
	}
}
