using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>
    /// P44: the settings window's music switch turns the music off and on, shows it and keeps the choice in PlayerPrefs;
    /// its language button opens the language window, whose choice of a language with texts reloads them.
    /// </summary>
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

        [Fact]
        public void ALanguageWithoutTextsKeepsTheCurrentOneAndEnglishReloadsItsTexts()
        {
            using Thrown thrown = new Thrown();
            string reloaded = null;
            NotifyDelegate<string> onReloaded = pLanguage => reloaded = pLanguage;
            NotificationCenter.Instance.AddListener(LanguageSystem.LANGUAGE_RELOADED, onReloaded);
            Object.FindObjectOfType<MainMenu>().OnSettingButtonPress();
            Assert.True(game.RunUntil(() => Screens.TopName() == "Setting"));
            SettingSection section = Object.FindObjectOfType<SettingSection>();

            section.OnLanguageButtonPress();
            Assert.True(game.RunUntil(() => Screens.TopName() == "SelectLanguage"));
            SelectLanguageSection languages = Object.FindObjectOfType<SelectLanguageSection>();
            languages.OnSelectGerman();
            game.RunUntil(() => reloaded != null, 1);
            (string, bool) afterGerman = (reloaded ?? LanguageSystem.Instance.Language, Screens.TopName() == "SelectLanguage");
            TextDataBag texts = GameData.Instance.Textdata;
            languages.OnSelectEnglish();
            bool closed = game.RunUntil(() => reloaded != null && Screens.TopName() == "Setting");
            NotificationCenter.Instance.RemoveListener(LanguageSystem.LANGUAGE_RELOADED, onReloaded);
            string flag = section.LanguageFlag.spriteName;
            WindowManager.Instance.PopAllDialogs();

            Assert.Equal(("en", true), afterGerman);
            Assert.True(closed);
            Assert.Equal("en", reloaded);
            Assert.NotSame(texts, GameData.Instance.Textdata);
            Assert.Equal("flag_en", flag);
            thrown.None();
        }
    }
}
