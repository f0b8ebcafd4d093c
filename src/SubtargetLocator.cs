using JALVEDOR.Animation;
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * This class is intended to be used for its ability to find units on different subparts.
 */
[DisallowMultipleComponent]
public class SubtargetLocator : MonoBehaviour, ISubtargets
{
    public Transform VisualCenterTransform { get; private set; }
    public Transform GroundEffectsTransform { get; private set; }
    public Transform TorsoTransform { get; private set; }
    public Transform HeadTransform { get; private set; }
    public bool TransformsLoaded { get; private set; }

    private List<Transform> map;

    /// <summary>
    /// Map size follows the Subtarget enum; the map is read by enum value as an index.
    /// </summary>
    private static int numEntries = Enum.GetValues(typeof(Subtarget)).Length;

    [SerializeField]
    private String VisualCenter = "VisualCenter";

    [SerializeField]
    private String GroundEffects = "GroundEffectsAnchor";

    [SerializeField]
    private String Torso = "Torso";

    [SerializeField]
    private String Head = "Head";

    private Action loadingCallbacks;

    public Transform GetTransform(Subtarget pLocation)
    {
        // Only valid after Initialize; before that map is null.
        return map[(int)pLocation];
    }

    public void GetTransformAsync(Subtarget pLocation, Action<Transform> pCallbackWithResult)
    {
        /* Give the callback a lambda on a delayed call if we haven't initialized our map yet;
         * so that the callback is still in a safe order, but the Descriptor doesn't need to worry
         * about synchronization. */
        if (!TransformsLoaded)
        {
            // Requests made before loading are queued and run in order when Initialize completes.
            loadingCallbacks += delegate
            {
                pCallbackWithResult(GetTransform(pLocation));
            };
        }
        else
        {
            pCallbackWithResult(GetTransform(pLocation));
        }
    }

    private void FindTargetingPoints()
    {
        Transform my = transform;

        // Missing children fall back to the root; torso and head fall back to the visual center,
        // so every entry is non-null.
        VisualCenterTransform = my.Find(VisualCenter) ?? my;
        GroundEffectsTransform = my.Find(GroundEffects) ?? my;
        TorsoTransform = my.Find(Torso) ?? VisualCenterTransform;
        HeadTransform = my.Find(Head) ?? VisualCenterTransform;
    }

    private void AddMapItem(Subtarget pLocation, Transform pTransform)
    {
        // The slot comes from insertion order, not from pLocation, so PopulateMap must add entries
        // in enum order.
        map.Add(pTransform);
    }

    private void PopulateMap()
    {
        map = new List<Transform>(numEntries);

        AddMapItem(Subtarget.CommonEffectsAnchor, VisualCenterTransform);
        AddMapItem(Subtarget.GroundEffectsAnchor, GroundEffectsTransform);
        AddMapItem(Subtarget.Body, TorsoTransform);
        AddMapItem(Subtarget.Head, HeadTransform);
    }

    /**
     * This method requires that the universe is in a state where any potentially mesh animated weapon transforms are already
     * visible and will not be altered later. Pull it from the get go.
     */
    public void Initialize()
    {
        // Calling it twice does nothing, so the early call from MobileUnit and the one from Start
        // do not rebuild the map.
        if (TransformsLoaded)
        {
            return;
        }

        FindTargetingPoints();
        PopulateMap();

        TransformsLoaded = true;

        if (loadingCallbacks != null)
        {
            loadingCallbacks();
            // Cleared after running so queued callbacks fire only once.
            loadingCallbacks = null;
        }
    }

    void Start()
    {
        // Fallback for objects whose owner never called Initialize; callers that read subtargets
        // during their own Start may get nothing.
        if (!TransformsLoaded)
        {
            Initialize();
            Debug.LogWarning("SubtargetLocator.Initialize was not called before Start. Other components may fail to acquire subtargets upon Start.");
        }
    }
}
