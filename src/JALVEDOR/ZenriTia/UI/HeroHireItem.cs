/*
 * Shows one hero on the hire screen and plays a reveal that depends on the hero's quality.
 * UpdateUI starts an asynchronous pose-texture load through TextureImageManager. Its
 * OnUpdatedTextureLoad callback looks up the quality, hands the texture to the nested
 * HireFXManager and picks the matching reveal sound. Callers can poll hasLoadedTexture to learn
 * when that callback has run, call StartUIFX to activate the item and play the sound, and call
 * StopUIFXs to tear the effects down. HireFXManager owns two material copies shared by all three
 * effect sets; they are created on the first UpdateUI and destroyed in OnDestroy.
 */
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Utils;
using JALVEDOR.NC;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class HeroHireItem : MonoBehaviour
    {
        private const string GREEN_HIRE_SOUNDFX = "UI_SFX_Hire_Reveal_Green";
        private const string BLUE_HIRE_SOUNDFX = "UI_SFX_Hire_Reveal_Blue";
        private const string PURPLE_HIRE_SOUNDFX = "UI_SFX_Hire_Reveal_Purple";

        public UITexture HeroTexture;

        [SerializeField]
        private HireFXManager hireFXManager = null;

        [HideInInspector]
        public bool hasLoadedTexture = false;
        /// <summary>
        /// Set by Init on the first UpdateUI call, so the material copies are made only once per
        /// component.
        /// </summary>
        private bool hasInit = false;
        private string revealSound;
        private bool willShow = false;

        private int heroTypeId;

        /// <summary>
        /// Clears hasLoadedTexture before requesting the pose, so a true left over from an earlier
        /// hero cannot signal readiness; the flag becomes true again only inside
        /// OnUpdatedTextureLoad.
        /// </summary>
        public void UpdateUI(HeroEntity pEntity)
        {
            if (!hasInit)
            {
                Init();
            }

            this.heroTypeId = pEntity.HeroID;

            hasLoadedTexture = false;
            TextureImageManager.Instance.SetHeroHirePose(pEntity.HeroID, HeroTexture, OnUpdatedTextureLoad);
        }

        /// <summary>
        /// Same flow as the HeroEntity overload, for callers that hold only the hero id.
        /// </summary>
        public void UpdateUI(int pId)
        {
            if (!hasInit)
            {
                Init();
            }

            this.heroTypeId = pId;

            hasLoadedTexture = false;
            TextureImageManager.Instance.SetHeroHirePose(pId, HeroTexture, OnUpdatedTextureLoad);
        }

        private void Init()
        {
            hireFXManager.Init();
            hasInit = true;
        }

        /// <summary>
        /// Runs once the texture for pHeroId has been applied to pTarget. Quality is read from
        /// GameData rather than the entity, so both UpdateUI overloads behave alike. A quality
        /// other than Green, Blue or Purple leaves revealSound at its previous value.
        /// </summary>
        private void OnUpdatedTextureLoad(int pHeroId, UITexture pTarget)
        {
            HeroQuality quality = GameData.Instance.HeroData.GetHeroData(pHeroId).Quality;
            hireFXManager.Set(pTarget, quality);
            switch (quality)
            {
                case HeroQuality.Green:
                    revealSound = GREEN_HIRE_SOUNDFX;
                    break;
                case HeroQuality.Blue:
                    revealSound = BLUE_HIRE_SOUNDFX;
                    break;
                case HeroQuality.Purple:
                    revealSound = PURPLE_HIRE_SOUNDFX;
                    break;
            }
            hasLoadedTexture = true;
        }

        /// <summary>
        /// Stored for StopUIFXs, which uses it to decide whether the item stays active after the
        /// effects are reset.
        /// </summary>
        public void WillShow(bool pWillShow)
        {
            willShow = pWillShow;
        }

        /// <summary>
        /// Reads heroTypeId and revealSound as left by the latest UpdateUI and its load callback.
        /// </summary>
        public void StartUIFX()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REVEALED", heroTypeId);
            gameObject.SetActive(true);
            PlaySoundFX(revealSound);
        }

        /// <summary>
        /// Undoes what Set and the reveal changed: hides the particle roots, re-activates the hero
        /// texture that Set hid, removes its TweenScale and restores its scale to one.
        /// </summary>
        public void StopUIFXs()
        {
            hireFXManager.Reset();
            NGUITools.SetActive(gameObject, willShow);
            NGUITools.SetActive(HeroTexture.gameObject, true);
            Destroy(HeroTexture.gameObject.GetComponent<TweenScale>());
            HeroTexture.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Skips playback when no SoundFXManager instance exists.
        /// </summary>
        private void PlaySoundFX(string pSoundID)
        {
            if (SoundFXManager.Instance != null)
            {
                SoundFXManager.Instance.PlaySoundFX(pSoundID, 0f);
            }
        }

        /// <summary>
        /// Releases the material copies made in HireFXManager.Init.
        /// </summary>
        private void OnDestroy()
        {
            hireFXManager.Dispose();
        }

        /// <summary>
        /// Holds one effect set per quality and two runtime materials shared across them; the hero
        /// texture is written into those materials, so whichever set is shown draws the current
        /// hero.
        /// </summary>
        [Serializable]
        private class HireFXManager
        {
            [SerializeField]
            private HireFXGreen GreenFX = null;
            [SerializeField]
            private HireFX BlueFX = null;
            [SerializeField]
            private HireFX PurpleFX = null;

            [SerializeField]
            private Material FXMaterial = null;
            [SerializeField]
            private Material FXAdditiveMaterial = null;

            private Material fxMaterial;
            private Material fxAdditiveMaterial;

            public void Init()
            {
                // Copies the inspector materials so that setting mainTexture later does not alter
                // the source material assets.
                fxMaterial = new Material(FXMaterial);
                fxAdditiveMaterial = new Material(FXAdditiveMaterial);

                GreenFX.Init(fxMaterial, fxAdditiveMaterial);
                BlueFX.Init(fxMaterial, fxAdditiveMaterial);
                PurpleFX.Init(fxMaterial, fxAdditiveMaterial);
            }

            /// <summary>
            /// Resets every set first so that only one quality's root is active, then shows that
            /// set and hides the plain texture so the particles take its place.
            /// </summary>
            public void Set(UITexture pTexture, HeroQuality pQuality)
            {
                Reset();

                fxMaterial.mainTexture = pTexture.mainTexture;
                fxAdditiveMaterial.mainTexture = pTexture.mainTexture;
                switch (pQuality)
                {
                    case HeroQuality.Green:
                        GreenFX.Show(); break;
                    case HeroQuality.Blue:
                        BlueFX.Show(); break;
                    case HeroQuality.Purple:
                        PurpleFX.Show(); break;
                }
                NGUITools.SetActive(pTexture.gameObject, false);
            }

            public void Reset()
            {
                GreenFX.Reset();
                BlueFX.Reset();
                PurpleFX.Reset();
            }

            public void Dispose()
            {
                MonoBehaviour.Destroy(fxMaterial);
                MonoBehaviour.Destroy(fxAdditiveMaterial);
            }
        }

        /// <summary>
        /// One quality's effect: a root object toggled by Show and Reset, plus two icons, each with
        /// a normal and an additive particle system.
        /// </summary>
        [Serializable]
        private class HireFX
        {
            [SerializeField]
            private GameObject root = null;
            [SerializeField]
            private FXIcon icon = null;
            [SerializeField]
            private FXIcon icon2 = null;

            /// <summary>
            /// Assigns sharedMaterial so every icon renders the manager's copies and follows their
            /// mainTexture.
            /// </summary>
            public virtual void Init(Material pFXMaterial, Material pFXAdditiveMaterial)
            {
                icon.IconParticle.renderer.sharedMaterial = pFXMaterial;
                icon.IconAdditiveParticle.renderer.sharedMaterial = pFXAdditiveMaterial;

                icon2.IconParticle.renderer.sharedMaterial = pFXMaterial;
                icon2.IconAdditiveParticle.renderer.sharedMaterial = pFXAdditiveMaterial;
            }

            public void Show()
            {
                NGUITools.SetActive(root, true);
            }

            public virtual void Reset()
            {
                ResetIcon(icon);
                ResetIcon(icon2);

                NGUITools.SetActive(root, false);
            }

            /// <summary>
            /// Stop halts emission and Clear removes particles already alive, so a later reveal
            /// starts empty.
            /// </summary>
            private void ResetIcon(FXIcon pIcon)
            {
                pIcon.IconParticle.Stop();
                pIcon.IconAdditiveParticle.Stop();
                pIcon.IconParticle.Clear();
                pIcon.IconAdditiveParticle.Clear();
            }
        }

        /// <summary>
        /// The green set adds an extra additive particle system, which is set up and reset before
        /// the base icons.
        /// </summary>
        [Serializable]
        private class HireFXGreen : HireFX
        {
            [SerializeField]
            private ParticleSystem extraIcon = null;

            public override void Init(Material pFXMaterial, Material pFXAdditiveMaterial)
            {
                extraIcon.renderer.sharedMaterial = pFXAdditiveMaterial;
                base.Init(pFXMaterial, pFXAdditiveMaterial);
            }

            public override void Reset()
            {
                extraIcon.Stop();
                extraIcon.Clear();
                base.Reset();
            }
        }

        [Serializable]
        private class FXIcon
        {
            [SerializeField]
            public ParticleSystem IconParticle = null;
            [SerializeField]
            public ParticleSystem IconAdditiveParticle = null;
        }
    }
}
