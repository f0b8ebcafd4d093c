/*
 * Subscribes a recording handler to each of the five kill notifications and attaches the
 * DebugBattleSettings panel. It then queues clicks on controls by their labels and runs one OnGUI
 * pass. It checks which notifications fired and how the shared BattleSettingsData changed. The
 * finally block clears the queued clicks, restores the toggled setting, destroys the panel and
 * removes the same handler delegates, so later tests in the Engine collection start from the
 * earlier state.
 */
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.DebugMenu;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;

namespace Tests.DebugTools
{
    /// <summary>The battle settings panel sends the kill and destroy orders the battle listens to and writes its toggles
    /// into the shared BattleSettingsData.</summary>
    [Collection("Engine")]
    public class DebugBattleSettingsTests
    {
        /// <summary>
        /// The order matters: the assert picks index 2 for destroying defending buildings and index
        /// 4 for killing attacking heroes.
        /// </summary>
        private static readonly string[] KEYS =
        {
            "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_SOLDIERS",
            "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_HEROS",
            "JALVEDOR.NC.Manager.BattleSettings.KILL_DEFENDING_BUILDINGS",
            "JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_SOLDIERS",
            "JALVEDOR.NC.Manager.BattleSettings.KILL_ATTACKING_HEROS",
        };

        [Fact]
        public void ButtonsSendKillOrdersAndTogglesWriteTheSharedSettings()
        {
            var sent = new List<string>();
            var handlers = new List<NotifyDelegate>();
            foreach (string key in KEYS)
            {
                // Each lambda captures its own iteration's key, so sent records which notification
                // arrived.
                NotifyDelegate handler = () => sent.Add(key);
                // The exact delegate instances are kept because RemoveListener in the finally
                // block needs them.
                handlers.Add(handler);
                NotificationCenter.Instance.AddListener(key, handler);
            }
            GameObject panel = new GameObject("battle_settings");
            panel.AddComponent<DebugBattleSettings>();
            BattleSettingsData settings = DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS).Data;
            // Saved before clicking, both to check that the toggle flipped it and to restore it
            // afterwards.
            bool retaliated = settings.DoUnitsRetaliate;
            try
            {

                // Clicks are only queued here; the single OnGUI message below processes them.
                GUI.Click("Kill Attacking Heros");
                GUI.Click("Destroy Buildings");
                GUI.Click(" Units Retaliate");
                GUI.Click(" Buildings");
                panel.SendMessage("OnGUI");

                // The heroes button is clicked first, yet the buildings order is recorded first,
                // so the order follows the panel's drawing order, not the click order.
                Assert.Equal(new[] { KEYS[2], KEYS[4] }, sent);
                Assert.Equal(!retaliated, settings.DoUnitsRetaliate);
                // Invincibility always reads false in this build, whatever the panel sets.
                Assert.False(settings.IsDefendingBuildingInvincible);
            }
            finally
            {
                GUI.ClearClicks();
                settings.DoUnitsRetaliate = retaliated;
                Object.DestroyImmediate(panel);
                for (int i = 0; i < KEYS.Length; i++)
                {
                    NotificationCenter.Instance.RemoveListener(KEYS[i], handlers[i]);
                }
            }
        }
    }
}
