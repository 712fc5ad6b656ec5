/*
 * Checks a first launch: Boot yields a player whose coins and gems equal the Database's initial
 * values, with four selected cards and a frigate in the active deck, the Splash menu open and a
 * deals file written to the data path.
 */
using System.IO;
using Data;
using Interface;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: scene 0 makes a new player from the Database.</summary>
    public class BootTests : GameTest
    {
        [Fact]
        public void FirstBootMakesANewPlayerFromTheDatabase()
        {
            Boot();
            Assert.Equal(database.playerInitialCoins, player.playerCoins);
            Assert.Equal(database.playerInitialGems, player.playerGems);
            Assert.Equal(4, player.GetSelectedCards().Count);
            Assert.NotNull(player.GetFrigateFromActiveDeck());
            Assert.Equal(MenuType.Splash, MenuManager.instance.currentMenu);
            Assert.True(File.Exists(Path.Combine(m_DataPath, "dealsInfo.tsa")));
        }
    }
}
