/*
 * A panel in the hero info dialog that rolls a new talent for one hero and shows the result. Init
 * must run before Open, because the roll result arrives only through the listener it registers.
 * Open stores the hero index, sends a reroll request and shows the frame with its content hidden.
 * When a type 0 response arrives, the labels are filled, the content is revealed once with a
 * sound, and the particle effect restarts. The player can accept, forfeit or pay to roll again;
 * Dispose undoes Init.
 */
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
public class HeroReRollDisplay : MonoBehaviour
{
	/// <summary>
	/// HeroInfoSection's cost prompt quotes this same value.
	/// </summary>
	public const int HERO_REROLL_COST = 300;
	
	[SerializeField]
	UISprite TalentIcon;
	
	[SerializeField]
	UILabel TalentLevel;
	
	[SerializeField]
	UILabel TalentName;
	
	[SerializeField]
	UILabel TalentComment;
	
	[SerializeField]
	ParticleSystem UIFX;
	
	private int HeroIndexID;
	private int HeroTalentID;
	
	/// <summary>
	/// Lets Show reveal the content and play the sound only on the first result after each Open;
	/// Open resets it.
	/// </summary>
	private bool bSectionOpened;
	
	[SerializeField]
	private GameObject DisplayRoot;
	
	[SerializeField]
	private GameObject ContentRoot;
	
	private List<Material> newParticleMats;
	
	public void Init()
	{
		NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", RerollHandler);
		
		// The materials are kept so Dispose can destroy them.
		newParticleMats = UIUtil.AlterParticleRenderQueue(new GameObject[]{UIFX.gameObject}, 4200);
	}
	
	public void Open(int pHeroIndexID)
	{
		HeroIndexID = pHeroIndexID;
		
		bSectionOpened = false;
		
		NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", pHeroIndexID, 0);
		
		UIUtil.SetActive(DisplayRoot, true);
		// The content stays hidden until the first roll result arrives.
		UIUtil.SetActive(ContentRoot, false);
	}
	
	public void Show()
	{
		if (!bSectionOpened)
		{
			UIUtil.SetActive(ContentRoot, true);
            if (SoundFXManager.Instance != null)
            {
                SoundFXManager.Instance.PlaySoundFX("UI_ReRoll", 0);
            }
			bSectionOpened = true;
		}
	}
	
	public void Close()
	{
		UIUtil.SetActive(DisplayRoot, false);
	}
	
	/// <summary>
	/// Stopping and clearing first makes every roll restart the effect from empty instead of adding
	/// to running particles.
	/// </summary>
	private void playUIFX()
	{
		if(this.UIFX.isPlaying)
		{
			this.UIFX.Stop();
		}
		this.UIFX.Clear();
		
		this.UIFX.Play();
	}
	
	private void RerollHandler(int pType, int pHeroIndexID, int pTalentID)
	{
		// Only type 0 responses are handled, and the hero index in the response is not checked.
		if (pType == 0)
		{
			HeroTalentID = pTalentID;
			
			UpdateUI(HeroTalentID);
			Show();
			playUIFX();
		}
	}
	
	private void UpdateUI(int pTalentID)
	{
		HeroTalentData heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentID);
		
		if (heroTalentData != null)
		{
			this.TalentIcon.spriteName = heroTalentData.Icon;
			this.TalentName.text = GameData.Instance.Textdata.GetTextEntry(heroTalentData.NameId).Text;
			this.TalentComment.text = GameData.Instance.Textdata.GetTextEntry(heroTalentData.TextId).Text;
			this.TalentLevel.text = TextHelper.GetDividedText(heroTalentData.Level, 5);
		}
	}
	
	public void OnButtonOKWithThisTalentGetClick()
	{
		// The resulting type 1 confirmation response is what HeroInfoSection's
		// ConfirmRerollHandler uses to refresh its talent panel.
		NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", HeroIndexID, 1);
		
		Close();
	}
	
	public void OnButtonForfeitTalentGetClick()
	{
		Close();
	}
	
	public void OnButtonReRollGetClick()
	{	
		DataContainer<PlayerData> playerDataContainer = DataCenter.Instance.GetData<PlayerData> ("JALVEDOR.SharedData.PlayerData");
		
		// The player's Gems are checked against the cost before any spend is reported or a new
		// roll is requested.
		if(playerDataContainer.Data.Gems < HERO_REROLL_COST)
		{
			PromptPopup.OpenYouNeedMoreGemsWindow();
			return;
		}
		
		// Remove gold before reroll, but after checking cash is fine
		PlayerManagerNotification.GoldSpentData goldSpentData = new PlayerManagerNotification.GoldSpentData();
		goldSpentData.goldQuantity = HERO_REROLL_COST;
		goldSpentData.isSoftCurrencyAlternative = false;
		goldSpentData.product = PlayerManagerNotification.ProductPurchasedWithGold.BossTalentReroll;
		goldSpentData.context = String.Empty;

		NotificationCenter.Instance.Notify<PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", goldSpentData);
		NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", HeroIndexID, 0);
	}
	
	public void Dispose()
	{
		NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", RerollHandler);
		
		for(int i = 0; i < newParticleMats.Count; i++)
		{
			Destroy(newParticleMats[i]);
		}
	}
}
}
