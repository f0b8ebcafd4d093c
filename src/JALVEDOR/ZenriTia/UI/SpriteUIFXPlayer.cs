/*
 * Plays a flipbook effect on a UISprite by swapping its sprite name on each tick of a Timer.
 * CheckAndInit builds the timer once and rebuilds a map from frame number to sprite name; Awake,
 * Play and Stop all call it first. Each tick advances one entry in FrameNumbers, then wraps or
 * stops at the end depending on Loop. Enabling the object starts playback when PlayOnAwake is set,
 * and disabling it stops playback.
 */
using JALVEDOR.Timers;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class SpriteUIFXPlayer : MonoBehaviour
    {
        [SerializeField]
        private UISprite UIFXSprite;

        [SerializeField]
        private string BaseName;

        [SerializeField]
        private string FrameNumberFormat;

        [SerializeField]
        private int[] FrameNumbers;

        [SerializeField]
        private float AnimationTime;

        [SerializeField]
        private bool Loop;

        [SerializeField]
        private bool PlayOnAwake;

        /// <summary>
        /// Shared by every player instance and cleared before each name is built.
        /// </summary>
        private static StringBuilder builder;

        private int animationFrame;

        private Timer fxTimer;

        private Dictionary<int, string> spriteNameCache;

        private void Awake()
        {
            CheckAndInit();
        }

        private void CheckAndInit()
        {
            if (fxTimer == null)
            {
                // The tick interval spreads AnimationTime over the frames: 1.0 over 10 frames
                // gives 0.1 per frame.
                fxTimer = new Timer(AnimationTime / FrameNumbers.Length);
                fxTimer.Elapsed += OnElapsed;
            }

            if (builder == null)
            {
                builder = new StringBuilder();
            }

            // Sprite names are built once per distinct frame number. With BaseName "glow_" and
            // format "D2", frame 3 maps to "glow_03". Repeated numbers share one entry.
            spriteNameCache = new Dictionary<int, string>();

            for (int i = 0; i < FrameNumbers.Length; i++)
            {
                if (!spriteNameCache.ContainsKey(FrameNumbers[i]))
                {
                    builder.Clear();
                    builder.Append(BaseName);
                    builder.Append(FrameNumbers[i].ToString(FrameNumberFormat));
                    spriteNameCache.Add(FrameNumbers[i], builder.ToString());
                }
            }
        }

        private void OnEnable()
        {
            if (PlayOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            if (fxTimer != null)
            {
                Stop();
            }
        }

        private void OnElapsed(Timer pTimer)
        {
            IncrementFrame();
        }

        public void Play()
        {
            CheckAndInit();
            SetFrame(0);
            NGUITools.SetActive(UIFXSprite.gameObject, true);
            fxTimer.Start();
        }

        public void Stop()
        {
            CheckAndInit();
            animationFrame = 0;
            NGUITools.SetActive(UIFXSprite.gameObject, false);
            fxTimer.Stop();
        }

        private void IncrementFrame()
        {
            // Past the last entry the animation either wraps to the first frame or stops, and
            // stopping hides the sprite.
            if (animationFrame + 1 >= FrameNumbers.Length)
            {
                if (Loop)
                {
                    SetFrame(0);
                }
                else
                {
                    Stop();
                }
            }
            else
            {
                SetFrame(animationFrame + 1);
            }
        }

        private void SetFrame(int pFrameIndex)
        {
            animationFrame = pFrameIndex;
            // The frame index points into FrameNumbers, so frame 0 shows the sprite for
            // FrameNumbers[0].
            UIFXSprite.spriteName = spriteNameCache[FrameNumbers[pFrameIndex]];
        }

        private void OnDestroy()
        {
            // Detaching the handler before disposing keeps later ticks from calling
            // IncrementFrame.
            fxTimer.Elapsed -= OnElapsed;
            fxTimer.Dispose();
            fxTimer = null;
        }
    }
}
