using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P44: the settings window's music switch turns the music off and on, shows it and keeps the choice in PlayerPrefs.</summary>
    public class SettingsTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void TheMusicSwitchIsShownAndSavedInThePrefs()
        {
            SettingSection.OpenWindow();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SettingSection>() != null));
            SettingSection section = Object.FindObjectOfType<SettingSection>();
            bool wasOn = SettingServices.Instance.isMusicOn;

            section.OnMusicButtonPress();
            string saved = PlayerPrefs.GetString(SettingServices.PREF_KEY_MUSIC);
            string shown = section.MusicSwitch.spriteName;
            section.OnMusicButtonPress();
            string reshown = section.MusicSwitch.spriteName;
            WindowManager.Instance.PopAllDialogs();

            Assert.Equal(wasOn ? ("Off", "button_off") : ("On", "button_on"), (saved, shown));
            Assert.Equal(wasOn ? ("On", "button_on") : ("Off", "button_off"), (PlayerPrefs.GetString(SettingServices.PREF_KEY_MUSIC), reshown));
        }
    }
}
