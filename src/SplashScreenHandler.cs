/*
 * Drives a splash panel through a state machine that advances once per frame: fade in, hold, fade
 * out, then request the game loader screen. When the loader's loaded notification arrives, the
 * whole hierarchy the splash lives in is destroyed. Each fade changes alpha by
 * deltaTime/fadeDuration every frame, so a full fade takes about fadeDuration seconds.
 */
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class SplashScreenHandler : MonoBehaviour
{
    private UIPanel panel;
    private float waitTime = 0;

    private enum InternalState
    {
        Start,
        FadeIn,
        Wait,
        FadeOut,
        Finish
    }

    private InternalState state;

    public float fadeDuration = 2.0f;
    public float waitDuration = 1.0f;

    void Awake()
    {
        state = InternalState.Start;
        panel = GetComponent<UIPanel>();
    }

    void Update()
    {
        switch (state)
        {
            case InternalState.FadeIn:
                // With fadeDuration 2 at 60 fps, each frame adds about 0.0083, so alpha reaches 1
                // after about 120 frames.
                panel.alpha = panel.alpha + Time.deltaTime / fadeDuration;
                if (panel.alpha >= 1.0f)
                {
                    waitTime = waitDuration;
                    state = InternalState.Wait;
                }
                break;

            case InternalState.FadeOut:
                panel.alpha = panel.alpha - Time.deltaTime / fadeDuration;
                if (panel.alpha <= 0)
                {
                    state = InternalState.Finish;
                    // Finish has no case in the switch, so later Updates do nothing.
                    OnSplashFinished();
                }
                break;

            case InternalState.Wait:
                waitTime = waitTime - Time.deltaTime;
                if (waitTime <= 0)
                {
                    state = InternalState.FadeOut;
                }
                break;

            // Start exists so that the first Update zeroes alpha before fading in, because Awake
            // leaves the panel's alpha as authored.
            case InternalState.Start:
                state = InternalState.FadeIn;
                panel.alpha = 0;
                break;
        }
    }

    void OnSplashFinished()
    {
        UIManager.LoadGameSceneLoaderScreen();
        JALVEDOR.NC.NotificationCenter.Instance.AddListener("GAME_LOAD_SCREEN_LOADED", new JALVEDOR.NC.NotifyDelegate(OnGameScreenLoaderLoaded));
    }

    void OnGameScreenLoaderLoaded()
    {
        // Unregisters before destroying the hierarchy, so the notification center keeps no
        // listener tied to a destroyed object.
        JALVEDOR.NC.NotificationCenter.Instance.RemoveListener("GAME_LOAD_SCREEN_LOADED", new JALVEDOR.NC.NotifyDelegate(OnGameScreenLoaderLoaded));
        EndScreen();
    }

    void EndScreen()
    {
        //Destroy the whole hierarchy this splash screen lives in
        Transform root = transform;
        // Walks up to the topmost transform, so the entire root object is destroyed and not just
        // this component's object.
        while (root.parent != null)
        {
            root = root.parent;
        }

        Destroy(root.gameObject);
    }
}
