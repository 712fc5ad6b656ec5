/*
 * Drives the player profile screen through its view methods and checks what reaches the player
 * object and PlayerPrefs. The helpers reach private fields by name through Engine.GetField, so
 * renaming those fields breaks these tests. Both tests call BtnPhotoClicked before clicking a
 * portrait.
 */
using Interface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player profile: name and portrait.</summary>
    public class ProfileTests : GameTest
    {
        PlayerProfileView OpenProfile()
        {
            Boot();
            Find<GameEventViewManager>().PlayerNameClicked();
            return Find<PlayerProfileView>();
        }

        static void Rename(PlayerProfileView profile, string name)
        {
            // The text is set first because UpdatePlayerName takes no argument, and the tests
            // expect it to act on whatever the input field holds.
            Engine.GetField<InputField>(profile, "m_PlayerName").text = name;
            profile.UpdatePlayerName();
        }

        static void ClickPortrait(int faction, int portrait)
        {
            // The portrait views sit in one flat array with eight per faction, so faction 5,
            // portrait 1 gives index 5 * 8 + 1 = 41. OnPointerClick gets null as its event data.
            Engine.GetField<PortraitView[]>(Find<PortraitViewManager>(), "m_Portraits")[faction * 8 + portrait].OnPointerClick(null);
        }

        [Fact]
        public void TheProfileRenamesThePlayerAndPicksAnUnlockedPortrait()
        {
            PlayerProfileView profile = OpenProfile();
            Assert.Equal(Data.MenuType.PlayerProfile, MenuManager.instance.currentMenu);
            Assert.Equal(player.playerName, Engine.GetField<InputField>(profile, "m_PlayerName").text);

            Rename(profile, "Commander");
            profile.BtnPhotoClicked();
            ClickPortrait(5, 1);

            Assert.Equal("Commander", player.playerName);
            Assert.Equal("Commander", PlayerPrefs.GetString("PlayerName"));
            Assert.Equal(1, PlayerPrefs.GetInt("nameSet"));
            Assert.Equal(5, PlayerPrefs.GetInt("PlayerFactionId"));
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerPortraitId"));
            Assert.Equal(5, player.factionId);
            Assert.Equal(1, player.portraitId);
        }

        [Fact]
        public void NamesOutsideThreeToTenCharactersAndLockedPortraitsAreRefused()
        {
            PlayerProfileView profile = OpenProfile();
            string name = player.playerName;

            Rename(profile, "");
            Assert.Equal("NAME_CANNOT_BE_EMPTY", Warning());
            Rename(profile, "Al");
            Assert.Equal("NAME_INVALID_SIZE", Warning());
            // "Commander11" has eleven characters, one past the limit. Its rejection is checked
            // through the unchanged name and the absent nameSet key rather than a warning.
            Rename(profile, "Commander11");
            Assert.Equal(name, player.playerName);
            Assert.False(PlayerPrefs.HasKey("nameSet"));

            profile.BtnPhotoClicked();
            ClickPortrait(0, 0);
            Assert.Equal("LOCKED_AVATAR", Warning());
            Assert.False(player.SavedPortraitInfo());
        }
    }
}
