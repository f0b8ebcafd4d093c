/*
 * Draws a full-screen IMGUI window of replay tools: switches and server URLs stored in a shared
 * ReplaySettingsData, buttons that replay the last saved mission, PvP or fight club battle, and
 * buttons that replay a PvP or fight club battle by a typed id. Awake creates the settings data,
 * fetches its container from DataCenter and builds a hidden touch-capture overlay kept across
 * scene loads, which OnEnable and OnDisable show and hide. Each replay-last button closes all
 * dialogs and opens a loading window. In that window's callback it pushes a replay context for a
 * fixed file name, then closes the debug menus through DebugMenuController.PopAll.
 */
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Download;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Mission;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.PVP;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameConfiguration;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using JALVEDOR.UI;
using JALVEDOR.Util;
using log4net;
using log4net.Core;
using UnityEngine;

namespace JALVEDOR.ZenriTia.DebugMenu
{
  public class DebugReplay : MonoBehaviour
  {
    private const int WINDOW_BORDER_X = 50;

    /// <summary>
    /// Shared settings object; the toggles and text fields below write into it directly on every
    /// GUI pass.
    /// </summary>
    private ReplaySettingsData replaySettingsData;
    private DataContainer<ReplaySettingsData> settingsDataContainer;
    private GameObject touchCaptureOverlay;
    /// <summary>
    /// Replay id texts shown in the fields below; their buttons are only enabled while the text
    /// parses as a uint.
    /// </summary>
    private string pvpReplayId = "123456";
    private string fightClubReplayId = "654321";

    private void Awake()
    {
      ReplaySettingsData.Create();
      settingsDataContainer = DataCenter.Instance.GetData<ReplaySettingsData>(ReplaySettingsData.DEBUG_REPLAY);
      replaySettingsData = settingsDataContainer.Data;

      // Created here because OnEnable uses the overlay without a check, and Awake runs before the
      // first OnEnable.
      GameObject overlayPrefab = (GameObject)Resources.Load("Prefabs/Debug/debug_menu_overlay");
      touchCaptureOverlay = (GameObject)GameObject.Instantiate(overlayPrefab);
      touchCaptureOverlay.name = "debug_menu_logging_touch_overlay";
      touchCaptureOverlay.SetActive(false);

      DontDestroyOnLoad( touchCaptureOverlay );
      touchCaptureOverlay.transform.parent = SingletonHolder.PermanentGameObjectParent;
    }

    private void OnGUI()
    {
      // Same layout as the other submenus, with 50 px side margins and 20 px at the top and
      // bottom, e.g. (50, 20, 1180, 680) at 1280x720.
      Rect windowRect = new Rect( WINDOW_BORDER_X, 20.0f,
                                  Screen.width - (2 * WINDOW_BORDER_X), Screen.height - 40 );
      GUI.backgroundColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
      windowRect = GUI.Window( 1, windowRect, DrawWindowCallback, "Debug Logging" );
    }

    private void OnEnable()
    {
      touchCaptureOverlay.SetActive( true );
    }

    private void OnDisable()
    {
      // False once the overlay object has been destroyed, for example at shutdown, so it is only
      // touched while it still exists.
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

      DrawMissionReplayArea();

      GUILayout.Space( 20.0f );

      DrawPVPReplayArea();

      GUILayout.EndVertical();
      GUILayout.EndArea();
    }

    private void DrawMissionReplayArea()
    {
      GUILayout.Label( "M I S S I O N" );

      GUILayout.BeginHorizontal();
      {
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          // The toggle's result is assigned back, so the setting changes on the click itself.
          replaySettingsData.ShouldSaveMissionReplayFile = GUILayout.Toggle( replaySettingsData.ShouldSaveMissionReplayFile, " Save Mission Replay" );

          if (GUILayout.Button( "Replay Last Mission" ))
          {
            // Dialogs are cleared before the loading window opens; the replay context is only
            // pushed later, from the loading window's callback.
            WindowManager.Instance.PopAllDialogs();
            LoadingSection.OpenWindow(() =>
            {
              // Plays the file name MissionBattleManager exposes for mission replays.
              BattleReplayContext battleReplayContext = new BattleReplayContext(MissionBattleManager.MISSION_REPLAY_FILENAME);
              GameContextManager.Instance.PushContext(battleReplayContext);
						  // Runs after the context is pushed, leaving no submenu or main menu open
						  // over the replay, since the main menu was hidden while this submenu was
						  // showing.
						  DebugMenuController.Instance.PopAll();
            });
          }
          GUI.enabled = true;
        }
        GUILayout.EndVertical();
      }
      GUILayout.EndHorizontal();
    }

    private void DrawPVPReplayArea()
    {
      GUILayout.Label( "P V P" );

      GUILayout.BeginHorizontal();
      {
        GUILayout.BeginVertical( GUILayout.Width(Screen.width * 0.5f - WINDOW_BORDER_X) );
        {
          GUILayout.BeginHorizontal();
          // ExpandWidth(false) keeps the label at its text width, so the text field takes the rest
          // of the row.
          GUILayout.Label("Upload Server URL: ", GUILayout.ExpandWidth(false));
          // Edits go straight into the settings object on each pass; no separate apply step exists
          // here.
          replaySettingsData.ReplayUploadServerUrl = GUILayout.TextField(replaySettingsData.ReplayUploadServerUrl);
          GUILayout.EndHorizontal();

          GUILayout.BeginHorizontal();
          GUILayout.Label("Download Server URL: ", GUILayout.ExpandWidth(false));
          replaySettingsData.ReplayDownloadServerUrl = GUILayout.TextField(replaySettingsData.ReplayDownloadServerUrl);
          GUILayout.EndHorizontal();

          replaySettingsData.ShouldSavePvPReplayFile = GUILayout.Toggle( replaySettingsData.ShouldSavePvPReplayFile, " Save PvP Replay" );

          if (GUILayout.Button( "Replay Last PvP" ))
          {
            WindowManager.Instance.PopAllDialogs();
            LoadingSection.OpenWindow(() =>
            {
              BattleReplayContext battleReplayContext = new BattleReplayContext(PVPBattleManager.PVP_REPLAY_FILENAME);
              GameContextManager.Instance.PushContext(battleReplayContext);
              DebugMenuController.Instance.PopAll();
            });
          }

          GUILayout.BeginHorizontal();
          {
            uint defenderJalvedorId24BitMask;
            // Text that fails uint parsing, such as an empty field, a minus sign or a value over
            // 4294967295, greys out the button.
            GUI.enabled = uint.TryParse( pvpReplayId, out defenderJalvedorId24BitMask );
            if ( GUILayout.Button( "Replay PvP Battle: ", GUILayout.ExpandWidth(false) ) )
            {
              // Only reached when the parse above succeeded, because a disabled button never
              // returns true.
              UIUtil.EnterBattleReplay(defenderJalvedorId24BitMask, false);
            }
            // Restored at once so the text field after the button stays editable even when the id
            // is invalid.
            GUI.enabled = true;

            pvpReplayId = GUILayout.TextField( pvpReplayId );
          }
          GUILayout.EndHorizontal();

          replaySettingsData.ShouldSaveFightClubReplayFile = GUILayout.Toggle( replaySettingsData.ShouldSaveFightClubReplayFile, " Save Fight Club Replay" );

          if (GUILayout.Button( "Replay Last Fight Club" ))
          {
            WindowManager.Instance.PopAllDialogs();
            LoadingSection.OpenWindow(() =>
            {
              // Fight club uses its own replay context type and file name, unlike the two battle
              // replays above.
              FightClubReplayContext fcReplayContext = new FightClubReplayContext(FightClubBattleManager.FIGHT_CLUB_REPLAY_FILENAME);
              GameContextManager.Instance.PushContext(fcReplayContext);
              DebugMenuController.Instance.PopAll();
            });
          }

          GUILayout.BeginHorizontal();
          {
            uint defenderJalvedorId24BitMask;
            // The same parse gate as the PvP row, applied to the fight club id text.
            GUI.enabled = uint.TryParse( fightClubReplayId, out defenderJalvedorId24BitMask );
            if ( GUILayout.Button( "Replay FightClub Battle: ", GUILayout.ExpandWidth(false) ) )
            {
              UIUtil.EnterFightClubReplay(defenderJalvedorId24BitMask, false);
            }
            GUI.enabled = true;

            fightClubReplayId = GUILayout.TextField( fightClubReplayId );
          }
          GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
      }
      GUILayout.EndHorizontal();
    }

    private void OnDestroy()
    {
    
    }
  }
}
