/*
 * Dialog for choosing and tuning the hero placed at a building in the mission editor. OpenWindow
 * pushes the dialog scene with the building index, and SetupDialog loads the selectable hero
 * types, looks up the hero already on that building and copies its state onto the matching list
 * entry. Every change of selection, rank or skill level runs through OnSelectedHeroChanged, which
 * rebuilds the item list and the detail panel from selectableList and
 * currentlySelectedHeroInstanceId. Confirming sends ASSIGN_HERO_TO_BUILDING with the building
 * index, the original hero and the chosen entity, then closes all dialogs.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor.UI
{
	public class SelectHeroForBaseSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "SelectHeroForBase";

		/// <summary>
		/// Key shared by OpenWindow and SetupDialog to pass the building index through the
		/// parameter dictionary.
		/// </summary>
		private const string PARAM_BUILDING_INDEX_ID = "__building_index_id__";

		private const int NO_SELCTED_HERO = -1;

		public UITexture HeroTexture;

		public UILabel StarLabel;

		public UILabel HeroNameLabel;

		public UILabel HeroLevelLabel;

		public UILabel AttackLabel;

		public UILabel AttackSpeedLabel;

		public UILabel HPLabel;

		public UILabel MoveSpeedLabel;

		public UILabel MaxLevelLabel;

		public UILabel HeroRepLabel;

		public UISprite ColoredBacking;

		public UISprite ColoredCorner;

		public UILabel SkillLabel;

		public UILabel TalentLabel;

		public UISprite SkillIcon;

		public UISprite TalentIcon;

		[SerializeField]
		private UIInput SkillLevelInput;

		[SerializeField]
		private UILabel SkillLevelLabel;

		[SerializeField]
		private UILabel TalentLevelLabel;

		[SerializeField]
		private GameObject[] UIFXs;

		[SerializeField]
		private SpriteUIFXPlayer UIFXStarPulse;

		[SerializeField]
		private GameObject HeroDefenceItemPrefab;

		[SerializeField]
		private UIGrid ItemRoot;

		[SerializeField]
		private UIScrollView ItemScrollView;

		[SerializeField]
		private UIInput RankInput;

		private List<SelectHeroForBaseItem> itemList = new List<SelectHeroForBaseItem>();

		private List<HeroEntity> selectableList;

		private int BuildingIndexID;

		/// <summary>
		/// Compared against ServerIndexId when looking entities up, and against HeroID when marking
		/// the highlighted item.
		/// </summary>
		private int currentlySelectedHeroInstanceId = NO_SELCTED_HERO;

		/// <summary>
		/// Hero found on the building when the dialog opened, possibly null; it is sent back
		/// unchanged on confirm next to the new choice.
		/// </summary>
		private HeroEntity originalHero;
		
		public override void SetupDialog( Dictionary<string, object> parameters, System.Action onSetupDone )
		{
			// OpenWindow stores an int, so this unboxing cast matches it.
			BuildingIndexID = (int)parameters[ PARAM_BUILDING_INDEX_ID ];

			selectableList = UnitTypeListGenerator.GetHeroTypes();
			originalHero = HeroManager.Instance.getHeroEntityByHeroBaseId( BuildingIndexID );
			currentlySelectedHeroInstanceId = ( originalHero == null ) ? NO_SELCTED_HERO : originalHero.HeroID;
			// Must run before OnSelectedHeroChanged so the matching list entry already shows the
			// existing hero's level and skill state.
			ClonePreExistingHero( originalHero );
			
			OnSelectedHeroChanged();
			SetTitle();
			NGUITools.SetActive( ItemScrollView.gameObject, true );

			base.SetupDialog( parameters, onSetupDone );
		}
		
		/// <summary>
		/// Stores the building index and pushes the dialog scene; SetupDialog reads the index back
		/// when the window is set up.
		/// </summary>
		public static void OpenWindow( int pIndexID )
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[ PARAM_BUILDING_INDEX_ID ] = pIndexID;

			WindowManager.Instance.PushDialog( WindowSceneLoader.Loader( WINDOW_SCENE_NAME ), parameters, null );
		}

		/// <summary>
		/// Copies the existing hero's state onto the first selectable entry with the same HeroID,
		/// leaving the rest of the list as generated.
		/// </summary>
		private void ClonePreExistingHero( HeroEntity pOriginalHero )
		{
			if( pOriginalHero != null )
			{
				int heroIndex = NO_SELCTED_HERO;
				// The heroIndex test in the condition stops the scan at the first match.
				for( int index = 0; index < selectableList.Count && heroIndex == NO_SELCTED_HERO; ++index )
				{
					if( selectableList[ index ].HeroID == pOriginalHero.HeroID )
					{
						heroIndex = index;
					}
				}

				if( heroIndex != NO_SELCTED_HERO )
				{
					// Clone would overwrite HeroID, so it is saved first and written back
					// afterwards.
					int storedId = selectableList[ heroIndex ].HeroID;
					selectableList[ heroIndex ].Clone( pOriginalHero );
					selectableList[ heroIndex ].HeroID = storedId;
				}
			}
		}
		
		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive( ItemScrollView.gameObject, true );
		}
		
		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive( ItemScrollView.gameObject, false );
		}	
		
		private HeroEntity GetHeroEntityForInstanceId( int pInstanceId )
		{
			HeroEntity result = null;
			// Returns the first entry with the given ServerIndexId, or null for NO_SELCTED_HERO or
			// an id not in the list.
			for( int index = 0; index < selectableList.Count && result == null; ++index )
			{
				if( selectableList[ index ].ServerIndexId == pInstanceId )
				{
					result = selectableList[ index ];
				}
			}
			return result;
		}
		
		private void OnSelectedHeroChanged()
		{
			// Trims the item list to the number of selectable heroes before the loop fills one
			// item per index.
			UIUtil.TrimList< SelectHeroForBaseItem >( itemList, selectableList.Count );
			for( int i = 0; i < selectableList.Count; ++i )
			{
				SetHeroBaseItem( selectableList[ i ], i, itemList, ItemRoot.gameObject, HeroDefenceItemPrefab );
			}

			// The detail panel follows the stored id; null means no selection and zeroes the
			// panel.
			HeroEntity cur_click_Hero = GetHeroEntityForInstanceId( currentlySelectedHeroInstanceId );
			UpdateHeroInfo( cur_click_Hero );

			ItemRoot.Reposition();
		}

		private void SetHeroBaseItem( HeroEntity pData, int pIndex, List< SelectHeroForBaseItem > pList, GameObject pItemRoot, GameObject pPrefab )
		{
			SelectHeroForBaseItem item = UIUtil.GetItem< SelectHeroForBaseItem >( pList, pIndex, pItemRoot, pPrefab );
			// The item is highlighted when its HeroID equals the stored id, and OnHeroSelected is
			// its click handler.
			item.InitHeroItemData( pData, ( pData.HeroID == currentlySelectedHeroInstanceId ), OnHeroSelected );
		}

		private void UpdateHeroInfo( HeroEntity pHeroEntity )
		{
			if( pHeroEntity != null )
			{
				int heroId = pHeroEntity.HeroID;
				HeroData heroData = GameData.Instance.HeroData.GetHeroData( heroId );
				// Stats are taken at the entity's current level, so changing rank changes the
				// numbers shown.
				HeroData heroDataAtCurrentLevel = HeroData.AtLevel( heroData, pHeroEntity.Lvl );
				NGUITools.SetActive( HeroTexture.gameObject, true );
				TextureImageManager.Instance.SetHeroBasePose( heroId, HeroTexture );
				HeroNameLabel.text = GameData.Instance.Textdata.GetTextEntry( heroDataAtCurrentLevel.NameId ).Text;

				StarLabel.text = heroDataAtCurrentLevel.Star.ToString();

				AttackLabel.text = heroDataAtCurrentLevel.Attack.ToString( "N0" );
				AttackSpeedLabel.text = heroDataAtCurrentLevel.AttackSpeed.ToString();
				HPLabel.text = heroDataAtCurrentLevel.HP.ToString( "N0" );
				MoveSpeedLabel.text = heroDataAtCurrentLevel.MoveSpeed.ToString();

				MaxLevelLabel.text = heroDataAtCurrentLevel.MaxLvl.ToString();

				HeroRepLabel.text = UIUtil.GetHeroReputation( pHeroEntity ).ToString();

				RankInput.value = pHeroEntity.Lvl.ToString();

				SetTalentInfo( pHeroEntity.TalentId );
				SetSkillInfo( pHeroEntity, heroDataAtCurrentLevel );
				
				ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName( heroDataAtCurrentLevel.Quality );
				ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName( heroDataAtCurrentLevel.Quality );

				for( int index = 0; index < UIFXs.Length; ++index )
				{
					NGUITools.SetActive( UIFXs[ index ], ( ( int )heroDataAtCurrentLevel.Quality == index ) );
				}

				// The star pulse plays only when the hero is at or above max level and NextId is
				// not -1; otherwise it is stopped.
				if( pHeroEntity.Lvl >= heroDataAtCurrentLevel.MaxLvl && heroDataAtCurrentLevel.NextId != -1 )
				{
					UIFXStarPulse.Play();
				}
				else
				{
					UIFXStarPulse.Stop();
				}
			}
			else
			{
				// Empty state: hides the portrait, zeroes the numbers and uses the Green quality
				// sprites.
				NGUITools.SetActive( HeroTexture.gameObject, false );
				HeroNameLabel.text = string.Empty;

				StarLabel.text = "0";

				AttackLabel.text = "0";
				AttackSpeedLabel.text = "0";
				HPLabel.text = "0";
				MoveSpeedLabel.text = "0";

				MaxLevelLabel.text = "0";

				HeroRepLabel.text = "0";

				ClearSkillInfo();
				ClearTalentInfo();
				ColoredBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName( HeroQuality.Green );
				ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName( HeroQuality.Green );
				
				for( int index = 0; index < UIFXs.Length; ++index )
				{
					NGUITools.SetActive( UIFXs[ index ], false );
				}
			}
		}

		private void SetSkillInfo( SharedData.HeroEntity pHeroEntity, HeroData pHeroData )
		{
			// Skill level is derived from stored skill experience and quality, then mapped with
			// Skill1 to a skill ID; a missing skill leaves the fields unchanged.
			int skillLevel = HeroSkillLevelsDataBag.GetSkillLevel( pHeroEntity.SkillExp, pHeroData.Quality );

			int skillID = HeroManager.Instance.GetSkillIDByMarkAndLevel( pHeroData.Skill1, skillLevel );
			HeroSkillData skillData = GameData.Instance.HeroSkillData.GetSkillData( skillID );
			if( skillData != null )
			{
				NGUITools.SetActive( SkillIcon.gameObject, true );
				SkillIcon.spriteName = skillData.Icon;
				SkillLabel.text = GameData.Instance.Textdata.GetTextEntry( skillData.NameId ).Text;

				int currentLevel = pHeroEntity.CalculateSkillLevel();
				SkillLevelInput.value = currentLevel.ToString();
				// The maximum shown next to the level input is fixed at 9.
				SkillLevelLabel.text = "/" + 9;
			}
		}

		private void ClearSkillInfo()
		{
			NGUITools.SetActive( SkillIcon.gameObject, false );
			SkillLabel.text = string.Empty;

			SkillLevelInput.value = 0 + string.Empty;
			SkillLevelLabel.text = "/" + 9;
		}

		private void SetTalentInfo( int pTalentID )
		{
			HeroTalentData talentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer( pTalentID );
			if( talentData != null )
			{
				NGUITools.SetActive( TalentIcon.gameObject, true );
				TalentIcon.spriteName = talentData.Icon;
				TalentLabel.text = GameData.Instance.Textdata.GetTextEntry( talentData.NameId ).Text;

				TalentLevelLabel.text = TextHelper.GetDividedText( talentData.Level, 5 );
			}
			else
			{
				ClearTalentInfo();
			}
		}

		private void ClearTalentInfo()
		{
			NGUITools.SetActive( TalentIcon.gameObject, false );
			TalentLabel.text = string.Empty;

			TalentLevelLabel.text = TextHelper.GetDividedText( 0, 5 );
		}

		private void OnHeroSelected( int pHeroInstanceId )
		{
			// Clicking the already selected hero clears the selection; any other click selects it.
			currentlySelectedHeroInstanceId = ( pHeroInstanceId == currentlySelectedHeroInstanceId ) ? NO_SELCTED_HERO : pHeroInstanceId;

			ResetInputFields();
			OnSelectedHeroChanged();
		}

		public void OnHeroRankChanged()
		{
			HeroEntity heroEntity = GetHeroEntityForInstanceId( currentlySelectedHeroInstanceId );

			if( RankInput != null && heroEntity != null )
			{
				// int.Parse throws FormatException on non-numeric text, in which case the level is
				// not changed.
				heroEntity.Lvl = int.Parse( RankInput.value );
				OnSelectedHeroChanged();
			}
		}

		public void OnHeroSkillLevelChanged()
		{
			HeroEntity heroEntity = GetHeroEntityForInstanceId( currentlySelectedHeroInstanceId );

			if( SkillLevelInput != null && heroEntity != null )
			{
				// The typed level is stored as skill experience for that level and quality, so the
				// shown level is later derived back from SkillExp.
				int newSkillLevel = int.Parse( SkillLevelInput.value );
				HeroData hData = GameData.Instance.HeroData.GetHeroData( heroEntity.HeroID );
				heroEntity.SkillExp = HeroSkillLevelsDataBag.GetSkillExpForSkillLevel( newSkillLevel, hData.Quality );

				OnSelectedHeroChanged();
			}
		}

		private void ResetInputFields()
		{
			HeroEntity pReceive = GetHeroEntityForInstanceId( currentlySelectedHeroInstanceId );
			// Inputs take the newly selected entity's values, or "0" when nothing is selected.
			RankInput.value = ( pReceive == null ) ? "0" : pReceive.Lvl.ToString();	
			if( pReceive == null )
			{
				SkillLevelInput.value = 0 + string.Empty;
			}
			else
			{
				int currentLevel = pReceive.CalculateSkillLevel();
				SkillLevelInput.value = currentLevel.ToString();
			}
		}

		public void OnConfirmAndExitClicked()
		{
			HeroEntity pReceive = GetHeroEntityForInstanceId( currentlySelectedHeroInstanceId );
			// With no selection pReceive is null and is sent as such.
			NotificationCenter.Instance.Notify< int, HeroEntity, HeroEntity >( "ASSIGN_HERO_TO_BUILDING", BuildingIndexID, originalHero, pReceive );
			WindowManager.Instance.PopAllDialogs();
		}

		private void OnDestroy()
		{
			TextureImageManager.DisposeStreamedTexture( HeroTexture );
		}
	}
}
