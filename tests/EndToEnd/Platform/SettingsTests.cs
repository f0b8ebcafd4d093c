using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P44: the settings window's music switch pauses and resumes the game's music and keeps the choice in PlayerPrefs.</summary>
    public class SettingsTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void TheMusicSwitchPausesAndResumesTheMusicAndIsSavedInThePrefs()
        {
            SettingSection.OpenWindow();
            Assert.True(game.RunUntil(() => Object.FindObjectOfType<SettingSection>() != null));
            SettingSection section = Object.FindObjectOfType<SettingSection>();
            AudioSource music = GameObject.Find("_MusicAudioSource").GetComponent<AudioSource>();
            bool wasOn = SettingServices.Instance.isMusicOn;

            section.OnMusicButtonPress();
            string saved = PlayerPrefs.GetString(SettingServices.PREF_KEY_MUSIC);
            bool playing = music.isPlaying;
            string shown = section.MusicSwitch.spriteName;
            section.OnMusicButtonPress();
            bool resumed = music.isPlaying;
            WindowManager.Instance.PopAllDialogs();

            Assert.True(wasOn);
            Assert.Equal(("Off", false, "button_off"), (saved, playing, shown));
            Assert.True(resumed && PlayerPrefs.GetString(SettingServices.PREF_KEY_MUSIC) == "On");
        }
    }
}
