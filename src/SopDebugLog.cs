/*
 * Provides a lazily created debug component that names a per-day log file under the persistent
 * data path and can build its own NGUI overlay. The overlay is a PixelPerfect root on the "Ignore
 * Raycast" layer with a dedicated camera drawn above every other active camera, holding a
 * vertically scrolling text label and a bottom-anchored page label. Showing or hiding the text
 * also switches the gesture controller the opposite way.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using System.IO;

public class SopDebugLog : MonoBehaviour
{
    private UILabel labelPage;
    private UILabel labelText;
    private GameObject gameObjectText;
    private static SopDebugLog instance;
    /// <summary>
    /// Shared by all instances; empty until Init runs, and AppendLog writes to whatever path it
    /// holds.
    /// </summary>
    public static String FileName = String.Empty;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Creates a bare GameObject with the component and calls Init, but builds no UI; only
    /// CreateNewUI creates the overlay.
    /// </summary>
    public static SopDebugLog Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject gameObjectSopDebugLog = new GameObject("_gameObjectSopDebugLog");
                instance = gameObjectSopDebugLog.AddComponent<SopDebugLog>();
                instance.Init();
            }
            return instance;
        }
    }
    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitEmpty()
    {
    }

    /// <summary>
    /// The short date depends on the current culture; slashes become underscores so the date can
    /// sit inside a file name.
    /// </summary>
    private void Init()
    {
        FileName = System.DateTime.Now.ToShortDateString();
        FileName = FileName.Replace("/", "_");
        FileName = Application.persistentDataPath + "/coglog_" + FileName + ".txt";
    }

    public static void Log(string strContent)
    {
    }

    /// <summary>
    /// Creates the file with the message on the first write and appends afterwards; nothing adds a
    /// newline, so callers must include their own.
    /// </summary>
    private static void AppendLog(string p_strLogMsg)
    {
        string path = FileName;
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo == null|| !fileInfo.Exists)
        {
            File.WriteAllText(path, p_strLogMsg);
        }
        else
        {
            File.AppendAllText(path, p_strLogMsg);
        }
    }


    /// <summary>
    /// The parameter list matches Unity's log callback; only entries of type Exception are
    /// formatted with their stack trace, all others are ignored.
    /// </summary>
    private void HandleException(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            Log(string.Format("error:{0}: {1}\n{2}", type, condition, stackTrace));
        }
        else
        {
        }
    }


    /// <summary>
    /// Builds the overlay only when the new root has no panel; otherwise it returns the found panel
    /// without creating a camera or labels.
    /// </summary>
    private static UIPanel CreateNewUI()
    {
        int layer = LayerMask.NameToLayer("Ignore Raycast");

        GameObject pDebugLogGameObject = NGUITools.AddChild(null, false);

        UIRoot uiRoot = pDebugLogGameObject.AddComponent<UIRoot>();

        pDebugLogGameObject.AddComponent<MessageFromAndroidLog>();

        pDebugLogGameObject.layer = layer;
        pDebugLogGameObject.name = "SopDebugLog";
        uiRoot.scalingStyle = UIRoot.Scaling.PixelPerfect;

        UIPanel panel = uiRoot.GetComponentInChildren<UIPanel>();

        if (panel == null)
        {
            Camera[] cameras = NGUITools.FindActive<Camera>();
            float depth = -1f;
            bool guiBehind = false;
            // Bit mask for the overlay's layer, used to hide the layer from existing cameras and
            // to make the new camera draw only that layer.
            int mask = 1 << uiRoot.gameObject.layer;

            for (int i = 0; i < cameras.Length; ++i)
            {
                Camera cam = cameras[i];
                if (cam.clearFlags == CameraClearFlags.Skybox ||
                    cam.clearFlags == CameraClearFlags.Color) guiBehind = true;
                depth = Mathf.Max(depth, cam.depth);
                // Removes the overlay layer from every active camera so only the new UI camera
                // renders it.
                cam.cullingMask &= ~mask;
            }

            Camera uiCam = NGUITools.AddChild<Camera>(uiRoot.gameObject, false);
            UICamera cameraController = uiCam.gameObject.AddComponent<UICamera>();

            // If any camera clears to a skybox or colour, the UI camera clears only depth and
            // draws over it; otherwise it fills the background with grey.
            uiCam.clearFlags = guiBehind ? CameraClearFlags.Depth : CameraClearFlags.Color;

            uiCam.backgroundColor = Color.grey;
            uiCam.cullingMask = mask;
            // One above the highest depth found, so the overlay renders after every camera that
            // was active.
            uiCam.depth = depth + 1f;
            uiCam.eventMask = layer;
            cameraController.eventReceiverMask.value = 1<<2;

            // Replaces the static instance with a component on the UI camera, so later Instance
            // calls return this one.
            instance = uiCam.gameObject.AddComponent<SopDebugLog>();

            uiCam.orthographic = true;
            uiCam.orthographicSize = 1f;
            uiCam.nearClipPlane = -10f;
            uiCam.farClipPlane = 10f;

            instance.Init();
            panel = uiRoot.gameObject.AddComponent<UIPanel>();

            instance.AddScrollView(uiCam.gameObject);
        }
        return panel;
    }

    void AddScrollView(GameObject pRoot)
    {
        UIScrollView scrollView=null;
        scrollView = AddContiner(pRoot);
        scrollView.gameObject.name = "Continer";

        UIPanel panel = scrollView.gameObject.GetComponent<UIPanel>();

        if (panel != null)
        {
            panel.clipping = UIDrawCall.Clipping.SoftClip;
            // NGUI reads this as centre (0, 30) with an 800 by 520 clip area; text outside it is
            // hidden and can be scrolled in.
            panel.baseClipRegion = new Vector4(0, 30, 800, 520);
            panel.clipSoftness = new Vector2(0,0);
        }

        UILabel uiLabel = AddUILabelToContiner(scrollView.gameObject);
        labelText = uiLabel;
        labelText.depth = 5000;
        // Overrides the size of 34 set by AddUILabelToContiner.
        labelText.fontSize = 44;
        gameObjectText = uiLabel.gameObject;

        GameObject gameObjectPreviouPage = NGUITools.AddChild(pRoot, false);
        UIAnchor anchorPrevousPage = gameObjectPreviouPage.gameObject.AddComponent<UIAnchor>();
        anchorPrevousPage.side = UIAnchor.Side.Bottom;
        // Depth 5001 keeps the page label drawn above the text label at 5000.
        labelPage = AddUILabelToContiner(gameObjectPreviouPage);
        labelPage.depth = 5001;
        labelPage.fontSize = 44;
        labelPage.transform.position = new Vector3(0, 50, 0);
    }

    public void PreviousPage(GameObject pObject)
    {
    }

    public void NextPage(GameObject pObject)
    {
        
    }
    UIScrollView AddContiner(GameObject pRoot)
    {
        UIScrollView scrollView = NGUITools.AddChild<UIScrollView>(pRoot, false);
        scrollView.movement = UIScrollView.Movement.Vertical;
        return scrollView;
    }

    /// <summary>
    /// Toggles the text and sets the gesture controller to the opposite state, so gestures are
    /// enabled only while the text is hidden.
    /// </summary>
    void ButtonGetClick(GameObject go)
    {
        if (gameObjectText.activeSelf)
        {
            gameObjectText.SetActive(false);
            FingerGesturesController.Instance.enabled = true;
        }
        else
        {
            gameObjectText.SetActive(true);
            FingerGesturesController.Instance.enabled = false;
        }
    }

    /// <summary>
    /// Builds a clickable label with a scale effect; the box collider is sized to the given width
    /// and height so the click area matches the label.
    /// </summary>
    UIButton AddUIButton(GameObject pRoot, UIEventListener.VoidDelegate pVoidDelegate,
            string pName, int pWidth, int pHeight,
            Vector3 pPosition)
    {
        UIButton pButton = NGUITools.AddChild<UIButton>(pRoot, false);
        pButton.gameObject.AddComponent<UIButtonScale>();
        BoxCollider boxCollider = pButton.gameObject.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(pWidth, pHeight, 1f);

        pButton.transform.localPosition = pPosition;

        UILabel uiLabel = AddUILabelToObject(pButton.gameObject);
        uiLabel.text = pName;
        uiLabel.width = pWidth;
        uiLabel.height = pHeight;

        UIEventListener.Get(pButton.gameObject).onClick += pVoidDelegate;

        pButton.gameObject.name = pName;
        return pButton;
    }


    private UILabel AddUILabelToObject(GameObject pRoot)
    {
        UILabel pUILabel = NGUITools.AddChild<UILabel>(pRoot, false);
        pUILabel.bitmapFont = NGUIText.bitmapFont;
        pUILabel.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        pUILabel.fontSize = 24;
        pUILabel.overflowMethod = UILabel.Overflow.ShrinkContent;
        return pUILabel;
    }


    /// <summary>
    /// The drag component and auto-resizing collider let the label itself be dragged to scroll its
    /// parent view.
    /// </summary>
    private UILabel AddUILabelToContiner(GameObject pRoot)
    {
        UILabel pUILabel = NGUITools.AddChild<UILabel>(pRoot, false);

        pUILabel.gameObject.AddComponent<UIDragScrollView>();
        pUILabel.gameObject.AddComponent<BoxCollider>();

        pUILabel.bitmapFont = NGUIText.bitmapFont;
        pUILabel.trueTypeFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
        pUILabel.fontSize = 34;
        pUILabel.autoResizeBoxCollider = true;

        // At a scale of 0.4, the width of 1832 is about 733 units, which fits inside the 800-wide
        // clip area; ResizeHeight lets long text grow downward for scrolling.
        pUILabel.transform.localScale = new Vector3(0.4f, 0.4f, 1f);
        pUILabel.width = 1832;
        pUILabel.pivot = UIWidget.Pivot.BottomLeft;
        pUILabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        return pUILabel;
    }


    public void Clear()
    {
    }
    
    public void Close()
    {
        // The gesture state is read after the toggle, so it always ends opposite to the text's new
        // visibility.
        gameObjectText.SetActive(!gameObjectText.gameObject.activeSelf);
        FingerGesturesController.Instance.enabled = !gameObjectText.activeSelf;
    }
}
