/*
 * Shows a hero's current stats next to those of its next tier and lets the player request an
 * upgrade when the level, gold, honor and flame requirements are met. SetupDialog subscribes to
 * change events of the hero list, player and mission containers, then draws everything through
 * SetUI. Each change handler calls SetUI with the one new object and the cached other two. SetUI
 * therefore also refreshes those cached fields and must run in SetupDialog before any event
 * arrives. SetUI drives three steps: current info, the current/next comparison, and the
 * requirement check that sets canUpgrade. OnDestroy unsubscribes and destroys the particle
 * material copies made at setup.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI.Hero;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class HeroUpgradeSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HeroUpgrade";
        private const string PARAM_HERO_INDEX = "__hero_index__";

        public UILabel HeroName;
        public UITexture HeroTexture;

        /// <summary>
        /// The UI fx.
        /// Use this order to match quality value.
        /// </summary>
        [SerializeField]
        private GameObject[] UIFX;
        /// <summary>
        /// Upgrade effects, selected by quality index in OnButtonUpgradeGetClick; their particle
        /// materials are replaced by copies during SetupDialog.
        /// </summary>
        [SerializeField]
        private GameObject[] UpgradeUIFX;

        public UISprite ColoredBacking;
        public UISprite ColoredCorner;
        public UISprite ColoredInfoBacking;
        public UISprite CarrerIcon;

        public UISprite ButtonSprite;

        public HeroUpgradeAttributeDisplay3 StarLabelSet;
        public HeroUpgradeAttributeDisplay3 LevelLabelSet;
        public HeroUpgradeAttributeDisplay3 DamageLabelSet;
        public HeroUpgradeAttributeDisplay3 HealthLabelSet;
        public HeroUpgradeAttributeDisplay3 AttackRateLabelSet;
        public HeroUpgradeAttributeDisplay3 MoveSpeedLabelSet;
        public HeroUpgradeCostDisplay CostLabelSet;

        private DataContainer<PlayerHeroData> playerHeroDataContainer;
        private DataContainer<PlayerData> playerDataContainer;
        private DataContainer<MissionSharedData> missionDataContainer;

        private PlayerHeroData playerHeroData;
        private PlayerData playerData;
        private MissionSharedData missionData;
        private int heroIndex;
        /// <summary>
        /// -1 marks that no pose texture has been loaded yet; afterwards the texture is only
        /// reloaded when the displayed hero data id changes.
        /// </summary>
        private int loadedHeroTextureID = -1;
        /// <summary>
        /// Written by SetRequirements on every refresh and read by OnButtonUpgradeGetClick.
        /// </summary>
        private bool canUpgrade;

        /// <summary>
        /// Material copies created by AlterParticleRenderQueue; this section owns them and destroys
        /// them in OnDestroy.
        /// </summary>
        private List<Material> newParticleMats;

        public static void OpenWindow(int pHeroIndexID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_HERO_INDEX] = pHeroIndexID;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
        }

        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            // This local shadows the heroIndex field; the field is assigned inside SetUI.
            int heroIndex = (int)parameters[PARAM_HERO_INDEX];

            playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.HERO_INFO_LIST");
            playerHeroDataContainer.OnDataChanged += OnHeroMapDataChangleHandler;

            playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            playerDataContainer.OnDataChanged += OnPlayerMapDataChangleHandler;

            missionDataContainer = DataCenter.Instance.GetData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data");
            missionDataContainer.OnDataChanged += OnMissionDataChangeHandler;

            // Must come before any change event, because the handlers reuse the fields that SetUI
            // caches.
            SetUI(playerHeroDataContainer.Data, playerDataContainer.Data, missionDataContainer.Data, heroIndex);
            // The upgrade effects get their own material copies with this render queue, so the
            // shared materials keep their original queue.
            newParticleMats = AlterParticleRenderQueue(UpgradeUIFX, 4100);

            SetTitle();

            // The base setup runs last, after every label and effect has been filled in.
            base.SetupDialog(parameters, onSetupDone);
        }

        /// <summary>
        /// The three handlers pass the changed object and reuse the cached others, so the last
        /// value of each container is always redrawn together.
        /// </summary>
        private void OnHeroMapDataChangleHandler(PlayerHeroData pPlayerHeroData)
        {
            SetUI(pPlayerHeroData, playerData, missionData, heroIndex);
        }

        private void OnPlayerMapDataChangleHandler(PlayerData pPlayerData)
        {
            SetUI(playerHeroData, pPlayerData, missionData, heroIndex);
        }

        private void OnMissionDataChangeHandler(MissionSharedData pMissionData)
        {
            SetUI(playerHeroData, playerData, pMissionData, heroIndex);
        }

        private void SetUI(PlayerHeroData pPlayerHeroData, PlayerData pPlayerData, MissionSharedData pMissionData, int pHeroIndex)
        {
            playerHeroData = pPlayerHeroData;
            playerData = pPlayerData;
            missionData = pMissionData;
            heroIndex = pHeroIndex;

            // The hero's level goes to all three steps; NextId selects the tier shown as the
            // upgrade target, and a null result there is handled in SetResultInformation.
            HeroEntity heroEntity = playerHeroData.GetHeroInfoByID(heroIndex);
            HeroData baseHeroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
            HeroData baseNextHeroData = GameData.Instance.HeroData.GetHeroData(baseHeroData.NextId);

            SetHeroInformation(heroEntity.Lvl, baseHeroData);
            SetResultInformation(heroEntity.Lvl, baseHeroData, baseNextHeroData);
            SetRequirements(heroEntity.Lvl, baseHeroData, playerData, missionData);
        }

        private void SetHeroInformation(int pLevel, HeroData pBaseHeroData)
        {
            // The stats shown are those that HeroData.AtLevel returns for the hero's level, not
            // the raw base entry.
            HeroData currentHeroData = HeroData.AtLevel(pBaseHeroData, pLevel);

            HeroName.text = TextHelper.GetText(pBaseHeroData.NameId);

            // Skipping a reload when the id is unchanged avoids reloading the pose texture on
            // every gold, honor or mission refresh.
            if (currentHeroData.Id != loadedHeroTextureID)
            {
                TextureImageManager.Instance.SetHeroUpgradePose(currentHeroData.Id, HeroTexture);
                loadedHeroTextureID = currentHeroData.Id;
            }

            StarLabelSet.InfoLabel.text = currentHeroData.Star.ToString();
            LevelLabelSet.InfoLabel.text = TextHelper.GetFormattedText(1887, TextHelper.GetDividedText(pLevel, currentHeroData.MaxLvl));

            ColoredBacking.spriteName = UIUtil.getHeroColorBackingSpriteName(currentHeroData.Quality);
            ColoredCorner.spriteName = UIUtil.getHeroColorCornerSpriteName(currentHeroData.Quality);
            CarrerIcon.spriteName = UIUtil.GetHeroCareerSpriteName(currentHeroData.Career);

            DamageLabelSet.InfoLabel.text = currentHeroData.Attack.ToString("N0");
            HealthLabelSet.InfoLabel.text = currentHeroData.HP.ToString("N0");
            AttackRateLabelSet.InfoLabel.text = currentHeroData.AttackSpeed.ToString("N0");
            MoveSpeedLabelSet.InfoLabel.text = currentHeroData.MoveSpeed.ToString("N0");

            // Only the effect whose index equals the quality stays active; for example, quality 2
            // activates UIFX[2] and hides the rest, and a quality at or beyond the array length
            // hides them all.
            for (int i = 0; i < UIFX.Length; i++)
            {
                NGUITools.SetActive(UIFX[i], i == (int)currentHeroData.Quality);
            }
        }

        private void SetResultInformation(int pLevel, HeroData pBaseHeroData, HeroData pBaseNextHeroData)
        {
            HeroData currentHeroData = HeroData.AtLevel(pBaseHeroData, pLevel);

            StarLabelSet.UpgradingLabel.text = currentHeroData.Star.ToString();
            LevelLabelSet.UpgradingLabel.text = TextHelper.GetDividedText(pLevel, currentHeroData.MaxLvl);
            DamageLabelSet.UpgradingLabel.text = currentHeroData.Attack.ToString("N0");
            HealthLabelSet.UpgradingLabel.text = currentHeroData.HP.ToString("N0");
            AttackRateLabelSet.UpgradingLabel.text = currentHeroData.AttackSpeed.ToString("N0");
            MoveSpeedLabelSet.UpgradingLabel.text = currentHeroData.MoveSpeed.ToString("N0");

            // A null next entry means there is no higher tier, so every next-tier label shows "-".
            if (pBaseNextHeroData != null)
            {
                // The next tier is evaluated at the hero's current level, so only the tier changes
                // in the comparison.
                HeroData nextHeroData = HeroData.AtLevel(pBaseNextHeroData, pLevel);

                StarLabelSet.UpgradingNextLabel.text = nextHeroData.Star.ToString();
                LevelLabelSet.UpgradingNextLabel.text = TextHelper.GetDividedText(pLevel, nextHeroData.MaxLvl);
                DamageLabelSet.UpgradingNextLabel.text = nextHeroData.Attack.ToString("N0");
                HealthLabelSet.UpgradingNextLabel.text = nextHeroData.HP.ToString("N0");
                AttackRateLabelSet.UpgradingNextLabel.text = nextHeroData.AttackSpeed.ToString("N0");
                MoveSpeedLabelSet.UpgradingNextLabel.text = nextHeroData.MoveSpeed.ToString("N0");
            }
            else
            {
                StarLabelSet.UpgradingNextLabel.text = "-";
                LevelLabelSet.UpgradingNextLabel.text = "-";
                DamageLabelSet.UpgradingNextLabel.text = "-";
                HealthLabelSet.UpgradingNextLabel.text = "-";
                AttackRateLabelSet.UpgradingNextLabel.text = "-";
                MoveSpeedLabelSet.UpgradingNextLabel.text = "-";
            }

            ColoredInfoBacking.spriteName = UIUtil.getHeroColorInfoBackingSpriteName(currentHeroData.Quality);
        }

        private void SetRequirements(int pLevel, HeroData pHeroData, PlayerData pPlayerData, MissionSharedData pMissionData)
        {
            canUpgrade = true;

            // The level must equal NeedLvl exactly: with NeedLvl 30, level 30 passes but level 31
            // does not.
            bool levelReqMet = pLevel == (int)pHeroData.NeedLvl;
            bool goldReqMet = (int)pHeroData.NeedGold <= pPlayerData.Gold;
            bool honorReqMet = (int)pHeroData.NeedHonor <= pPlayerData.Honor;
            // Flames are the total stars earned in passed missions, as counted by getFlameCount.
            bool flameReqMet = (int)pHeroData.DungeonStar <= getFlameCount(pMissionData);

            CostLabelSet.Set((int)pHeroData.NeedGold, (int)pHeroData.NeedHonor, (int)pHeroData.DungeonStar);
            // Each cost turns red when unmet; the level requirement has no cost label and only
            // affects canUpgrade.
            CostLabelSet.SetColor(goldReqMet ? Color.white : Color.red, honorReqMet ? Color.white : Color.red, flameReqMet ? Color.white : Color.red);

            canUpgrade = levelReqMet && goldReqMet && honorReqMet && flameReqMet;
            // The button's look only mirrors canUpgrade; OnButtonUpgradeGetClick checks canUpgrade
            // itself.
            ButtonSprite.IsGrayscaled = !canUpgrade;
        }

        /// <summary>
        /// Sums the star count of every passed mission with a positive id; for example, passed ids
        /// 0, 3 and 5 with 2 and 3 stars on the last two give 5, because id 0 is skipped.
        /// </summary>
        private int getFlameCount(MissionSharedData pMissionData)
        {
            int result = 0;
            foreach (int dungeonId in pMissionData.GetPassedMissions())
            {
                if (dungeonId > 0)
                {
                    result += pMissionData.GetStarCount(dungeonId);
                }
            }
            return result;
        }

        public void OnButtonUpgradeGetClick()
        {
            // Clicks are ignored while any requirement is unmet.
            if (canUpgrade)
            {
                HeroEntity heroEntity = playerHeroData.GetHeroInfoByID(heroIndex);
                HeroData baseHeroData = GameData.Instance.HeroData.GetHeroData(heroEntity.HeroID);
                // The loop bound is UIFX.Length, so UpgradeUIFX needs at least that many entries;
                // the effect that matches the hero's base quality is the one shown.
                for (int i = 0; i < UIFX.Length; i++)
                {
                    NGUITools.SetActive(UpgradeUIFX[i], i == (int)baseHeroData.Quality);
                }

                // Only the hero index is sent; no gold, honor or flames are subtracted here.
                NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_UPGRADESTAR_HERO", heroIndex);
            }
        }

        private List<Material> AlterParticleRenderQueue(GameObject[] pTargets, int pQueuePosition)
        {
            List<Material> result = new List<Material>();
            List<Renderer> particleRenderers = new List<Renderer>();
            foreach (GameObject target in pTargets)
            {
                // Passing true also collects particle systems on inactive children, since these
                // effects start out hidden.
                ParticleSystem[] particlesToDelay = target.GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem particle in particlesToDelay)
                {
                    if (particle.renderer != null)
                    {
                        particleRenderers.Add(particle.renderer);
                    }
                }
            }

            Material newMat;
            foreach (Renderer renderer in particleRenderers)
            {
                // Each renderer gets a new copy of its shared material, so other objects that use
                // the same material are unaffected by the queue change.
                newMat = new Material(renderer.sharedMaterial);
                newMat.renderQueue = pQueuePosition;

                renderer.material = newMat; // create new material
                result.Add(newMat);
            }

            return result;
        }

        /// <summary>
        /// Expects SetupDialog to have run, because the containers and the material list are only
        /// assigned there.
        /// </summary>
        private void OnDestroy()
        {
            playerHeroDataContainer.OnDataChanged -= OnHeroMapDataChangleHandler;
            playerDataContainer.OnDataChanged -= OnPlayerMapDataChangleHandler;
            missionDataContainer.OnDataChanged -= OnMissionDataChangeHandler;

            for (int i = 0; i < newParticleMats.Count; i++)
            {
                // Materials created with new Material are not freed along with the GameObject, so
                // each copy is destroyed explicitly.
                Destroy(newParticleMats[i]);
            }
        }
    }
}
