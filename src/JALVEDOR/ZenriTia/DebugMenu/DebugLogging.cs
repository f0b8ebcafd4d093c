/*
 * Draws a full-screen IMGUI window of logging switches whose states are written straight into a
 * shared LoggingSettingsData object on each GUI pass. Awake creates that data, fetches its
 * container from DataCenter and builds a touch-capture overlay kept across scene loads; OnEnable
 * and OnDisable show and hide that overlay along with the component. OnGUI opens the window, its
 * callback calls Draw, and Draw stacks three sections one above the other, each split into two
 * half-width columns.
 */
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.Singleton;
using UnityEngine;

namespace JALVEDOR.ZenriTia.DebugMenu
{
  public class DebugLogging : MonoBehaviour
  {
    /// <summary>
    /// Horizontal margin in pixels on each side; the window is the screen width less twice this,
    /// e.g. 1280 - 100 = 1180 pixels wide.
    /// </summary>
    private const int WINDOW_BORDER_X = 50;
    /// <summary>
    /// Settings object the toggles read from and write back to on every GUI pass; taken from the
    /// container in Awake.
    /// </summary>
    private LoggingSettingsData loggingSettingsData;
    private DataContainer<LoggingSettingsData> settingsDataContainer;
    private GameObject touchCaptureOverlay;

    private void Awake()
    {
      LoggingSettingsData.Create();
      settingsDataContainer = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
      loggingSettingsData = settingsDataContainer.Data;

      // The overlay must exist before OnEnable runs, because OnEnable uses it without a check;
      // Awake runs first, and the overlay starts hidden so it only shows while this menu is
      // enabled.
      GameObject overlayPrefab = (GameObject)Resources.Load("Prefabs/Debug/debug_menu_overlay");
      touchCaptureOverlay = (GameObject)GameObject.Instantiate(overlayPrefab);
      touchCaptureOverlay.name = "debug_menu_logging_touch_overlay";
      touchCaptureOverlay.SetActive(false);

      // Kept across scene loads and parented under the shared permanent parent, the same place the
      // controller puts the submenu objects.
      DontDestroyOnLoad( touchCaptureOverlay );
      touchCaptureOverlay.transform.parent = SingletonHolder.PermanentGameObjectParent;
    }

    private void OnGUI()
    {
      // Window sits 50 px from the left and right edges and 20 px from the top and bottom; at
      // 1280x720 it is (50, 20, 1180, 680).
      Rect windowRect = new Rect( WINDOW_BORDER_X, 20.0f,
                                  Screen.width - (2 * WINDOW_BORDER_X), Screen.height - 40 );

      // Opaque black applies to all GUI drawn after this line in the pass.
      GUI.backgroundColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
    
      windowRect = GUI.Window( 1, windowRect, DrawWindowCallback, "Debug Logging" );
    }

    private void OnEnable()
    {
      touchCaptureOverlay.SetActive( true );
    }

    private void OnDisable()
    {
      // Unity's object bool check is false once the overlay has been destroyed, e.g. during
      // teardown, so it is only touched while it still exists.
      if (touchCaptureOverlay)
      {
        touchCaptureOverlay.SetActive( false );
      }
    }

    private void DrawWindowCallback( int windowID )
    {
      Draw();
    }

    protected virtual void Draw()
    {
      Rect windowRect = new Rect( WINDOW_BORDER_X, 20.0f,
                                  Screen.width - (2 * WINDOW_BORDER_X), Screen.height - 40 );

      GUILayout.BeginArea( windowRect );

      GUILayout.BeginVertical();

      GUILayout.Space( 20.0f );

      DrawBattleLoggingArea();

      GUILayout.Space( 20.0f );

      DrawFightClubLoggingArea();

      GUILayout.Space( 20.0f );

      DrawNetworkLoggingArea();

      GUILayout.EndVertical();

      GUILayout.EndArea();
    }

    private void DrawBattleLoggingArea()
    {
      GUILayout.Label( "B A T T L E" );

      GUILayout.BeginHorizontal();
      {
        // Each column is half the screen less one margin, e.g. 640 - 50 = 590 at 1280 wide, so two
        // columns fill the 1180-pixel window.
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          GUILayout.BeginHorizontal();
          {
            // GUILayout.Toggle returns the new state, so assigning it back stores a click in the
            // shared settings object on that same pass.
            loggingSettingsData.ShouldLogMobileUnit = GUILayout.Toggle( loggingSettingsData.ShouldLogMobileUnit, " Log Mobile Units" );
            // When the check reports false, a hint is drawn on the same row as the toggle.
            if (!IsMobileUnitFullLogEnabled())
            {
              GUILayout.Space( 10.0f );
              GUILayout.Label( "(Set LOG_MOBILE_UNIT for full logging)" );
            }
          }
          GUILayout.EndHorizontal();

          loggingSettingsData.ShouldLogSkillRealTime = GUILayout.Toggle( loggingSettingsData.ShouldLogSkillRealTime, " Log Hero Skills" );
          loggingSettingsData.ShouldLogTalentRealTime = GUILayout.Toggle( loggingSettingsData.ShouldLogTalentRealTime, " Log Hero Talents" );
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          loggingSettingsData.ShouldLogGarrisonRealTime = GUILayout.Toggle( loggingSettingsData.ShouldLogGarrisonRealTime, " Log Garrisons" );
          loggingSettingsData.ShouldLogBackUp = GUILayout.Toggle( loggingSettingsData.ShouldLogBackUp, " Log Backups" );
        }
        GUILayout.EndVertical();
      }
      GUILayout.EndHorizontal();
    }

    private void DrawFightClubLoggingArea()
    {
      GUILayout.Label( "F I G H T  C L U B" );

      GUILayout.BeginHorizontal();
      {
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          loggingSettingsData.ShouldLogFightClubSetup = GUILayout.Toggle( loggingSettingsData.ShouldLogFightClubSetup, " Log Fight Club Setup" );
        }
        GUILayout.EndVertical();

        // Empty right column; the left one still takes its fixed half width, matching the battle
        // section's layout.
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {

        }
        GUILayout.EndVertical();
      }
      GUILayout.EndHorizontal();
    }

    private void DrawNetworkLoggingArea()
    {
      GUILayout.Label( "N E T W O R K" );

      GUILayout.BeginHorizontal();
      {
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          loggingSettingsData.ShouldLogWeakConnection = GUILayout.Toggle( loggingSettingsData.ShouldLogWeakConnection, " Log Weak Connection" );
        }
        GUILayout.EndVertical();

        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {

        }
        GUILayout.EndVertical();
      }
      GUILayout.EndHorizontal();
    }

    private bool IsMobileUnitFullLogEnabled()
    {
      bool shouldReturn = false;

      return shouldReturn;
    }

    private void OnDestroy()
    {
    
    }
  }
}
