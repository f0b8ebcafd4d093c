/*
 * Shows one owned hero's details in a dialog: stats, level and experience, skill, talent, lock
 * state and whether a star upgrade is possible. OpenWindow pushes the dialog with the hero's index
 * in a parameter dictionary. SetupDialog reads that index, subscribes to the shared hero list and
 * to reroll confirmations, then renders once straight away. Every later change to the hero list
 * re-renders through UpdateUI, which builds the HeroData that the attribute and skill updates
 * read. Buttons send requests or open the consume window, the upgrade popup and, after a cost
 * prompt, the reroll popup; OnDestroy undoes what setup registered.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.DC;

using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Hero;

using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

using JALVEDOR.Client;

namespace JALVEDOR.ZenriTia.UI
{
/// <summary>
/// The dialog lifecycle comes from Subsection, so SetupDialog and BeginHideAnimation each finish by
/// handing their callback to the base.
/// </summary>
public class HeroInfoSection : Subsection
{
	const string WINDOW_SCENE_NAME = "HeroInfo";
	/// <summary>
	/// OpenWindow writes this key and SetupDialog reads it. The stored value is a boxed int, so the
	/// cast there throws if the key is missing or holds another type.
	/// </summary>
	const string PARAM_HERO_INDEX  = "__param_hero_index__";
	
	/// <summary>
	/// Index of the hero in the player's hero list. It is used to find the hero and as the id in
	/// every lock, consume, upgrade and reroll request.
	/// </summary>
	private int heroIndexID;
	
	/// <summary>
	/// HeroData for the hero's current level, rebuilt on each UpdateUI. UpdateHeroAttributeUI reads
	/// this field rather than a parameter, so it must be assigned before that call.
	/// </summary>
	private HeroData HeroData;
	private HeroEntity pHeroEntity;
	
	private DataContainer<PlayerHeroData> playerDataContainer;

	/// <summary>
	/// Starts at -1 so the first UpdateUI requests the portrait. Later updates skip the reload
	/// while the hero id stays the same.
	/// </summary>
	private int loadedPictureHero = -1;
	
	public override void SetupDialog( Dictionary<string, object> parameters, Action onSetupDone )
	{
		heroIndexID = (int)parameters[PARAM_HERO_INDEX];
		
		// Registered with the same handler that OnDestroy removes, so setup and destroy must pair.
		NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", ConfirmRerollHandler);
		
		playerDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
		// From here on, any change to the hero list redraws this dialog.
		playerDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;
		
		// Init registers the popup's own listener and particle materials; Dispose in OnDestroy
		// releases them.
		ReRollPopup.Init();
		// Renders from the current data without waiting for a change event.
		OnHeroMapDataChangleHandler(playerDataContainer.Data);
		
		// The returned materials are kept so OnDestroy can destroy them.
		newParticleMats = UIUtil.AlterParticleRenderQueue(UpgradeUIFX, 4100);
		
		// set generic hero title
		SetTitle();
		
		// Called last, so the UI is already filled when setup is reported done.
		base.SetupDialog( parameters, onSetupDone );
	}

	
	/// <summary>
	/// Reached both directly from SetupDialog and through OnDataChanged. If the index no longer
	/// resolves, the UI keeps whatever it last showed.
	/// </summary>
	private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
	{
		pHeroEntity = pPlayerHeroData.GetHeroInfoByID(heroIndexID);
		if (pHeroEntity == null)
		{
			return;
		}
		else
		{
			UpdateUI(pHeroEntity);
		}
	}
	
	public static void OpenWindow(int pHeroIndexID)
	{
		Dictionary<string, object> heroParam = new Dictionary<string, object>();
		heroParam[PARAM_HERO_INDEX] = pHeroIndexID;
        WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), heroParam);
	}

	/// <summary>
	/// Upgrade effects are switched on only by the star-upgrade callback. They are turned off here
	/// before the base hide animation runs.
	/// </summary>
	public override void BeginHideAnimation (Action onAnimationFinished)
	{
		for (int i = 0; i < UpgradeUIFX.Length; ++i)
		{
			UIUtil.SetActive(UpgradeUIFX[i], false);
		}

		base.BeginHideAnimation(onAnimationFinished);
	}
	
	private void UpdateUI (HeroEntity pHeroEntity)
	{
		HeroData nextHeroData = GameData.Instance.HeroData.GetHeroData (pHeroEntity.HeroID);

		// The order matters: the attribute and skill updates below read this.HeroData, so it must
		// be rebuilt from the hero's HeroID and level first.
		this.HeroData = HeroData.AtLevel(nextHeroData, pHeroEntity.Lvl);
		
		UpdateHeroAttributeUI (pHeroEntity);
		UpdateHeroSkillInformationBySkillId (pHeroEntity, this.HeroData);
		UpdateHeroTalentInfomation (pHeroEntity.TalentId);
		
		// UIFX is indexed by quality, so at most one entry is active. For example, Quality 2
		// enables only UIFX[2]; a quality outside the array leaves all of them off.
		for (int i = 0; i < UIFX.Length; ++i)
		{
			NGUITools.SetActive(UIFX[i], (i == (int)(this.HeroData.Quality)));
		}
	}
	
	[SerializeField]
	private GameObject[] UIFX;
	
	[SerializeField]
	private GameObject[] UpgradeUIFX;
	
	private List<Material> newParticleMats;
	
	[SerializeField]
	private SpriteUIFXPlayer StarPulseUIFX;
	
	private void UpdateHeroAttributeUI (HeroEntity pHeroEntity)
	{
		HeroName.text = TextHelper.GetText (HeroData.NameId);
		HeroAttack.text = HeroData.Attack.ToString("N0");
		HeroAttackSpeed.text = HeroData.AttackSpeed.ToString ();
		HeroHp.text = HeroData.HP.ToString ("N0");
		HeroMoveSpeed.text = HeroData.MoveSpeed.ToString ();
		HeroExp.text = HeroData.Exp.ToString ();
		HeroStar.text = HeroData.Star.ToString ();
		
		// Text entry 1887 is formatted with the current level, then shown against MaxLvl.
		HeroLV.text = TextHelper.GetDividedText(
			TextHelper.GetFormattedText (1887, pHeroEntity.Lvl),
			HeroData.MaxLvl);
		
		gameObjectLock.SetActive (pHeroEntity.Lock);
		gameObjectUnLock.SetActive (!pHeroEntity.Lock);
		
		// An upgrade needs the hero at its level cap and a next tier to exist. For example, Lvl
		// 30, MaxLvl 30 and NextId 105 enables it; NextId -1 grays the backing and disables the
		// collider.
		bool showButtonUpgrade = (pHeroEntity.Lvl >= HeroData.MaxLvl) && (HeroData.NextId != -1);
		
		UpgradeSpriteBacking.IsGrayscaled = !showButtonUpgrade;
		UpgradeButtonCollider.enabled = showButtonUpgrade;
		
		if (showButtonUpgrade)
		{
			StarPulseUIFX.Play ();
		}
		else
		{
			StarPulseUIFX.Stop ();
		}

		// Both XP values come from UIUtil for the current level, and the same pair drives the bar
		// and the label below.
		int currentXP = UIUtil.GetDisplayXP(pHeroEntity.Lvl, pHeroEntity.Exp);
		int requiredXP = UIUtil.GetDisplayMaxXP(pHeroEntity.Lvl);

		CareerSprite.spriteName = UIUtil.GetHeroCareerSpriteName (HeroData.Career);
		CareerLabel.text = UIUtil.GetHeroCareerName (HeroData.Career);

		NameColorBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(HeroData.Quality);

		// Avoids streaming the portrait again on every data change for the same hero.
		if (loadedPictureHero != pHeroEntity.HeroID)
		{
			TextureImageManager.Instance.SetHeroInfoPose(pHeroEntity.HeroID, HeroTexture);
			loadedPictureHero = pHeroEntity.HeroID;
		}
			
		// For example, 150 of 300 XP fills the bar to 0.5.
		HeroExpProgress.value = (float)currentXP / (float)requiredXP;
		HeroExp.text = TextHelper.GetDividedText(currentXP, requiredXP);
	}
	
	[SerializeField]
	private HeroReRollDisplay ReRollPopup;
	
	/// <summary>
	/// If the talent id is unknown, the talent labels keep their previous values.
	/// </summary>
	private void UpdateHeroTalentInfomation(int nTalentID)
	{
		HeroTalentData heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(nTalentID);
		
		if (heroTalentData != null)
		{
			this.HeroTalentIcon.spriteName = heroTalentData.Icon;
			this.HeroTalentComment.text = JALVEDOR.ZenriTia.Data.GameData.Instance.Textdata.GetTextEntry(heroTalentData.TextId).Text;
			this.HeroTalentName.text = JALVEDOR.ZenriTia.Data.GameData.Instance.Textdata.GetTextEntry(heroTalentData.NameId).Text;
			// The talent level is shown against a fixed 5.
			this.HeroTalentLevel.text = TextHelper.GetDividedText(heroTalentData.Level, 5);
		}
	}
	
	public int SkillId;
	public int TalentId;
		
	/// <summary>
	/// The skill level comes from the skill experience and quality. The skill id comes from Skill1
	/// and that level. If no skill data is found, the method returns early and the consumable roots
	/// are not updated either.
	/// </summary>
	private void UpdateHeroSkillInformationBySkillId(HeroEntity pHeroEntity, HeroData pHeroData)
	{
		int skillLevel = HeroSkillLevelsDataBag.GetSkillLevel (pHeroEntity.SkillExp, pHeroData.Quality);
		int skillId = HeroManager.Instance.GetSkillIDByMarkAndLevel (pHeroData.Skill1, skillLevel);
		HeroSkillData heroSkillData = GameData.Instance.HeroSkillData.GetSkillData (skillId);

		if (heroSkillData == null)
			return;
		
		this.HeroSkillIcon.spriteName = heroSkillData.Icon;
		this.HeroSkillComment.text = GameData.Instance.Textdata.GetTextEntry(heroSkillData.TextId).Text;
		// The maximum shown is the number of levels defined for the skill's mark.
		this.HeroSkillLevel.text = TextHelper.GetDividedText(skillLevel,
			GameData.Instance.HeroSkillData.GetSkillLevelCountForMark(heroSkillData.Mark));
		this.HeroSkillName.text = GameData.Instance.Textdata.GetTextEntry(heroSkillData.NameId).Text;

		int requiredXP = 0;
		int currentXP = 0;
		
		requiredXP = UIUtil.GetSkillDisplayMaxXP(skillLevel, pHeroData.Quality);

		currentXP = UIUtil.GetSkillDisplayXP(pHeroEntity.SkillExp,pHeroData.Quality);
		
		this.HeroSkillExp.text = TextHelper.GetDividedText(currentXP, requiredXP);
		SkillExpProgress.value = (float)currentXP / (float)requiredXP;
		
		for (int i = 0; i < RootsToHideForConsumables.Length; ++i)
		{
			// These roots are hidden only when UnFight equals 1.
			UIUtil.SetActive(RootsToHideForConsumables[i], pHeroData.UnFight != 1);
		}
	}

	public UISprite UpgradeSpriteBacking;
	public BoxCollider UpgradeButtonCollider;

	public GameObject gameObjectLock, gameObjectUnLock, gameObjectConsume, gameObjectReRoll;
		
	public SpriteUIFXPlayer HeroUpgradeStarUIFX;


	//HeroInformation
	public UITexture HeroTexture;
	public UISprite CareerSprite;
	public UILabel CareerLabel;
	public UILabel HeroStar;
	public UILabel HeroLV;
	public UILabel HeroAttack;
	public UILabel HeroAttackSpeed;
	public UILabel HeroHp;
	public UILabel HeroMoveSpeed;
	public UILabel HeroExp;
	public UILabel HeroName;
	
	//skill info
	public UISprite HeroSkillIcon;
	public UILabel HeroSkillComment;
	public UILabel HeroSkillName;
	public UILabel HeroSkillLevel;
	public UILabel HeroSkillExp;
	
	//Talent info
	public UISprite HeroTalentIcon;
	public UILabel HeroTalentComment;
	public UILabel HeroTalentName;
	public UILabel HeroTalentLevel;
	public UILabel TalentRerollLabel;
	public GameObject HeroTalentIconBackground;

	public UIProgressBar HeroExpProgress;
	public UIProgressBar SkillExpProgress;
	
	public UISprite NameColorBacking;

	[SerializeField]
	private GameObject[] RootsToHideForConsumables;

	[SerializeField]
	private HeroUpgradeDisplay UpgradePopup;

	/// <summary>
	/// The Lock button sends false and the UnLock button sends true. The display changes only when
	/// the hero list reports the new lock state.
	/// </summary>
	public void OnButtonLockGetClick()
	{
		NotificationCenter.Instance.Notify<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", heroIndexID, false);
	}
	
	public void OnButtonUnLockGetClick()
	{
		NotificationCenter.Instance.Notify<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", heroIndexID, true);
	}
	
	public void OnButtonConsumeHeroGetClick()
	{
		HeroConsumeSection.OpenWindow(heroIndexID);
	}
	
	public void OnButtonUpgradeHeroStarGetClick()
	{
		// The popup reports a quality, and only the UpgradeUIFX entry at that index is switched
		// on.
		UpgradePopup.Open(heroIndexID, (int pQuality) =>
		{
			for (int i = 0; i < UpgradeUIFX.Length; ++i)
			{
				NGUITools.SetActive(UpgradeUIFX[i], i == pQuality);
			}
		});
	}
	
	/// <summary>
	/// The prompt uses text entries 68 and 1674 and the cost shared with the reroll popup. It gets
	/// the charge and reports back through callbackForReRollHeroTalent.
	/// </summary>
	public void OnButtonReRollHeroGetClick()
	{
		int rerollCost = HeroReRollDisplay.HERO_REROLL_COST;
		string title = TextHelper.GetText(68);
		string message = TextHelper.GetFormattedText(1674, rerollCost);
		int costType = 2;
		
		CostPromptPopup.OpenWindow(title, message, rerollCost, costType, callbackForReRollHeroTalent);
	}
	
	/// <summary>
	/// When the prompt reports enough currency, the spend is announced and the popup opens, which
	/// itself sends the reroll request. Otherwise the out-of-gems window is shown.
	/// </summary>
	private void callbackForReRollHeroTalent(bool pHasEnoughCurrency, int pResourceQuantity)
	{
		if (pHasEnoughCurrency)
		{
			PlayerManagerNotification.GoldSpentData goldSpentData = new PlayerManagerNotification.GoldSpentData();
			goldSpentData.goldQuantity = pResourceQuantity;
			goldSpentData.isSoftCurrencyAlternative = false;
			goldSpentData.product = PlayerManagerNotification.ProductPurchasedWithGold.BossTalentReroll;
			goldSpentData.context = String.Empty;
			
			NotificationCenter.Instance.Notify<PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", goldSpentData);
			
			ReRollPopup.Open(heroIndexID);
		}
		else
		{
			PromptPopup.OpenYouNeedMoreGemsWindow();
		}
	}

	/// <summary>
	/// Only type 1 responses update the panel. The talent id comes from the notification, and
	/// pHeroIndexID is not compared with this dialog's hero.
	/// </summary>
	private void ConfirmRerollHandler(int pType, int pHeroIndexID, int pTalentID)
	{
		if (pType == 1)
		{
			UpdateHeroTalentInfomation(pTalentID);
		}
	}
	
	/// <summary>
	/// Mirrors SetupDialog: it unsubscribes the same handlers, disposes the popup, frees the
	/// streamed portrait and destroys the copied materials.
	/// </summary>
	private void OnDestroy ()
	{
		playerDataContainer.OnDataChanged -= OnHeroMapDataChangleHandler;
		
		ReRollPopup.Dispose();
		
		NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", ConfirmRerollHandler);
		
		TextureImageManager.DisposeStreamedTexture(HeroTexture);
		for(int i = 0; i < newParticleMats.Count; i++)
		{
			Destroy(newParticleMats[i]);
		}
	}
}
}
