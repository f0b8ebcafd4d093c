/*
 * Draws a draggable IMGUI window of one-off debug actions: building a first-person camera rig,
 * resetting or skipping the tutorial, attacking a player base by id, and reading listener lists
 * from the data, notification and MonoBehaviour utility registries. Awake restores the last attack
 * id from PlayerPrefs; OnGUI opens the window each frame, and its callback runs Draw and then
 * makes the whole window a drag handle.
 */
using UnityEngine;

using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Context;

using JALVEDOR.DC;
using JALVEDOR.Rand;
using JALVEDOR.GameConfiguration;
using JALVEDOR.GameContext;
using JALVEDOR.Util;
using JALVEDOR.NC;
using log4net;
using log4net.Core;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.DebugMenu
{
  public class DebugMenu2 : MonoBehaviour
  {
    /// <summary>
    /// PlayerPrefs key under which the attack id text is saved when Attack ID is pressed and read
    /// back in Awake.
    /// </summary>
    public const string PREFKEY_DEBUGMENU2_ATTACKID = "PREFKEY_DEBUGMENU2_ATTACKID";

    // Data
    private string attackId = "44";

    /// <summary>
    /// Public field so the window position survives between frames: OnGUI stores the rect
    /// GUI.Window returns after a drag.
    /// </summary>
    public Rect windowRect = new Rect( 200f, 20f, 250f, 350f );

    private void Awake()
    {
      if (PlayerPrefs.HasKey( PREFKEY_DEBUGMENU2_ATTACKID ))
      {
        attackId = PlayerPrefs.GetString( PREFKEY_DEBUGMENU2_ATTACKID );
      }
    }

    private void OnGUI()
    {
      windowRect = GUI.Window( 1, windowRect, DrawWindowCallback, "Debug" );
    }

    private void DrawWindowCallback( int windowID )
    {
      Draw();

      // A rect far larger than the window makes every point of it a drag handle; it comes after
      // Draw so the buttons drawn earlier get their clicks first.
      GUI.DragWindow( new Rect(0f, 0f, 10000f, 10000f) );
    }

    /// <summary>
    /// Override this to draw!
    /// </summary>
    protected virtual void Draw()
    {
      GUILayout.BeginVertical();

      if ( GUILayout.Button( "FP Cam" ) )
      {
        // Builds a rig in which MouseLook on the root yaws with mouse X and MouseLook on the child
        // camera, one unit above, pitches with mouse Y.
        GameObject player = new GameObject( "player" );
      
        GameObject head = new GameObject( "playerHead" );
        head.transform.parent = player.transform;
        // Set in world space after parenting; the new root sits at the origin, so this is also one
        // unit up in local space.
        head.transform.position = Vector3.up;
        head.AddComponent<Camera>();

        MouseLook mouseLookX = player.AddComponent<MouseLook>();
        mouseLookX.axes = MouseLook.RotationAxes.MouseX;

        MouseLook mouseLookY = head.AddComponent<MouseLook>();
        mouseLookY.axes = MouseLook.RotationAxes.MouseY;

        player.AddComponent<PlayerController>();
      }

      GUILayout.Space( 10.0f );


      if (GUILayout.Button( "Reset Tutorial" ))
      {
        MSG_REQUEST_UPDATEGUIDE msg = MsgFactory.Create<MSG_REQUEST_UPDATEGUIDE>();
        msg.UserId = ZenriTia.Authentication.AuthManager.Instance.JalvedorId;
        // Sends guide value 0 for the signed-in user's id.
        msg.Guide = 0;
        ZenriTiaServerConnection.Instance.SendMessage( (BaseRequestMsg)msg );
      }

      GUILayout.Space( 10.0f );


      if (GUILayout.Button( "Skip Tutorial" ))
      {
        NotificationCenter.Instance.Notify( NC.Manager.Tutorial.TUTORIAL_SKIP_ALL );
      }
      
      GUILayout.Space( 10.0f );

      IGameContext currentContext = GameContextManager.Instance.GetCurrentContext<IGameContext>();
      // The attack row is only drawn while the current context is a GameSceneContext.
      if (currentContext is GameSceneContext)
      {
        GameSceneContext gameSceneContext = currentContext as GameSceneContext;

        GUILayout.BeginHorizontal();
        {
          long defenderJalvedorId24BitMask;
          // Text that does not parse as a long greys out the button; GUI.enabled is set back to
          // true right after it so the text field stays editable.
          GUI.enabled = long.TryParse( attackId, out defenderJalvedorId24BitMask );
          if ( GUILayout.Button( "Attack ID" ) )
          {
            // Saved only when the attack is requested, so an id that is edited but never used is
            // not kept.
            PlayerPrefs.SetString( PREFKEY_DEBUGMENU2_ATTACKID, attackId );

            NotificationCenter.Instance.Notify<long, System.Action>( PlayerViewContext.REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE, defenderJalvedorId24BitMask, null );
          }
          GUI.enabled = true;

          attackId = GUILayout.TextField( attackId );
        }
        GUILayout.EndHorizontal();
      }

      GUILayout.Space( 10.0f );

      if ( GUILayout.Button( "Preload Buildings/Heroes/Soldiers" ) )
      {
        
      }


      GUILayout.Space( 10.0f );

      if ( GUILayout.Button( "Print shared data listeners" ) )
      {
        string dataListeners = DataCenter.Instance.GetAllListeners();
      }

      GUILayout.Space( 10.0f );

      if ( GUILayout.Button( "Print notification listeners" ) )
      {
        string notificationListeners = NotificationCenter.Instance.GetAllListeners();
      }

      GUILayout.Space( 10.0f );

      if ( GUILayout.Button( "Print MonoBehaviourUtility listeners" ) )
      {
        string delegateListeners = MonoBehaviourUtility.Instance.GetAllDelegatesListText();
      }

      GUILayout.EndVertical();
    }
  }
}
