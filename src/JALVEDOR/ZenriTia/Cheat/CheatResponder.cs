/*
 * Bridges the obscured-type memory detector to the notification center and reacts to every
 * CHEAT_DETECTED notification, whichever sender raised it. Awake subscribes, starts detection,
 * keeps this object across scene loads and polls until the detector's object appears so it can be
 * moved under the permanent parent. A detection makes sure game data is loaded, then repeats a
 * localized warning and a vibration every tenth of a second for as long as this object runs
 * coroutines.
 */
using System.Collections;
using CodeStage.AntiCheat.Detectors;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Cheat
{
    /// <inheritdoc />
    /// <summary>
    /// Class connecting ObscuredType cheating detector with NotificationCenter
    /// </summary>
    public class CheatResponder : MonoBehaviour
    {
        public enum CheatType
        {
            MemoryHack,
            SpeedHack,
            ApplicationHack
        }

        private const string PREFIX = "JALVEDOR.Cheat.";

        public const string CHEAT_DETECTED = PREFIX + "CHEAT_DETECTED";

        private const int CHEATER_DETECTED_TEXT_INDEX = 1950;

        private void Awake()
        {
            NotificationCenter.Instance.AddListener<CheatType>(CHEAT_DETECTED, OnCheatDetected);
            ObscuredCheatingDetector.StartDetection(OnObscuredTypeCheatingDetected);

            DontDestroyOnLoad(gameObject);
            StartCoroutine(ReparentCheatDetector());
        }

        /// <summary>
        /// Looks the object up by name every 0.2 seconds until it is found; the wait also runs once
        /// more after finding it.
        /// </summary>
        private IEnumerator ReparentCheatDetector()
        {
            GameObject cheatDetector = null;
            while (cheatDetector == null)
            {
                cheatDetector = GameObject.Find("Obscured Cheating Detector");
                yield return new WaitForSeconds(0.2f);
            }
            cheatDetector.transform.parent = SingletonHolder.PermanentGameObjectParent;
        }

        private void OnObscuredTypeCheatingDetected()
        {
            NotificationCenter.Instance.Notify(CHEAT_DETECTED, CheatType.MemoryHack);
        }

        private void OnCheatDetected(CheatType pCheatType)
        {
            StartCoroutine(WreckGame());
        }

        /// <summary>
        /// When game data isn't loaded yet, it requests a load and the callback starts this
        /// coroutine again; once loaded, the loop never exits.
        /// </summary>
        private IEnumerator WreckGame()
        {
            if (GameData.Instance.IsLoaded)
            {
                string text = TextHelper.GetText(CHEATER_DETECTED_TEXT_INDEX);

                while (true)
                {
                    OverScreenText.Push(text, OverScreenText.Intention.Error);
                    Handheld.Vibrate();

                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                GameData.Instance.LoadAsynchronous(OnGameDataLoaded);
            }
        }

        private void OnGameDataLoaded()
        {
            StartCoroutine(WreckGame());
        }
    }
}
