/*
 * Runs the debug menu system: a main menu window of buttons plus a stack of submenus, each a
 * hidden persistent GameObject carrying one menu component. Awake registers the singleton, builds
 * a touch-capture overlay and creates all five submenu objects inactive. Update toggles the main
 * menu on a four-finger touch or F1. Pressing a button pushes its submenu, which hides the current
 * top and the main menu; popping reactivates the submenu below or, when none is left, the main
 * menu. isShowingMenus and the overlay's active state are set together through ShowMainMenu.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Rand;
using JALVEDOR.Singleton;
using JALVEDOR.UI;
using UnityEngine;
using UnityEngine.UI;

namespace JALVEDOR.ZenriTia.DebugMenu
{
  public class DebugMenuController : MonoBehaviour
  {
    public enum MenuType
    {
      DebugMenu2,
      BattleTarget,
      BattleSettings,
      DebugLogging,
      ReplaySettings,
    }

    /// <summary>
    /// Edge flag for the open gesture, so holding F1 or four fingers toggles once per press rather
    /// than every frame.
    /// </summary>
    private bool isButtonPressed = false;
    private bool isShowingMenus = false;
    public GameObject touchCaptureOverlay = null;

    /// <summary>
    /// Set in Awake; submenus call PopAll through it, so the last DebugMenuController to wake is
    /// the one they reach.
    /// </summary>
    public static DebugMenuController Instance { get; private set; }

    /// <summary>
    /// One object per menu type, created once in Awake; each lookup below throws
    /// KeyNotFoundException for a type not registered there.
    /// </summary>
    private Dictionary<MenuType, GameObject> subMenuObjects = new Dictionary<MenuType, GameObject>();
    /// <summary>
    /// The top entry is the only active submenu; lower entries stay hidden and are shown again in
    /// order as pops happen.
    /// </summary>
    private Stack<MenuType> subMenuStack = new Stack<MenuType>();

    private void Awake()
    {
      isButtonPressed = false;

      Instance = this;

      GameObject overlayPrefab = (GameObject)Resources.Load("Prefabs/Debug/debug_menu_overlay");
      touchCaptureOverlay = (GameObject)GameObject.Instantiate(overlayPrefab);
      touchCaptureOverlay.name = "debug_menu_main_touch_overlay";

      DontDestroyOnLoad( touchCaptureOverlay );
      touchCaptureOverlay.transform.parent = SingletonHolder.PermanentGameObjectParent;

      // Starts closed: the overlay is hidden and OnGUI draws nothing until the gesture.
      ShowMainMenu( false );

      AddSubMenu<DebugBattleTarget>( MenuType.BattleTarget );
      AddSubMenu<DebugMenu2>( MenuType.DebugMenu2 );
      AddSubMenu<DebugBattleSettings>( MenuType.BattleSettings );
      AddSubMenu<DebugLogging>( MenuType.DebugLogging );
      AddSubMenu<DebugReplay>( MenuType.ReplaySettings );
    }

    protected virtual void Draw()
    {
      GUILayout.BeginVertical();
      {
        GUILayout.BeginHorizontal();
        {
          DrawSubMenuOption("Battle Target", MenuType.BattleTarget);
          DrawSubMenuOption("Debug Menu 2", MenuType.DebugMenu2);
          DrawSubMenuOption("Battle Settings", MenuType.BattleSettings);
		      DrawSubMenuOption("Logging Settings", MenuType.DebugLogging);
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        {
          DrawSubMenuOption("Replay Settings", MenuType.ReplaySettings);
        }
        GUILayout.EndHorizontal();
      }
      GUILayout.EndVertical();
    }
    
    private void Update()
    {
      if (Input.touchCount >= 4 || Input.GetKey(KeyCode.F1))
      {
        if (!isButtonPressed)
        {
          // PopAll runs after the toggle. With no submenus open, ShowMainMenu runs alone. With
          // submenus open, PopAll closes them and keeps the main menu state the toggle set.
          ShowMainMenu( !isShowingMenus );
          PopAll();
        }
        isButtonPressed = true;
      }
      else
      {
        isButtonPressed = false;
      }
    }

    private void AddSubMenu<T>( MenuType pType ) where T: MonoBehaviour
    {
      // Adding the component to an active object runs its Awake and OnEnable at once, then
      // SetActive(false) runs OnDisable, so a submenu's own overlay is created and then hidden.
      GameObject gameObj = new GameObject( string.Format("_debug_{0}", typeof(T).Name));
      DontDestroyOnLoad( gameObj );
      gameObj.transform.parent = SingletonHolder.PermanentGameObjectParent;

      gameObj.AddComponent<T>();
      gameObj.SetActive( false );

      // Dictionary.Add throws if the same menu type is registered twice.
      subMenuObjects.Add( pType, gameObj );
    }

    private void OnGUI()
    {
      if (isShowingMenus)
      {
        Rect windowRect = new Rect( 50f, 20.0f,
          Screen.width - 100f, Screen.height - 40f );

        GUI.backgroundColor = new Color( 0.0f, 0.0f, 0.0f, 1.0f );
    
        windowRect = GUI.Window( 1, windowRect, DrawWindowCallback, "Main Menu" );
      }
    }

    private void DrawWindowCallback( int windowID )
    {
      Draw();
    }

    private void DrawSubMenuOption( string pOptionName, MenuType pMenuType )
    {
      if (GUILayout.Button( pOptionName, GUILayout.Width(200.0f), GUILayout.Height(50.0f) ))
      {
        PushSubMenu( pMenuType );
      }
    }

    public void PushSubMenu( MenuType pMenuType )
    {
      // Hides the current top before showing the new one, so only one submenu is active; pushing a
      // type already on the stack adds a second entry for the same object.
      if (subMenuStack.Count > 0)
      {
        MenuType menuType = subMenuStack.Peek();
        GameObject menuObj = subMenuObjects[ menuType ];
        menuObj.SetActive( false );
      }

      GameObject obj = subMenuObjects[ pMenuType ];
      obj.SetActive(true);
      subMenuStack.Push( pMenuType );

      ShowMainMenu(false);
    }

    public void PopSubMenu()
    {
      // Stack.Pop throws InvalidOperationException when nothing is open, so callers check the
      // count first, as PopAll does.
      MenuType menuType = subMenuStack.Pop();

      GameObject menuObj = subMenuObjects[ menuType ];
      menuObj.SetActive( false );

      if (subMenuStack.Count > 0)
      {
        menuType = subMenuStack.Peek();
        GameObject newMenuObj = subMenuObjects[ menuType ];
        newMenuObj.SetActive( true );

        ShowMainMenu( false );
      }
      else
      {
        ShowMainMenu( true );
      }
    }

    private void ShowMainMenu(bool pShow)
    {
      touchCaptureOverlay.SetActive(pShow);
      isShowingMenus = pShow;
    }

    public void PopAll()
    {
      // Popping the last submenu turns the main menu on, so the state from before the loop is
      // restored afterwards. Example: called from a replay button with one submenu open,
      // isShowingMenus is false, the pop shows the main menu, and the final call hides it again,
      // closing everything.
      bool wasShowing = isShowingMenus;
      while (subMenuStack.Count > 0)
      {
        PopSubMenu();
      }
      ShowMainMenu( wasShowing );
    }

    private void OnDestroy()
    {
      
    }
  }
}
