using System.Collections.Generic;
using System.Linq;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Language;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>
    /// The settings window's music switch turns the music off and on, shows it and keeps the choice in PlayerPrefs;
    /// its language button opens the language window, whose choice of a language with texts reloads them (and builds the gift
    /// box again: an offered rating reward is asked for, then listed).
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
            SelectLanguageSection languages = OpenLanguages(game);
            languages.OnSelectGerman();
            game.RunUntil(() => reloaded != null, 1);
            (string, bool) afterGerman = (reloaded ?? LanguageSystem.Instance.Language, Screens.TopName() == "SelectLanguage");
            TextDataBag texts = GameData.Instance.Textdata;
            languages.OnSelectEnglish();
            bool closed = game.RunUntil(() => reloaded != null && Screens.TopName() == "Setting");
            NotificationCenter.Instance.RemoveListener(LanguageSystem.LANGUAGE_RELOADED, onReloaded);
            string flag = Screens.Top<SettingSection>()?.LanguageFlag.spriteName;
            WindowManager.Instance.PopAllDialogs();

            Assert.Equal(("en", true), afterGerman);
            Assert.True(closed);
            Assert.Equal("en", reloaded);
            Assert.NotSame(texts, GameData.Instance.Textdata);
            Assert.Equal("flag_en", flag);
            thrown.None();
        }

        /// <summary>
        /// The service offers the rating reward: the loader's check takes the offer and the gift box built again on a language
        /// choice holds the reward; at its might the game asks once to rate the game (confirmed, the SDK's rating opens), and
        /// after the next build a change of the player's data lists the reward's row in the gift box.
        /// </summary>
        [Fact]
        public void AnOfferedRatingRewardIsAskedForAtItsMightThenListed()
        {
            using Thrown thrown = new Thrown();
            System.Action rebuild = () =>
            {
                OpenLanguages(game).OnSelectEnglish();
                Screens.PopAll(game);
            };
            System.Action<PlayerSave> stronger = s => s.Might = System.Math.Max(s.Might, (uint)GiftBoxManager.NEEDED_MIGHT_BEFORE_PROMPT_TO_RATE_APP) + 1;
            game.Servers.Http.RatingOpen = true;
            AccountTests.Check(game);
            game.Servers.Http.RatingOpen = false;
            rebuild();
            game.ServerSetsMoney(GameServer.MoneyType.Might, stronger);
            Assert.True(game.RunUntil(() => Screens.Top<PromptPopup>() != null));
            string asked = Screens.Top<PromptPopup>().ContentsLabel.text;
            int calls = IGGSDKPlugin.Calls.Count;
            Screens.Top<PromptPopup>().OnConfirmButton();
            string[] rated = IGGSDKPlugin.Calls.Skip(calls).ToArray();

            rebuild();
            game.ServerSetsMoney(GameServer.MoneyType.Might, stronger);
            string row = RewardTests.Row(RewardTests.OpenGiftBox(game).GiftsRoot, 1)?.text;
            Screens.PopAll(game);
            // The client takes the service's flag back off.
            AccountTests.Check(game);

            Assert.Equal(TextHelper.GetText(1961), asked);
            Assert.Equal(new[] { "RateUs" }, rated);
            Assert.Equal("Rate the game 0/1 +5", row);
            thrown.None();
        }

        /// <summary>Opens the settings window from the main menu's button, then its language window, and gives the language window.</summary>
        private static SelectLanguageSection OpenLanguages(StartedGame pGame)
        {
            Object.FindObjectOfType<MainMenu>().OnSettingButtonPress();
            Assert.True(pGame.RunUntil(() => Screens.TopName() == "Setting"));
            Object.FindObjectOfType<SettingSection>().OnLanguageButtonPress();
            Assert.True(pGame.RunUntil(() => Screens.TopName() == "SelectLanguage"));
            return Object.FindObjectOfType<SelectLanguageSection>();
        }
    }
}
