/*
 * Checks that the settings screen's music, sound, notification and language switches apply at
 * once, survive a new Boot, and switch back. The language index moves with the arrows and wraps at
 * both ends over indices 0 to 7. The label is read from a private Text field by name.
 */
using Interface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings: music, sound effects, notifications and language.</summary>
    public class SettingsTests : GameTest
    {
        static string LanguageLabel(MenuSettingsView settings)
        {
            return Engine.GetField<Text>(settings, "m_LblCurrentLanguage").text;
        }

        [Fact]
        public void SettingsSwitchOffOutliveARestartSwitchBackOnAndTheLanguageWraps()
        {
            Boot();
            MenuSettingsView settings = OpenSettings();
            Assert.Equal("LANGUAGE_0", LanguageLabel(settings));

            // Each Change call flips its profile, and one call from the default turns music,
            // effects and event notifications off. RightArrowClicked moves the language from 0 to
            // 1.
            settings.ChangeMusicProfile();
            settings.ChangeSoundFxProfile();
            settings.ChangeNotificationsProfile();
            settings.RightArrowClicked();
            Assert.False(AudioController.Instance.musicEnabled);
            Assert.True(AudioController.Instance.soundMuted);
            Assert.Equal(0, PlayerPrefs.GetInt("MusicProfile"));
            Assert.Equal(0, PlayerPrefs.GetInt("FxProfile"));
            Assert.False(player.AreEventNotificationsEnabled());
            Assert.Equal(0, PlayerPrefs.GetInt("eventNotif"));
            Assert.Equal(1, PlayerPrefs.GetInt("Lang"));
            Assert.Contains("[Language] SwitchLanguage ES", Engine.log);
            Assert.Equal("LANGUAGE_1", LanguageLabel(settings));

            Engine.log.Clear();
            // The log was cleared before this Boot, so the assert below shows the saved language
            // being applied again.
            Boot();
            settings = OpenSettings();
            Assert.False(AudioController.Instance.musicEnabled);
            Assert.True(AudioController.Instance.soundMuted);
            Assert.False(player.AreEventNotificationsEnabled());
            Assert.Equal(1, player.languageProfile);
            Assert.Contains("[Language] SwitchLanguage ES", Engine.log);

            // Two left steps from 1 go 1 to 0 to 7, wrapping to the last language, and a right
            // step from 7 wraps back to 0.
            settings.LeftArrowClicked();
            settings.LeftArrowClicked();
            Assert.Equal(7, player.languageProfile);
            Assert.Contains("[Language] SwitchLanguage KO", Engine.log);
            Assert.Equal("LANGUAGE_7", LanguageLabel(settings));
            settings.RightArrowClicked();
            Assert.Equal(0, player.languageProfile);
            Assert.True(Language.mustUpdateFont);
            settings.ChangeMusicProfile();
            Assert.True(AudioController.Instance.musicEnabled);
            settings.ChangeNotificationsProfile();
            Assert.True(player.AreEventNotificationsEnabled());
            // Turning notifications back on is expected to set showedOrbExPopUp as well.
            Assert.True(player.showedOrbExPopUp);
            Assert.Contains("[Audio] PlayMusic menu", Engine.log);
        }
    }
}
