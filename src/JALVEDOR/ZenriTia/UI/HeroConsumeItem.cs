/*
 * Drives one hero tile in the hero consume screen, used in three roles: the main hero display
 * (None), a candidate whose value is the experience it would give when eaten (Consumed), and a
 * tower-binding entry showing binding experience (BindingTower). Each Init method stores the
 * entity and looks up its static HeroData through InitCommon, which fills the shared icon, star,
 * level and quality sprites. Role-specific update methods then fill the experience labels. Clicks
 * go to whoever set DelegateGetClick, and SetSelected grays the tile to mark it as picked.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

using Audio=JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.UI
{
    public class HeroConsumeItem : MonoBehaviour
    {
	    public HeroEntity pMainHeroEntity = null;
		public HeroData	  pMainHeroData = null;

	   	public UILabel	labelHeroStart;
		public UILabel	labelHeroLevel;
		public UISprite	spriteHeroIcon;
		public UILabel 	labelHeroConsumedExperience;
		/// <summary>
		/// Experience this hero grants when consumed. UpdateConsumedHeroUI computes it for Consumed
		/// items, SetHeroData copies it in for slot tiles, and GetExperienceIfBeConsumed reads it
		/// back.
		/// </summary>
		public int 		HeroExperiecedIsConsumed = 0;
		
		public delegate void			DelegateHeroConsumeItemClick(HeroConsumeItem pHeroConsumeItem); 
		public DelegateHeroConsumeItemClick	DelegateGetClick = null;		
		public UISprite					spriteBackground;
        public UISprite					spriteBackgroundStar;
        public UISprite					WeaponSprite;
        public UITexture				fullProfile;
        public UISprite					coloredFrame;

        public UISprite lockedSprite;
        public UISprite brickSprite;

		private int HeroIndexID = 0;
		/// <summary>
		/// Id of the hero whose pose texture was last loaded into fullProfile. It starts at -1, so
		/// the first InitHeroData call for a None item always loads it.
		/// </summary>
		private int lastHeroTextureSet = -1;

		private bool HeroIsSelected = false;

		/// <summary>
		/// NGUI click handler; it does nothing until an owner assigns DelegateGetClick.
		/// </summary>
		private void OnClick()
		{
			if( DelegateGetClick != null )
			{
				DelegateGetClick(this);
			}
		}
		
	    public enum HeroItemType
		{
			None = 0,
			Consumed = 1,
			BindingTower = 2
		};
		public HeroItemType  pMainHeroItemType = HeroItemType.None;
		
		public UILabel labelBindingExperience;
		
		System.Collections.Hashtable	hashtableBindingExperience = null;
		private int HeroBindedExperience = 0;
		
		/// <summary>
		/// pHeroIndexID is the id UpdateConsumedHeroUI uses to look up the consuming hero's data,
		/// not this tile's own hero. Selection is reset so a reused tile starts unselected.
		/// </summary>
		public void InitHeroData( HeroEntity pHeroEntity, int pHeroIndexID, HeroItemType pHeroItemType)
		{
            HeroIndexID = pHeroIndexID;
			HeroIsSelected = false;
			pMainHeroItemType = pHeroItemType;
			InitCommon(pHeroEntity);
			UpdateConsumedHeroUI();
			if(pHeroItemType == HeroItemType.None)
            {
                NGUITools.SetActive(lockedSprite.gameObject, pHeroEntity.Lock);

                // Skips reloading the pose texture when the tile is refreshed with the same hero.
                if (lastHeroTextureSet != pMainHeroData.Id)
                {
                    TextureImageManager.Instance.SetHeroInfoPose(pMainHeroData.Id, fullProfile);
                    lastHeroTextureSet = pMainHeroData.Id;
                }
            }
		}

        /// <summary>
        /// Fills a slot tile with an experience value the candidate tile already computed. It does
        /// not run UpdateConsumedHeroUI, so the labels keep their current state.
        /// </summary>
        public void SetHeroData(HeroEntity pHeroEntity, int pExperience)
        {
            HeroExperiecedIsConsumed = pExperience;
            InitCommon(pHeroEntity);
        }

		public void InitHeroDataInTower(HeroEntity pHeroEntity,HeroItemType pHeroItemType)
		{
			pMainHeroItemType = pHeroItemType;
			InitCommon(pHeroEntity);
			UpdateBindingHeroUI();
		}

		/// <summary>
		/// Must run before the role-specific updates, since they read pMainHeroData. Grayscale is
		/// reset here, so any selection look is cleared on every rebind.
		/// </summary>
		private void InitCommon(HeroEntity pHeroEntity)
		{
			pMainHeroEntity = pHeroEntity;
			pMainHeroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(pMainHeroEntity.HeroID);
            labelHeroStart.text =  pMainHeroData.Star.ToString();
            {
                labelHeroLevel.text = TextHelper.GetFormattedText(1888, pMainHeroEntity.Lvl);
			}
            if (spriteHeroIcon != null)
            {
                spriteHeroIcon.spriteName = pMainHeroData.IconS;
                spriteHeroIcon.MakePixelPerfect();
            }

			spriteBackground.spriteName = JALVEDOR.UI.UIUtil.getHeroColorInfoBackingSpriteName( pMainHeroData.Quality );
            if (coloredFrame != null)
            {
                coloredFrame.spriteName = JALVEDOR.UI.UIUtil.getHeroColorBackingSpriteName(pMainHeroData.Quality);
            }
            if (WeaponSprite != null)
            {
                WeaponSprite.spriteName = JALVEDOR.UI.UIUtil.GetHeroCareerSpriteName(pMainHeroData.Career);
            }
			SetHeroItemDisableColor(false);
		}

		private void UpdateBindingHeroUI()
		{
			labelBindingExperience.gameObject.SetActive( true );

			// Binding experience depends on both the hero level and the skill level.
			HeroBindedExperience = JALVEDOR.UI.UIUtil.GetBindingExp( pMainHeroEntity.Lvl, pMainHeroEntity.CalculateSkillLevel() );
			
			labelBindingExperience.text = "+" + HeroBindedExperience.ToString();
			switch(pMainHeroData.Quality)
			{
				case HeroQuality.Green:
					labelBindingExperience.color = Color.green;
					break;
				
				case HeroQuality.Blue:
					labelBindingExperience.color = Color.cyan;
					break;
				
				case HeroQuality.Purple:
					labelBindingExperience.color = new Color(1, 0, 1);
					break;
				
				default:
					labelBindingExperience.color = Color.white;
					break;
				
			}
			
			if( labelHeroConsumedExperience != null )
			{
				labelHeroConsumedExperience.gameObject.SetActive(false);
			}
			// Renames the object into a string sort key. Higher binding experience gives a smaller
			// leading number, then higher quality gives a smaller digit. Example: experience 120
			// and quality value 3 give "999879_6_heroItem".
			name = (999999-HeroBindedExperience).ToString("D6") + "_" + (9-(int)pMainHeroData.Quality).ToString("D1") + "_heroItem";
		}
		
		private void UpdateConsumedHeroUI()
		{
			if(labelBindingExperience != null)
				labelBindingExperience.gameObject.SetActive(false);
			
			if( pMainHeroItemType == HeroItemType.Consumed)
			{
				HeroData consumingHeroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(HeroIndexID);
				if(labelHeroConsumedExperience != null)
				{
					// Heroes that share the consuming hero's Mark give double their base
					// experience. For example, Exp 50 yields 100 when the Marks match and 50
					// otherwise.
					if(consumingHeroData.Mark == pMainHeroData.Mark)
					{
						HeroExperiecedIsConsumed = pMainHeroData.Exp * 2;
					}
					else
					{
						HeroExperiecedIsConsumed = pMainHeroData.Exp;
					}
					labelHeroConsumedExperience.text = "+" + HeroExperiecedIsConsumed.ToString();
				}
			}
			else
			{
				if(labelHeroConsumedExperience != null)
				{
					labelHeroConsumedExperience.gameObject.SetActive( false );
				}
			}
		}
		
		/// <summary>
		/// Passing true grays every assigned sprite; unassigned references are skipped.
		/// </summary>
		private void SetHeroItemDisableColor(bool pTrue)
		{
            if (spriteHeroIcon != null)
			    spriteHeroIcon.IsGrayscaled = pTrue;

            if( spriteBackground != null )
                spriteBackground.IsGrayscaled = pTrue;
            
            if( spriteBackgroundStar != null )
                spriteBackgroundStar.IsGrayscaled = pTrue;
             
            if( WeaponSprite != null )
                WeaponSprite.IsGrayscaled = pTrue;
            
            if( brickSprite != null )
                brickSprite.IsGrayscaled = pTrue;
        }

		public int GetHeroBoundExperience()
		{
			
			return HeroBindedExperience;
		}

		public bool IsSelected()
		{
			return HeroIsSelected;
		}

		public int GetExperienceIfBeConsumed()
		{
			return HeroExperiecedIsConsumed;
		}

		public void SetSelected(bool bSelected)
		{
			HeroIsSelected = bSelected;
			SetHeroItemDisableColor( HeroIsSelected );
		}

		/// <summary>
		/// Drops the click callback so the tile no longer references its owner.
		/// </summary>
		private void OnDestroy()
		{
			DelegateGetClick = null;
		}
    }
}
