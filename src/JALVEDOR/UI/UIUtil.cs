using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.UI
{
    /// <summary>
    /// Helpers the screens share: showing and hiding, list items, time strings, the gem prices of
    /// resources and waiting time, and the player's current resources. The parts that read the game
    /// data are in UIUtil.Data.cs, replay entry in UIUtil.Replay.cs.
    /// </summary>
    public static partial class UIUtil
    {
        /// <summary>
        /// Gold or mana per gem step, after the PvP gold price in BattleMenu.CheckIfPlayerCanAttack:
        /// amount / 2000 * 1.5, plus one gem.
        /// </summary>
        private const float RESOURCE_PER_GEM_STEP = 2000f;
        private const float GEMS_PER_RESOURCE_STEP = 1.5f;

        /// <summary>
        /// Waiting time to gems: points (seconds, gems) with straight lines between them; a minute is
        /// 1 gem, an hour 20, a day 260, a week 1000. Beyond a week the last slope goes on.
        /// </summary>
        private static readonly int[] TIME_POINTS = { 60, 3600, 86400, 604800 };
        private static readonly int[] TIME_GEMS = { 1, 20, 260, 1000 };

        /// <summary>
        /// Army waiting time is half the price of building time (at least one gem while time is left).
        /// </summary>
        private const int SOLDIER_TIME_DIVISOR = 2;

        public static void SetActive(GameObject pObject, bool pActive)
        {
            if (pObject != null)
            {
                NGUITools.SetActive(pObject, pActive);
            }
        }

        /// <summary>
        /// A disabled button takes no clicks and is drawn greyed: its UIButton (if any) is disabled,
        /// else its collider.
        /// </summary>
        public static void SetButtonEnabled(GameObject pButton, bool pEnabled)
        {
            if (pButton == null)
            {
                return;
            }
            UIButton button = pButton.GetComponent<UIButton>();
            if (button != null)
            {
                button.isEnabled = pEnabled;
                return;
            }
            Collider collider = pButton.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = pEnabled;
            }
            UIWidget widget = pButton.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = pEnabled ? Color.white : Color.grey;
            }
        }

        public static void SetButtonEnabled(Component pButton, bool pEnabled)
        {
            if (pButton != null)
            {
                SetButtonEnabled(pButton.gameObject, pEnabled);
            }
        }

        /// <summary>
        /// The item at pIndex, made from pPrefab under pRoot and added to the list when the list is
        /// shorter.
        /// </summary>
        public static T GetItem<T>(List<T> pList, int pIndex, GameObject pRoot, GameObject pPrefab) where T : Component
        {
            while (pList.Count <= pIndex)
            {
                GameObject itemObject = NGUITools.AddChild(pRoot, pPrefab);
                T item = itemObject.GetComponent<T>();
                if (item == null)
                {
                    item = itemObject.AddComponent<T>();
                }
                pList.Add(item);
            }
            T existing = pList[pIndex];
            SetActive(existing.gameObject, true);
            return existing;
        }

        /// <summary>
        /// Destroys the items past the first pCount and drops them from the list.
        /// </summary>
        public static void TrimList<T>(List<T> pList, int pCount) where T : Component
        {
            if (pCount < 0)
            {
                pCount = 0;
            }
            for (int i = pList.Count - 1; i >= pCount; i--)
            {
                if (pList[i] != null)
                {
                    NGUITools.Destroy(pList[i].gameObject);
                }
                pList.RemoveAt(i);
            }
        }

        /// <summary>
        /// The top object of the hierarchy the given object is in (the UI root of a window scene).
        /// </summary>
        public static GameObject FindRootObject(GameObject pObject)
        {
            if (pObject == null)
            {
                return null;
            }
            return pObject.transform.root.gameObject;
        }

        /// <summary>
        /// Widens the panel's clip region to the screen width in UI units, keeping its height.
        /// </summary>
        public static void AdjustPanelClipToScreenWidth(UIPanel pPanel)
        {
            if (pPanel == null)
            {
                return;
            }
            UIRoot root = NGUITools.FindInParents<UIRoot>(pPanel.gameObject);
            float pixelSize = (root != null) ? root.pixelSizeAdjustment : 1f;
            Vector4 clip = pPanel.baseClipRegion;
            clip.z = Screen.width * pixelSize;
            pPanel.baseClipRegion = clip;
        }

        /// <summary>
        /// Gives every particle renderer under the objects copies of its materials drawn at pRenderQueue;
        /// the copies are returned so the caller can destroy them.
        /// </summary>
        public static List<Material> AlterParticleRenderQueue(GameObject[] pObjects, int pRenderQueue)
        {
            List<Material> materials = new List<Material>();
            foreach (GameObject particleObject in pObjects)
            {
                if (particleObject == null)
                {
                    continue;
                }
                foreach (Renderer renderer in particleObject.GetComponentsInChildren<Renderer>(true))
                {
                    Material[] shared = renderer.sharedMaterials;
                    Material[] altered = new Material[shared.Length];
                    for (int i = 0; i < shared.Length; i++)
                    {
                        altered[i] = (shared[i] != null) ? new Material(shared[i]) : new Material(Shader.Find("Particles/Additive"));
                        altered[i].renderQueue = pRenderQueue;
                        materials.Add(altered[i]);
                    }
                    renderer.sharedMaterials = altered;
                }
            }
            return materials;
        }

        /// <summary>
        /// Seconds as its two largest units: "1d 2h", "3h 5m", "4m 10s", "25s". Zero or less is "0s".
        /// </summary>
        public static string GetTimeString(int pSeconds)
        {
            if (pSeconds <= 0)
            {
                return "0s";
            }
            int days = pSeconds / 86400;
            int hours = (pSeconds / 3600) % 24;
            int minutes = (pSeconds / 60) % 60;
            int seconds = pSeconds % 60;
            if (days > 0)
            {
                return (hours > 0) ? days + "d " + hours + "h" : days + "d";
            }
            if (hours > 0)
            {
                return (minutes > 0) ? hours + "h " + minutes + "m" : hours + "h";
            }
            if (minutes > 0)
            {
                return (seconds > 0) ? minutes + "m " + seconds + "s" : minutes + "m";
            }
            return seconds + "s";
        }

        /// <summary>
        /// Gems for an amount of gold or mana (both at one rate): amount / 2000 * 1.5 + 1, none for
        /// nothing.
        /// </summary>
        public static int ConvertResourceToGems(int pAmount, BuildingUpgradeCost.CurrencyType pType)
        {
            if (pAmount <= 0)
            {
                return 0;
            }
            if (pType == BuildingUpgradeCost.CurrencyType.Point)
            {
                return pAmount;
            }
            return (int)(pAmount / RESOURCE_PER_GEM_STEP * GEMS_PER_RESOURCE_STEP) + 1;
        }

        /// <summary>
        /// Gems to finish a building (or upgrade) now: see TIME_POINTS; none when no time is left.
        /// </summary>
        public static int ConvertBuildingTimeToGems(int pSeconds)
        {
            if (pSeconds <= 0)
            {
                return 0;
            }
            if (pSeconds <= TIME_POINTS[0])
            {
                return TIME_GEMS[0];
            }
            int last = TIME_POINTS.Length - 1;
            for (int i = 1; i <= last; i++)
            {
                if (pSeconds <= TIME_POINTS[i] || i == last)
                {
                    float slope = (float)(TIME_GEMS[i] - TIME_GEMS[i - 1]) / (TIME_POINTS[i] - TIME_POINTS[i - 1]);
                    return Mathf.CeilToInt(TIME_GEMS[i - 1] + slope * (pSeconds - TIME_POINTS[i - 1]));
                }
            }
            return TIME_GEMS[last];
        }

        public static int ConvertSoldierTimeToGems(int pSeconds)
        {
            if (pSeconds <= 0)
            {
                return 0;
            }
            return Mathf.Max(1, ConvertBuildingTimeToGems(pSeconds) / SOLDIER_TIME_DIVISOR);
        }

        /// <summary>
        /// Flames shown for a battle: the stars earned, 0 to 3.
        /// </summary>
        public static int GetFlameCount(int pStarsEarned)
        {
            return Mathf.Clamp(pStarsEarned, 0, 3);
        }

        private static PlayerData GetPlayerData()
        {
            DataContainer<PlayerData> container = DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID);
            return (container != null) ? container.Data : null;
        }

        public static int getPlayerGold()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.Gold : 0;
        }

        public static int getPlayerGoldMaxStorage()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.MaxGold : 0;
        }

        public static int getPlayerMana()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.Mana : 0;
        }

        public static int getPlayerManaMaxStorage()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.MaxMana : 0;
        }

        public static int getPlayerGems()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.Gems : 0;
        }

        public static int getPlayerShards()
        {
            PlayerData data = GetPlayerData();
            return (data != null) ? data.Shards : 0;
        }

        /// <summary>
        /// Sprite names of hero quality frames: hero_quality_green, hero_quality_corner_blue, ...
        /// </summary>
        public static string getHeroColorBackingSpriteName(HeroQuality pQuality)
        {
            return "hero_quality_" + pQuality.ToString().ToLowerInvariant();
        }

        public static string getHeroColorCornerSpriteName(HeroQuality pQuality)
        {
            return "hero_quality_corner_" + pQuality.ToString().ToLowerInvariant();
        }

        public static string getHeroColorInfoBackingSpriteName(HeroQuality pQuality)
        {
            return "hero_quality_info_" + pQuality.ToString().ToLowerInvariant();
        }

        public static string GetHeroCareerSpriteName(int pCareer)
        {
            return "icon_career_" + pCareer;
        }
    }
}
