using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Game;

/// <summary>
/// Provides public API for controlling text on screen 'above' the UI.
/// </summary>
public class OverScreenText : ScriptableObject
{
    /// <summary>
    /// The pool holds a fixed 8 lines; a ninth push reuses the oldest line even if it is still
    /// visible.
    /// </summary>
    private const int MAX_LINES_ON_SCREEN = 8;
    private const string OVERSCREEN_STYLE_PATH = "OverScreenStyles";

    public enum Intention
    {
        Error,
        Success,
        Reward,
        Notice
    }

    private struct TextLineData
    {
        public GameObject LineObject;
        public Transform LineTransform;
        public UITweener Tweener;
        public UILabel Label;
    }

    private static GameObject textLinePrefab;
    private static GameObject textRoot;
    private static Transform textParent;
    /// <summary>
    /// Circular pool: the dequeued head is reused and re-enqueued, so the tail is always the newest
    /// line.
    /// </summary>
    private static Queue<TextLineData> lineQueue;
    /// <summary>
    /// Each new line becomes the parent of the previous newest one, so older lines hang below it in
    /// a chain.
    /// </summary>
    private static Transform mostRecentLineTransform;

    private static int activatedLineCount = 0;
    /// <summary>
    /// Never assigned here, so it stays 0.
    /// </summary>
    private static int lineHeight;//Height of a single line.
    private static int startingLocalYPosition;//Different than the ending position due to how these 'lines' are organized in the hierarchy
    private static Vector3 textScale;

    //Private var to hold the run-time copy of the loaded overscreen text definitions
    private static Dictionary<Intention, OverScreenTextStyle> styleList;

    //Store a blank definition for if we couldn't load...something...?
    static OverScreenTextStyle defaultStyle = new OverScreenTextStyle();

    /// <summary>
    /// Only colour comes from the style; sound is handled by the caller.
    /// </summary>
    static void ApplyIntentionVisuals(TextLineData pLine, OverScreenTextStyle pStyle)
    {
        pLine.Label.color = pStyle.Colour;
    }


    /// <summary>
    /// Return the assigned style definition for an intention (or a default) 
    /// </summary>
    /// <param name="pIntention">The Intention we're lookin' for</param>
    /// <returns>The assigned style definition</returns>
    static OverScreenTextStyle GetIntentionStyle(Intention pIntention)
    {
        // Falls back to a blank style, which is red with no sound by the field defaults.
        OverScreenTextStyle newStyle = defaultStyle;

        //If we have settings loaded and a definition for this intention...
        if(null != styleList && styleList.ContainsKey(pIntention))
        {
            //Find it and return it
            newStyle = styleList[pIntention];
        }

        //Otherwise, return the default settings style
        return newStyle;
    }

    /// <summary>
    /// Defaults to Error, so a call without an intention gets the error look and sound.
    /// </summary>
    public static void Push(string pText, Intention pIntention = Intention.Error)
    {
        Initialize();

        //Create a text line and get some stylin'
        TextLineData lineData = CreateTextLine(pText);
        OverScreenTextStyle style = GetIntentionStyle(pIntention);

        ApplyIntentionVisuals(lineData, style);

        //If this intention maps to a sound FX, go ahead and play it
        if(!string.IsNullOrEmpty(style.SoundFXId) && null != JALVEDOR.ZenriTia.Audio.SoundFXManager.Instance)
        {
            JALVEDOR.ZenriTia.Audio.SoundFXManager.Instance.PlaySoundFX(style.SoundFXId);
        }
    }

    /// <summary>
    /// Colour still comes from the intention, but only the override sound plays; an empty override
    /// plays nothing.
    /// </summary>
    public static void PushAndOverrideSound(string pText, string pSoundIdOverride, Intention pIntention = Intention.Error)
    {
        Initialize();

        //Create a text line and get some stylin'
        TextLineData lineData = CreateTextLine(pText);
        OverScreenTextStyle style = GetIntentionStyle(pIntention);

        ApplyIntentionVisuals(lineData, style);

        //If we have a valid, non-empty sound ID, play it
        if(!string.IsNullOrEmpty(pSoundIdOverride) && null != JALVEDOR.ZenriTia.Audio.SoundFXManager.Instance)
        {
            JALVEDOR.ZenriTia.Audio.SoundFXManager.Instance.PlaySoundFX(pSoundIdOverride);
        }
    }

    /// <summary>
    /// Walks all 8 pooled lines, active or not, and leaves the pool order unchanged;
    /// activatedLineCount is not reset.
    /// </summary>
    public static void Clear()
    {
        if(activatedLineCount > 0)
        {
            for(int i = 0; i < MAX_LINES_ON_SCREEN; i++)
            {
                TextLineData lineData = lineQueue.Dequeue();

                //Turn off - reset for re-use - etc
                lineData.LineTransform.parent = textParent;
                lineData.LineObject.SetActive(false);

                lineQueue.Enqueue(lineData);
            }
        }
    }

    /// <summary>
    /// Called by tweener (via OverScreenTextLine) once the line is out of view.
    /// </summary>
    /// <param name="pLine"></param>
    public static void DeactivateLine(OverScreenTextLine pLine)
    {
        // Reparenting to textParent detaches this line from the chain, so the lines below it are
        // no longer moved by it.
        pLine.gameObject.SetActive(false);
        pLine.transform.parent = textParent;
        activatedLineCount--;
    }

    //First time activation - set up!
    static void Initialize()
    {      
        if(null == styleList)
        {
            LoadSettings();
        }

        if(null == textRoot)
        {
            textRoot = (GameObject) Instantiate(Resources.Load("Prefabs/UIPrefabs/Popups/OverText", typeof(GameObject)));
            textLinePrefab = null;
        }

        if(null == textLinePrefab)
        {
            textLinePrefab = (GameObject) Resources.Load("Prefabs/UIPrefabs/Popups/OverTextLine", typeof(GameObject));

            if(null != textLinePrefab)
            {
                lineQueue = new Queue<TextLineData>(MAX_LINES_ON_SCREEN);

                // Lines are parented under the UICamera of the OverText root, so they draw above
                // the rest of the UI.
                textParent = textRoot.GetComponentInChildren<UICamera>().transform;

                //Create the line queue
                for(int i = 0; i < MAX_LINES_ON_SCREEN; i++)
                {
                    GameObject newLine = (GameObject) Instantiate(textLinePrefab);
                    TextLineData lineData = new TextLineData();
                    lineData.LineObject = newLine;
                    lineData.LineTransform = newLine.transform;
                    //Some of the overscreen text prefab's transform data is set up to make the designer's life easier - so remember it down here
                    textScale = lineData.LineTransform.localScale;
                    startingLocalYPosition = Mathf.RoundToInt(lineData.LineTransform.localPosition.y);

                    lineData.LineTransform.parent = textParent;
                    lineData.LineTransform.localPosition = new Vector3(0, startingLocalYPosition, 0);
                    lineData.LineTransform.localScale = textScale;

                    lineData.Tweener = newLine.GetComponent<UITweener>();
                    lineData.Label = newLine.GetComponent<UILabel>();
                    OverScreenTextLine line = newLine.AddMissingComponent<OverScreenTextLine>();
                    // When the tween finishes, the line turns itself off through
                    // OverScreenTextLine.DeactivateLine.
                    lineData.Tweener.onFinished.Add( new EventDelegate(line, "OnTweenFinishedHandler") );

                    lineQueue.Enqueue(lineData);

                    mostRecentLineTransform = lineData.LineTransform;
                }
            }
        }
    }

    static void LoadSettings()
    {
        OverScreenTextSettings loadedSettings = Resources.Load<OverScreenTextSettings>(OVERSCREEN_STYLE_PATH);

        if(null != loadedSettings)
        {
            styleList = new Dictionary<Intention, OverScreenTextStyle>();

            for(int i = 0; i < loadedSettings.Settings.Count; i++)
            {
                try
                {
                    // Case-insensitive name match; unknown names throw and are skipped, and a
                    // duplicate intention fails Add and is also skipped, so the first entry wins.
                    Intention key = (Intention) System.Enum.Parse( typeof(Intention), loadedSettings.Settings[i].IntentionName, true );
                    styleList.Add(key, loadedSettings.Settings[i]);
                }
                catch(System.Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Snags an empty line and then throws the rest down to make room.
    /// </summary>
    static TextLineData CreateTextLine(string pText)
    {
        TextLineData lineData = lineQueue.Dequeue();

        lineData.Label.text = pText;
        lineData.LineObject.SetActive(true);
        lineData.LineTransform.parent = textParent;
        lineData.LineTransform.localPosition = new Vector3(0, startingLocalYPosition, 0);
        lineData.Tweener.ResetToBeginning();
        lineData.Tweener.PlayForward();

        // Hangs the previous newest line under this one at one printed line height below, e.g. a
        // label printed 30 high puts it at y = -30, so older lines are pushed down.
        mostRecentLineTransform.parent = lineData.LineTransform;
        mostRecentLineTransform.localPosition = new Vector3(0, -lineData.Label.printedSize.y, 0);

        lineQueue.Enqueue(lineData); //Shift to the end of the queue so it's easier to find newest messages when looking for something to pop

        mostRecentLineTransform = lineData.LineTransform;

        activatedLineCount++;

        return lineData;
    }
}
