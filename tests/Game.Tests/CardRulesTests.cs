/*
 * Checks card levels and cooldowns. One test pushes a legendary card through its rarity's unit
 * table with the overview's upgrade button, adding exactly the units each next level needs plus a
 * surplus of five, and checks that the surplus carries over and the top level holds. The other
 * starts a battle and checks that a deck card's currentTime advances one second per engine second,
 * scaled by the cooldown boost.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A card's levels and units through the collection view (refused one unit short: CollectionTests), and its cooldown in a battle.</summary>
    public class CardRulesTests : GameTest
    {
        /// <summary>
        /// Opens the card's overview and presses its upgrade button.
        /// </summary>
        static void Upgrade(Card card)
        {
            MenuManager.instance.ShowCardOverview(card);
            Find<DetailedFieldCardOverview>().UpgradeBtnClicked();
        }

        [Fact]
        public void ACardClimbsItsRaritysUnitTableAndStopsAtItsTopLevel()
        {
            Boot();
            player.UpdatePlayerCoins(100000);
            Card card = player.fieldCards.collection.Find(c => c.definition.rarity == RarityType.Legendary);
            int top = database.GetMaxCardLvl(RarityType.Legendary);
            // Five units past the first level's need: if level 0 needs 2 units, 7 are added and 5
            // remain after the first upgrade.
            player.IncrementUnitsOfCard(card.id, database.GetUnitsNeededForLvlUp(RarityType.Legendary, 0) + 5);
            for (int level = 0; level < top; level++)
            {
                Upgrade(card);
                Assert.Equal(level + 1, card.level);
                Assert.Equal(5, card.unitsForLvlUp);
                player.IncrementUnitsOfCard(card.id, database.GetUnitsNeededForLvlUp(RarityType.Legendary, level + 1));
            }
            // At the top level a further upgrade must change neither the level nor the units.
            int units = card.unitsForLvlUp;
            Upgrade(card);
            Assert.Equal(top, card.level);
            Assert.Equal(units, card.unitsForLvlUp);
            Assert.Equal(0, player.GetUpgradeableUnits());
        }

        [Fact]
        public void InBattleACardsCooldownRunsWithTheLoopAtTheBattlesBoostSpeed()
        {
            Boot();
            MenuManager.instance.GoToBattle();
            Engine.RunFrames(2);
            Card card = BattleManager.instance.GetPlayer(PlayerType.Human).deck.cards.OrderBy(c => c.buffedTime).Last();
            float start = card.currentTime;
            Engine.RunSeconds(1);
            Assert.InRange(card.currentTime, start + 0.99f, start + 1.01f);

            // After ModifyCooldownBoost(2f), one engine second adds about two, taking currentTime
            // from start + 1 to start + 3.
            player.ModifyCooldownBoost(2f);
            Engine.RunSeconds(1);
            Assert.InRange(card.currentTime, start + 2.98f, start + 3.02f);
            // A full buffedTime more leaves the card ready, with currentTime stopped at
            // buffedTime.
            Engine.RunSeconds(card.buffedTime);
            Assert.True(card.ready);
            Assert.Equal(card.buffedTime, card.currentTime);
        }
    }
}
