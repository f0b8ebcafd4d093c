/*
 * Drives a pre-login debug screen where the tester picks a language, a server (one entry is a
 * free-text host), whether SOP is used and the login ID, and then starts loading the game. Awake
 * sizes the window from the screen and reads the supported languages, and Start then restores
 * earlier choices from PlayerPrefs under the PREFKEY constants. Each OnGUI pass draws the window,
 * but the Start button only sets a flag, which Update turns into BeginGameLoad on a later frame
 * outside the GUI pass. BeginGameLoad saves the choices back to PlayerPrefs, applies the language
 * and SOP setting, hands the ID and host to AuthManager and loads the loading-screen scene.
 */
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.SOP;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia;

namespace JALVEDOR.ZenriTia.DebugMenu
{
    public class DebugLoad : MonoBehaviour
    {
        /// <summary>
        /// Keys under which Start restores and BeginGameLoad saves this screen's choices.
        /// </summary>
        public const string PREFKEY_IGGID = "PREFKEY_IGGID";
        public const string PREFKEY_SERVERID = "PREFKEY_SERVERID";
        public const string PREFKEY_USESOP = "PREFKEY_USESOP";
        public const string PREFKEY_CUSTOMSERVERIP = "PREFKEY_CUSTOMSERVERIP";

        /// <summary>
        /// These two flags are restored in Start and saved again in BeginGameLoad, so their stored
        /// values carry through each login.
        /// </summary>
        public const string PREFKEY_USE_IN_GAME_DEBUG_MENU = "PREFKEY_USE_IN_GAME_DEBUG_MENU";
        public const string PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET = "PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET";

        private List<string> languages;
        /// <summary>
        /// Parallel arrays indexed by serverId; the last entry of servers is the editable custom
        /// host, and its label sits at the same index in serverInfos.
        /// </summary>
        private string[] servers = { "dev-host.example", "203.0.113.10", "203.0.113.20", "203.0.113.30", "0.0.0.0" };
        private string[] serverInfos = { "Test server Canada:", "Test server US:", "Test server China:", "Production US:", "Other:" };
        private Rect windowRect = new Rect(100, 10, 600, 530);
        private bool useSop = true;
        private int serverId;
        /// <summary>
        /// Defaults match idText; IsConfigurationValid overwrites this from idText whenever the
        /// text holds a valid ID.
        /// </summary>
        private int jalvedorId = 44;
        private string idText = "44";
        /// <summary>
        /// -1 means no language is chosen, and BeginGameLoad then leaves the current language
        /// alone.
        /// </summary>
        private int selectLanguage = -1;
        private int customServerIndex;
        private int fontSize;

        private bool isInGameDebugMenuShown;
        private bool isInGameDebugBattleTargetShown;

        public GUISkin toggleSkin;
        private GUIStyle defaultStyle;
        private GUIStyle buttonStyle;
        private GUIStyle toggleStyle;
        private GUIStyle textBoxStyle;
        private bool identifierOverrideToggle;
        private string identifierOverrideField = string.Empty;

        private void Awake()
        {
            // Width is the screen width minus 30 but at least 520, and height is half the width
            // plus 200. On an 800-wide screen w = 770, h = 385 + 200 = 585, and x = 400 - 385 =
            // 15.
            int w = Mathf.Max(Screen.width - 30, 520);
            int h = Mathf.FloorToInt(w * 0.5f) + 200;
            windowRect = new Rect(Screen.width / 2 - w / 2, 10, w, h);;
            // The cast applies to width before the division, so this is integer division: 770 / 21
            // gives 36.
            fontSize = (int)windowRect.width / 21;

            // The custom host is always the last server slot.
            customServerIndex = servers.Length - 1;

            languages = UsableLanguage.Instance.SupportLanguages;

            // With no supported languages, selectLanguage stays -1 and the language buttons draw
            // nothing.
            if (languages.Count >= 1)
            {
                selectLanguage = 0;
            }
        }

        private void OnGUI()
        {
            windowRect = GUI.Window(0, windowRect, DrawWindowCallback, string.Empty);
        }

        private void DrawWindowCallback(int windowID)
        {
            Draw();
            GUI.DragWindow(new Rect(0, 0, 10000, 10000));
        }

        private void WithLabel(string text, GUIStyle style)
        {
            GUILayout.Label(text, style);
        }

        /// <summary>
        /// Passed to Toggle2 in place of a label for the custom slot, so edits go straight into the
        /// servers array. That text is what gets validated, saved and sent to login.
        /// </summary>
        private void WithCustomIpField(string text, GUIStyle style)
        {
            servers[customServerIndex] = GUILayout.TextField(text, style);
        }

        /// <summary>
        /// Returns true whenever a fixed server is selected. For the custom slot, text that
        /// IPAddress prints back identically passes. Otherwise the text needs more than one
        /// character and must not parse as an int once its dots are removed. "localhost" passes
        /// those host-name rules, while a single character or a dotted all-digit string that is not
        /// a full address fails.
        /// </summary>
        private bool IsCustomIpValid()
        {
            bool result = true;
            bool isIpAddress = false;

            if (serverId == customServerIndex)
            {
                IPAddress ip;
                if (IPAddress.TryParse(servers[customServerIndex], out ip))
                {
                    // Round-trip check: only text that IPAddress prints back unchanged counts as
                    // an address, so shortened or reformatted forms fall through to the host-name
                    // rules.
                    isIpAddress = ip.ToString().Equals(servers[customServerIndex]);
                }

                if (!isIpAddress)
                {
                    result &= servers[customServerIndex].Length > 1;

                    int n;
                    // Rejects a candidate that is all digits once its dots are removed.
                    result &= !int.TryParse(servers[customServerIndex].Replace(".", string.Empty), out n);
                }
            }

            return result;
        }

        /// <summary>
        /// Called on every frame from Draw to enable the Start button. As a side effect it copies a
        /// valid entered ID into jalvedorId, which BeginGameLoad then saves and sends.
        /// </summary>
        private bool IsConfigurationValid()
        {
            if (!IsCustomIpValid())
            {
                return false;
            }

            int enteredJalvedorId = -1;
            // TryParse sets the out value to 0 on failure, so empty or non-numeric text fails the
            // check below just as zero or negative IDs do.
            int.TryParse(idText, out enteredJalvedorId);

            if (enteredJalvedorId <= 0)
            {
                return false;
            }

            jalvedorId = enteredJalvedorId;

            return true;
        }

        /// <summary>
        /// Button-based checkbox: it shows "X" when set, flips the value only on the frame it is
        /// clicked, and lets the caller decide how the description is drawn.
        /// </summary>
        private bool Toggle2(bool value, string text, GUIStyle pToggleStyle, GUIStyle pLabelStyle, System.Action<string, GUIStyle> pDrawDescription)
        {
            GUILayout.BeginHorizontal();

            var result = value;
            if (GUILayout.Button(value ? "X" : " ", pToggleStyle, GUILayout.Width(64)))
            {
                result = !value;
            }

            pDrawDescription(text, pLabelStyle);

            GUILayout.EndHorizontal();

            return result;
        }

        /// <summary>
        /// Lays the language options out five per row. A new horizontal group opens before every
        /// fifth index after the first and closes after each index that ends a row, unless that
        /// index is the last item; the final EndHorizontal closes whichever row is still open. With
        /// 7 languages, the rows hold indices 0-4 and 5-6.
        /// </summary>
        private void DrawSelectLanguage()
        {
            var localButtonStyle = new GUIStyle(GUI.skin.label) { fontSize = fontSize / 2 };
            GUILayout.Label("Select Language", localButtonStyle);
            GUILayout.Space(5);
            GUILayout.BeginHorizontal();
            for (int i = 0; i < languages.Count; i++)
            {
                if (i % 5 == 0 && i != 0)
                {
                    GUILayout.BeginHorizontal();
                }

                if (GUILayout.Button(selectLanguage == i ? "X" : " ", GUILayout.Width(25), GUILayout.Height(25)))
                {
                    selectLanguage = i;
                }

                GUILayout.Label(languages[i] + ",", localButtonStyle);

                if (i % 5 == 4 && i != languages.Count - 1)
                {
                    GUILayout.EndHorizontal();
                }
            }
            GUILayout.EndHorizontal();
        }

        protected virtual void Draw()
        {
            DrawSelectLanguage();

            GUILayout.Space(20);
            
            // Set before the styles below are built, because they copy this skin's label, button
            // and text field styles.
            GUI.skin = toggleSkin;

            defaultStyle = new GUIStyle(GUI.skin.label) { fontSize = this.fontSize };
            buttonStyle = new GUIStyle(GUI.skin.button) { fontSize = this.fontSize };
            // The toggle style is the same object as the button style, not a copy.
            toggleStyle = buttonStyle;
            textBoxStyle = new GUIStyle(GUI.skin.textField) { fontSize = this.fontSize };

            GUILayout.BeginHorizontal();

            DrawHeaderAndSopToggle(defaultStyle, toggleStyle);

            GUILayout.EndHorizontal();

            GUILayout.Space(20);

            GUILayout.BeginHorizontal();

            DrawServerList(defaultStyle, toggleStyle, textBoxStyle);

            GUILayout.EndHorizontal();

            GUILayout.Space(10);

            // Start is greyed out until the custom host (when selected) and the ID text both pass
            // validation; the ID check applies even while SOP is on and the ID field is hidden.
            GUI.enabled = IsConfigurationValid();
            DrawStartButton(buttonStyle);
            GUI.enabled = true;

            GUILayout.Space(10);

            // Without SOP the login ID is typed in here; with SOP the device identifier override
            // is offered instead.
            if (!useSop)
            {
                GUILayout.BeginHorizontal();
                DrawIdSelector(defaultStyle, textBoxStyle);
                GUILayout.EndHorizontal();
            }
            else
            {
                DrawIdOverrideOption(defaultStyle, textBoxStyle, toggleStyle);
            }
        }

        private void DrawIdOverrideOption(GUIStyle pLabelStyle, GUIStyle pTextBoxStyle, GUIStyle pToggleStyle)
        {
            GUILayout.BeginHorizontal();
            
            identifierOverrideToggle = Toggle2(identifierOverrideToggle, "Override Device Identifier", pToggleStyle, pLabelStyle, WithLabel);

            // The field is greyed out unless the override toggle is on, and GUI.enabled is
            // restored so the controls drawn after it stay active.
            GUI.enabled = identifierOverrideToggle;
            identifierOverrideField = GUILayout.TextField(identifierOverrideField, pTextBoxStyle);
            GUI.enabled = true;

            GUILayout.EndHorizontal();
        }

        private void DrawHeaderAndSopToggle(GUIStyle pLabelStyle, GUIStyle pToggleStyle)
        {
            GUILayout.BeginVertical();
            GUILayout.Label("Select server", pLabelStyle);
            GUILayout.EndVertical();

            GUILayout.FlexibleSpace();

            GUILayout.BeginVertical();
            useSop = Toggle2(useSop, "Use SOP", pToggleStyle, pLabelStyle, WithLabel);
            GUILayout.EndVertical();
        }

        private void DrawServerList( GUIStyle pLabelStyle, GUIStyle pToggleStyle, GUIStyle pTextBoxStyle )
        {
            GUILayout.BeginVertical();

            DrawServerLabels(pLabelStyle);

            GUILayout.EndVertical();

            GUILayout.BeginVertical();

            DrawServerToggles(pLabelStyle, pToggleStyle, pTextBoxStyle);

            GUILayout.EndVertical();
        }

        private void DrawServerLabels(GUIStyle pLabelStyle)
        {
            for (int i = 0; i < servers.Length; ++i)
            {
                GUILayout.Label(serverInfos[i], pLabelStyle);
            }
        }

        private void DrawServerToggles(GUIStyle pLabelStyle, GUIStyle pToggleStyle, GUIStyle pTextBoxStyle )
        {
            for (int i = 0; i < servers.Length; ++i)
            {
                if (i == customServerIndex)
                {
                    // Clicking an entry that is already selected makes Toggle2 return false, so
                    // nothing changes; serverId always names exactly one entry.
                    if (Toggle2(serverId == i, servers[i], pToggleStyle, pTextBoxStyle, WithCustomIpField))
                    {
                        serverId = customServerIndex;
                    }
                }
                else
                {
                    if ( Toggle2(serverId == i, servers[i], pToggleStyle, pLabelStyle, WithLabel))
                    {
                        serverId = i;
                    }
                }
            }
        }

        private void DrawStartButton(GUIStyle pButtonStyle)
        {
            if (GUILayout.Button("Start", pButtonStyle))
            {
                // Only sets a flag; the scene load runs from Update, outside the GUI pass.
                shouldBeginGame = true;
            }
        }

        private void DrawIdSelector(GUIStyle pLabelStyle, GUIStyle pTextBoxStyle)
        {
            GUILayout.Label("Enter JALVEDOR Id to log in as", pLabelStyle);

            idText = GUILayout.TextField(idText, pTextBoxStyle);
        }

        private void Start()
        {
            // Each value is restored only if it was saved before; otherwise the field initializers
            // stand. A saved server ID is used as an index into servers.
            if (PlayerPrefs.HasKey(PREFKEY_IGGID))
            {
                jalvedorId = PlayerPrefs.GetInt(PREFKEY_IGGID);
                idText = jalvedorId.ToString();
            }

            if (PlayerPrefs.HasKey(PREFKEY_SERVERID))
            {
                serverId = PlayerPrefs.GetInt(PREFKEY_SERVERID);
            }

            if (PlayerPrefs.HasKey(PREFKEY_USESOP))
            {
                useSop = PlayerPrefs.GetInt(PREFKEY_USESOP) == 1;
            }

            if (PlayerPrefs.HasKey(PREFKEY_CUSTOMSERVERIP))
            {
                servers[customServerIndex] = PlayerPrefs.GetString(PREFKEY_CUSTOMSERVERIP);
            }

            if (PlayerPrefs.HasKey(PREFKEY_USE_IN_GAME_DEBUG_MENU))
            {
                isInGameDebugMenuShown = PlayerPrefs.GetInt(PREFKEY_USE_IN_GAME_DEBUG_MENU) == 1;
            }

            if (PlayerPrefs.HasKey(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET))
            {
                isInGameDebugBattleTargetShown = PlayerPrefs.GetInt(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET) == 1;
            }
        }

        private bool shouldBeginGame;

        /// <summary>
        /// Saves the choices first, so the next launch of this screen restores them.
        /// </summary>
        public void BeginGameLoad()
        {
            PlayerPrefs.SetInt(PREFKEY_USESOP, useSop ? 1 : 0);
            PlayerPrefs.SetInt(PREFKEY_IGGID, jalvedorId);
            PlayerPrefs.SetInt(PREFKEY_SERVERID, serverId);

            // The custom host is saved only when it passes validation, which is always the case
            // while a fixed server is selected.
            if (IsCustomIpValid())
            {
                PlayerPrefs.SetString(PREFKEY_CUSTOMSERVERIP, servers[customServerIndex]);
            }

            PlayerPrefs.SetInt(PREFKEY_USE_IN_GAME_DEBUG_MENU, isInGameDebugMenuShown ? 1 : 0);
            PlayerPrefs.SetInt(PREFKEY_USE_IN_GAME_DEBUG_BATTLE_TARGET, isInGameDebugBattleTargetShown ? 1 : 0);

            if ( selectLanguage >= 0 )
            {
                // Only runs when a language was chosen; with an empty language list selectLanguage
                // stays -1.
                LanguageSystem.Instance.SetLanguageWithoutReload(languages[selectLanguage]);
            }

            if (useSop)
            {
                SopManager.IsEnable = true;
            }
            else
            {
                SopManager.IsEnable = false;
            }

            // The selected entry's text is used as the host, so for the custom slot this is
            // whatever was typed.
            AuthManager.Instance.SetLoginDetails(jalvedorId, servers[serverId]);

            Application.LoadLevel("GameLoadingScreen");
        }

        private void Update()
        {
            // The flag is cleared after the call, so one click starts a single load.
            if (shouldBeginGame)
            {
                BeginGameLoad();
                shouldBeginGame = false;
            }
        }
    }
}
