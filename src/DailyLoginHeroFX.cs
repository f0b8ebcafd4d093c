/*
 * Plays a reveal effect for a daily-login reward. An Update call stores the id and quality, then
 * asks TextureImageManager to load a hero or resource image into HeroTexture, passing
 * OnUpdatedTextureLoad as the callback. That callback copies the texture onto every icon particle
 * material and plays the reveal sound for the quality.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Services;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Network.NetworkC2SManager;
using JALVEDOR.Core;

public class DailyLoginHeroFX : MonoBehaviour
{
    [SerializeField]
    UnityEngine.ParticleSystem[] IconParticles;

    [SerializeField]
    UITexture HeroTexture ;

    int ID;
    int Quality;

    /// <summary>
    /// Indexed by Quality, so quality must be 0, 1 or 2.
    /// </summary>
    string[] SoundString = {	
	"UI_SFX_Hire_Reveal_Green",
	"UI_SFX_Hire_Reveal_Blue",
	"UI_SFX_Hire_Reveal_Purple"
    };

    void OnUpdatedTextureLoad(int pHeroId, UITexture pTarget)
    {
	UpdateTexture(pTarget);
        PlaySoundFX(SoundString[Quality]);
    }

    public void UpdateResourceFx(int pId,int pQuality)
    {
	ID = pId;
	Quality = pQuality;

	TextureImageManager.Instance.SetResourcePose(ID, HeroTexture, OnUpdatedTextureLoad);
    }

    public void UpdateHeroFx(int pId, int pQuality)
    {     
	ID = pId;
	Quality = pQuality;
		
	TextureImageManager.Instance.SetHeroHirePose(ID, HeroTexture, OnUpdatedTextureLoad);
    }

    public void PlaySoundFX(string pSoundID)
    {
	if (SoundFXManager.Instance != null)
            SoundFXManager.Instance.PlaySoundFX(pSoundID, 0f);
    }
    
    public void UpdateTexture(UITexture pTexture)
    {
        NGUITools.SetActive(gameObject, true);                 

	for (int i = 0; i < IconParticles.Length; i++) {
                      // Writes the shared material, so every renderer using that material shows
                      // the new texture.
                      IconParticles[i].renderer.sharedMaterial.mainTexture = pTexture.mainTexture;
	}
    }

}
