/*
 * Shows the detail panel for the selected daily-login reward and its claim button. InitData fills
 * the panel from item data and hides any running reveal effect. ButtonClaimTrigger sends a claim
 * request. The DAILYLOGIN_RESPONSE_CLAIM notification, subscribed in Awake and removed in
 * OnDestroy, refills the panel through OnResponseClaim and starts the matching DailyLoginHeroFX
 * reveal.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network.NetworkC2SManager;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.Core;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Services;
using JALVEDOR.ZenriTia.Audio;

public class DailyLoginItemDetail : MonoBehaviour
{
	[SerializeField]
	UILabel labelState;
	[SerializeField]
	UILabel labelName;
	[SerializeField]
	UILabel labelLevel;
	[SerializeField]
	UISprite spriteIcon;
	[SerializeField]
	UISprite spriteBackground;
	[SerializeField]
	UISprite spriteTypeGuard;
	[SerializeField]
	UILabel labelGold;
	[SerializeField]
	UIButton buttonClaim;
	[SerializeField]
	UISprite spriteClaim;
	[SerializeField]
	UISprite spriteWeapon;
	[SerializeField]
	UILabel labelNumber;
	
	[SerializeField]
	UIAtlas[] uiAtlas;

	[SerializeField]
	GameObject objectStar;
	
	[SerializeField]
	GameObject objectQuestionMark;

	[SerializeField]
	DailyLoginHeroFX[] dailyLoginHeroFXs;

	/// <summary>
	/// Last quality index used to pick a hero effect; it is -1 until a hero reward is claimed.
	/// </summary>
	int CurrentFxId = -1;
	
	void Awake()
	{
		NotificationCenter.Instance.AddListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);
	}
	
	void OnDestroy()
	{
		NotificationCenter.Instance.RemoveListener<DailyLoginItemInfo>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", OnResponseClaim);
	}

	void ResetUIFX()
	{
		for (int i = 0; i < dailyLoginHeroFXs.Length; i++)
			UIUtil.SetActive(dailyLoginHeroFXs[i].gameObject, false);
	}

	void PlayerUIFx(DailyLoginItemInfo pData)
	{

		// HeroID 0 marks a resource reward. It uses the first effect with quality 0, which also
		// plays the first reveal sound, and it is skipped when ResourceType is negative.
		if (pData.HeroID == 0) {
			if (pData.ResourceType >= 0)
				dailyLoginHeroFXs[0].UpdateResourceFx(pData.ResourceType, 0 );
		} else {
			// For heroes, the quality index picks both the effect object and its sound; indexes
			// past the array are ignored.
			CurrentFxId  = pData.QualityIndex;
			if (CurrentFxId < dailyLoginHeroFXs.Length) 
				dailyLoginHeroFXs[CurrentFxId].UpdateHeroFx(pData.HeroID , CurrentFxId );

		}
		
	}
	
	void OnResponseClaim(DailyLoginItemInfo pData)
	{
		PlayerUIFx(pData);
		// Unlike InitData, this hides the icon sprite and the question mark after a claim so the
		// reveal effect takes their place. The icon's atlas and sprite are still updated below.
		UIUtil.SetActive(objectQuestionMark, false);
		UIUtil.SetActive(spriteIcon.gameObject, false);
		UIUtil.SetActive(objectStar, pData.IsHero);
		UIUtil.SetActive(spriteWeapon.gameObject, pData.IsHero);
		// A HeroNumber of "0" hides the count label.
		UIUtil.SetActive(labelNumber.gameObject, !pData.HeroNumber.Equals("0"));
		labelNumber.text = pData.NumberString;
		labelState.text = pData.StateString;
		spriteWeapon.spriteName = pData.WeaponIcon;
		spriteWeapon.MakePixelPerfect();
		labelLevel.text = pData.StarString;
		labelName.text = pData.HeroName;
		spriteIcon.atlas = uiAtlas[pData.IndexAtlas];
		spriteIcon.spriteName = pData.Icon;
		spriteIcon.MakePixelPerfect();
		labelGold.text = pData.GoldString;
		spriteClaim.IsGrayscaled = !pData.CanClaim;
		// When the reward cannot be claimed, the collider on the button's parent is turned off, so
		// the button stops receiving clicks.
		spriteClaim.transform.parent.gameObject.collider.enabled = pData.CanClaim;
	}
	
	public void InitData(DailyLoginItemInfo pData)
	{
		
		ResetUIFX();
		
		UIUtil.SetActive(spriteIcon.gameObject, true);
		
		// Resource rewards take their backing from uiAtlas[1], heroes from uiAtlas[2].
		spriteBackground.atlas = pData.HeroID == 0 ? uiAtlas[1] : uiAtlas[2];
		spriteBackground.spriteName = pData.ColoredBacking;
		
		UIUtil.SetActive(objectQuestionMark, pData.IsQuestionMark);
		UIUtil.SetActive(objectStar, pData.IsHero);
		UIUtil.SetActive(spriteWeapon.gameObject, pData.IsHero);
		UIUtil.SetActive(labelNumber.gameObject, !pData.HeroNumber.Equals("0"));
		labelNumber.text = pData.NumberString;
		labelState.text = pData.StateString;
		spriteWeapon.spriteName = pData.WeaponIcon;
		spriteWeapon.MakePixelPerfect();
		labelLevel.text = pData.StarString;
		labelName.text = pData.HeroName;
		spriteIcon.atlas = uiAtlas[pData.IndexAtlas];
		spriteIcon.spriteName = pData.Icon;
		spriteIcon.MakePixelPerfect();
		labelGold.text = pData.GoldString;
		spriteClaim.IsGrayscaled = !pData.CanClaim;
		spriteClaim.transform.parent.gameObject.collider.enabled = pData.CanClaim;
	}
	
	public void ButtonClaimTrigger()
	{
		NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_CLAIM");
	}
	
}
