/*
 * Shows an IMGUI debug window that edits the shared battle settings object in place and sends kill
 * and destroy notifications through the notification center. Awake creates the settings data,
 * fetches its container from DataCenter and keeps the Data object, then builds a hidden overlay
 * from a Resources prefab that persists across scene loads. OnEnable and OnDisable show and hide
 * that overlay along with the component, so the overlay must already exist from Awake. Each OnGUI
 * pass draws the window, whose callback lays out the invincibility, destruction and other-settings
 * sections in that order, with toggles and text fields writing straight back to the shared data
 * every frame.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using UnityEngine;

namespace JALVEDOR.ZenriTia.DebugMenu
{
    public class DebugBattleSettings : MonoBehaviour
    {
        /// <summary>
        /// Kept so the draw methods can read and write settings fields directly each frame without
        /// fetching from the container again.
        /// </summary>
        private BattleSettingsData settingsData;
        private DataContainer<BattleSettingsData> settingsDataContainer;

        private GameObject touchCaptureOverlay;

        #region UnityFunctions

        private void Awake()
        {
            // Runs before the DataCenter lookup so the settings entry can be fetched on the next
            // line.
            BattleSettingsData.Create();
            settingsDataContainer = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            settingsData = settingsDataContainer.Data;

            // The overlay is instantiated once per component and starts inactive; OnEnable
            // switches it on.
            GameObject overlayPrefab = Resources.Load("Prefabs/Debug/debug_menu_overlay") as GameObject;
            touchCaptureOverlay = Instantiate(overlayPrefab) as GameObject;
            touchCaptureOverlay.name = "debug_menu_battle_settings_touch_overlay";
            touchCaptureOverlay.SetActive(false);
            
            // DontDestroyOnLoad keeps the overlay across scene changes, and it is then moved under
            // the permanent parent object.
            DontDestroyOnLoad(touchCaptureOverlay);
            
            touchCaptureOverlay.transform.parent = SingletonHolder.PermanentGameObjectParent;
        }

        private void OnGUI()
        {
            // Leaves a 50-pixel margin left and right and 20 top and bottom; on a 1920x1080 screen
            // this is a 1820x1040 rect at (50, 20).
            Rect debugRect = new Rect(50, 20, Screen.width - 100, Screen.height - 40);
            // Opaque black background for the window and the controls drawn in this pass.
            GUI.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            // The returned rect only goes into a local, so the window is placed at the same spot
            // on every frame.
            debugRect = GUI.Window(1, debugRect, DrawWindowCallback, "Debug Battle Settings");
        }

        private void OnEnable()
        {
            touchCaptureOverlay.SetActive(true);
        }

        private void OnDisable()
        {
            // Checked because OnDisable can also run during teardown, when the overlay may already
            // be destroyed; Unity's bool conversion reports a destroyed object as false.
            if (touchCaptureOverlay)
            {
                touchCaptureOverlay.SetActive(false);
            }
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
        }

        /// <summary>
        /// Virtual so a subclass can replace the layout. The area reuses the window rect but is
        /// measured from the window's own top-left corner.
        /// </summary>
        protected virtual void Draw()
        {
            Rect debugRect = new Rect(50, 20, Screen.width - 100, Screen.height - 40);
            GUILayout.BeginArea(debugRect);
            GUILayout.BeginVertical();
            
            GUILayout.Space(20);
            DrawInvincibilityArea();
            GUILayout.Space(20);
            DrawDestructionArea();
            GUILayout.Space(20);
            DrawOtherSettingsArea();
            
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        #endregion

        #region MessyDrawFunctions

        private void DrawDestructionArea()
        {
            GUILayout.Label("D E S T R U C T I O N");
            GUILayout.BeginHorizontal();
            
            DrawDefenseDestructionArea();
            DrawAttackDestructionArea();

            GUILayout.EndHorizontal();
        }

        private void DrawDefenseDestructionArea()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Win Battle");
            // Each button only posts a notification name, and listeners elsewhere act on it, so
            // these strings must match the listeners' names exactly.
            if (GUILayout.Button("Kill Defending Soldiers", GUILayout.Width(200)))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS");
            }
            if (GUILayout.Button("Kill Defending Heros", GUILayout.Width(200)))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS");
            }
            if (GUILayout.Button("Destroy Buildings", GUILayout.Width(200)))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS");
            }
            GUILayout.EndVertical();
        }

        private void DrawAttackDestructionArea()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Lose Battle");
            if (GUILayout.Button("Kill Attacking Soldiers", GUILayout.Width(200)))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS");
            }
            if (GUILayout.Button("Kill Attacking Heros", GUILayout.Width(200)))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS");
            }
            GUILayout.EndVertical();
        }

        private void DrawOtherSettingsArea()
        {
            GUILayout.Label("O T H E R   S E T T I N G S");
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();
            // Toggle returns the possibly flipped value each frame, and it is written back
            // straight away.
            settingsData.DoUnitsRetaliate = GUILayout.Toggle(settingsData.DoUnitsRetaliate, " Units Retaliate");

            GUILayout.BeginHorizontal(GUILayout.Width(200));
            GUILayout.Label("Wall Cost Cap");
            int wallCostCap;
            // The field text is rebuilt from the stored value every frame and stored again only
            // when it parses as an int, so typing "12a" or clearing the field leaves the old
            // number showing. Negative numbers such as "-5" parse and are stored.
            if (int.TryParse(GUILayout.TextField(settingsData.WallCostCapInTiles.ToString(), GUILayout.Width(100)), out wallCostCap))
            {
                settingsData.WallCostCapInTiles = wallCostCap;
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal(GUILayout.Width(200));
            GUILayout.Label("Hero Priority Target Range");
            int heroPriorityTargetRange;
            // Same parse-or-keep rule as the wall cost cap field above.
            if (int.TryParse(GUILayout.TextField(settingsData.HeroPriorityTargetRange.ToString(), GUILayout.Width(100)), out heroPriorityTargetRange))
            {
                settingsData.HeroPriorityTargetRange = heroPriorityTargetRange;
            }
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
        }

        private bool IsMobileUnitFullLogEnabled()
        {
            bool isEnabled = false;

            return isEnabled;
        }

        private void DrawInvincibilityArea()
        {
            GUILayout.Label("I N V I N C I B I L I T Y");
            GUILayout.BeginHorizontal();
            DrawAttackersInvincibilityArea();
            DrawDefendersInvincibilityArea();
            GUILayout.EndHorizontal();
        }

        private void DrawAttackersInvincibilityArea()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Attackers");
            // Each toggle writes its flag back to the shared settings in the same frame it is
            // clicked.
            settingsData.IsAttackingHeroInvincible = GUILayout.Toggle(settingsData.IsAttackingHeroInvincible, " Heros");
            settingsData.IsAttackingSoldierInvincible = GUILayout.Toggle(settingsData.IsAttackingSoldierInvincible, " Soldiers");
            GUILayout.EndVertical ();
        }

        private void DrawDefendersInvincibilityArea()
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Defenders");
            settingsData.IsDefendingHeroInvincible = GUILayout.Toggle(settingsData.IsDefendingHeroInvincible, " Heros");
            settingsData.IsDefendingSoldierInvincible = GUILayout.Toggle(settingsData.IsDefendingSoldierInvincible, " Soldiers");
            settingsData.IsDefendingBuildingInvincible = GUILayout.Toggle(settingsData.IsDefendingBuildingInvincible, " Buildings");
            GUILayout.EndVertical();
        }
        #endregion
        
        private void OnDestroy()
        {
        }
   }
}
