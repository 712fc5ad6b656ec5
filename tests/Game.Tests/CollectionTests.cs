/*
 * Drives the collection tab of the menu scene as taps do: upgrading a card, unlocking a frigate
 * and editing the second deck, then relaunching with Boot to check what the player's saved data
 * keeps. OpenCollection switches to tab 0 and sets the selector toggles by hand before calling
 * SelectorClicked, so the chosen list is shown. Shown and CardTile pick tiles out of a view's
 * private arrays by activeSelf and by their private m_Card or m_Frigate field. Units, coins and
 * gems are set through the player object one short of or just past each threshold the tests check.
 */
using System.Linq;
using Data;
using Interface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Card upgrade, frigates and the level-up view, deck editing, from the collection tab of scene 0.</summary>
    public class CollectionTests : GameTest
    {
        /// <summary>The tab's shown tiles of one list: cards ("m_CardCollection", "m_LockedCards") or frigates ("m_FrigateCollection", "m_BlockedFrigates").</summary>
        static T[] Shown<T>(Component list, string field) where T : Component
        {
            // Returns the active tiles in array order.
            return Engine.GetField<T[]>(list, field).Where(view => view.gameObject.activeSelf).ToArray();
        }

        static void OpenCollection(int selector = 0)
        {
            MenuManager.instance.ActiveTab(0);
            MenuManager.instance.TabClicked(0);
            Toggle[] toggles = Engine.GetField<Toggle[]>(Find<CollectionViewManager>(), "m_Toggles");
            // Every toggle is set, with only the selector's one on; the frigate tests pass 4, and
            // the deck test passes the card's type.
            for (int i = 0; i < toggles.Length; i++)
                toggles[i].isOn = i == selector;
            Find<CollectionViewManager>().SelectorClicked(selector);
        }

        static FieldCardView CardTile(Card card)
        {
            // First throws if the card has no visible tile.
            return Shown<FieldCardView>(Find<FieldCardsCollectionFilteredView>(), "m_CardCollection").First(view => Engine.GetField<Card>(view, "m_Card") == card);
        }

        [Fact]
        public void UpgradingACardSpendsUnitsAndCreditsGivesXpShowsTheLevelUpAndIsSaved()
        {
            Boot();
            OpenCollection();
            FieldCardView tile = Shown<FieldCardView>(Find<FieldCardsCollectionFilteredView>(), "m_CardCollection")[0];
            Card card = Engine.GetField<Card>(tile, "m_Card");
            // Three units past the need, so three remain after the upgrade.
            player.IncrementUnitsOfCard(card.id, card.GetUnitsForLvlUp() + 3);
            // Experience one point short of the first player level, so the upgrade's experience
            // reaches level 1: if playerLvlPoints[0] is 100, lvlPoints becomes 99.
            player.IncrementPlayerLvlPoints(database.playerLvlPoints[0] - 1);
            int cost = database.GetCreditsCostForLvlUp(card.definition.rarity, card.level);
            int coins = player.playerCoins, level = card.level, points = player.lvlPoints;
            // Tile, then reduced info, then more info, then upgrade, in the order the taps go.
            Click(tile);
            Find<CardReducedInfo>().BtnMoreInfoPressed();
            Find<DetailedFieldCardOverview>().UpgradeBtnClicked();
            Engine.RunSeconds(2);

            Assert.Equal(level + 1, card.level);
            Assert.Equal(3, card.unitsForLvlUp);
            Assert.Equal(coins - cost, player.playerCoins);
            // The experience gained is the card rarity's amount for the new level.
            Assert.Equal(points + database.GetXpGainedForLvl(card.definition.rarity, level + 1), player.lvlPoints);
            Assert.Equal(1, player.playerLvl);
            Assert.Equal(MenuType.PlayerLvlUpView, MenuManager.instance.currentMenu);
            Assert.True(Logged("PlayerLvlUpView PlayerLevelUp ReachedLvl_1"));
            // The level-up view shows exactly one active frigate tile.
            Assert.Single(Engine.GetField<FrigateCardView[]>(Find<PlayerLvlUpView>(), "m_FilteredSet"), view => view.gameObject.activeSelf);
            Find<PlayerLvlUpView>().ContinueBtnClicked();
            // Continue returns to the card overview.
            Assert.Equal(MenuType.CardOverview, MenuManager.instance.currentMenu);

            // After a relaunch the new level and the three surplus units are read back.
            Boot();
            Assert.Equal(level + 1, player.GetCard(card.id).level);
            Assert.Equal(3, player.GetCard(card.id).unitsForLvlUp);
            Assert.Equal(1, player.playerLvl);
        }

        [Fact]
        public void AnUpgradeIsRefusedOneUnitShortOrOneCreditShort()
        {
            Boot();
            Card card = player.GetSelectedCards()[0];
            // One unit short of the need.
            player.IncrementUnitsOfCard(card.id, card.GetUnitsForLvlUp() - 1);
            MenuManager.instance.ShowCardOverview(card);
            Find<DetailedFieldCardOverview>().UpgradeBtnClicked();
            Assert.True(Logged("UpgradeBtnClicked NotEnoughUnitsOfCard_"));

            player.IncrementUnitsOfCard(card.id, 1);
            int cost = database.GetCreditsCostForLvlUp(card.definition.rarity, card.level);
            // UpdatePlayerCoins takes a change, so this sets coins to cost - 1: with 500 coins and
            // cost 200 the change is -301, leaving 199.
            player.UpdatePlayerCoins(cost - 1 - player.playerCoins);
            MenuManager.instance.ShowCardOverview(card);
            Find<DetailedFieldCardOverview>().UpgradeBtnClicked();
            Engine.RunSeconds(2);
            Assert.True(Logged("UpgradeBtnClicked NotEnoughCreditsForCard_"));
            // The refused upgrade leaves level, units and coins as they were.
            Assert.Equal(0, card.level);
            Assert.Equal(card.GetUnitsForLvlUp(), card.unitsForLvlUp);
            Assert.Equal(cost - 1, player.playerCoins);
        }

        [Fact]
        public void AFrigateIsUnlockedWithGemsAndRefusedWithoutThem()
        {
            Boot();
            OpenCollection(4);
            FrigateCardView tile = Shown<FrigateCardView>(Find<FrigateCardsCollectionView>(), "m_BlockedFrigates")[0];
            FrigateData frigate = Engine.GetField<FrigateData>(tile, "m_Frigate");
            // Gems set to one short of the frigate's unlock cost, the same way as the coins above.
            player.UpdatePlayerGems(frigate.unlockCost - 1 - player.playerGems);
            Click(tile);
            Find<DetailedFrigateOverview>().UnlockBtnClicked();
            Engine.RunSeconds(2);
            Assert.True(Logged("UnlockBtnClicked Not_Enough_Gems_For_Frigate_"));
            Assert.False(player.FrigateUnlocked(frigate.frigateId));

            // Eleven more gems give unlockCost + 10; ten left after unlocking shows exactly
            // unlockCost was charged.
            player.UpdatePlayerGems(11);
            Find<DetailedFrigateOverview>().UnlockBtnClicked();
            Engine.RunSeconds(2);
            Assert.True(player.FrigateUnlocked(frigate.frigateId));
            Assert.Equal(10, player.playerGems);

            Boot();
            Assert.True(player.FrigateUnlocked(frigate.frigateId));
            Assert.Equal(10, player.playerGems);
        }

        [Fact]
        public void ACardAndAFrigatePutIntoTheSecondDeckAreSaved()
        {
            Boot();
            // A card outside the selected deck, given one unit, and a locked frigate unlocked
            // directly, so both can be put into a deck.
            Card card = player.fieldCards.collection.First(c => !player.GetSelectedCards().Contains(c));
            player.IncrementUnitsOfCard(card.id, 1);
            FrigateData frigate = player.GetSelectableGameFrigates().First(f => !f.unlocked);
            player.UnlockGameFrigate(frigate.frigateId);

            OpenCollection(card.GetCardType());
            // SwapDeck(1) selects the second deck before either Use press.
            Find<DeckViewManager>().SwapDeck(1);
            Click(CardTile(card));
            Find<CardReducedInfo>().BtnUsePressed();
            OpenCollection(4);
            Click(Shown<FrigateCardView>(Find<FrigateCardsCollectionView>(), "m_FrigateCollection").First(view => Engine.GetField<FrigateData>(view, "m_Frigate").frigateId == frigate.frigateId));
            Find<FrigateReducedInfo>().BtnUsePressed();
            Engine.RunSeconds(1);

            Boot();
            // After a relaunch the second deck is current and holds both the card and the frigate.
            Assert.Equal(1, player.currentDeck);
            Assert.Contains(card.id, player.GetSelectedCardsIds());
            Assert.Equal(frigate.frigateId, player.GetFrigateFromActiveDeck().frigateId);
        }
    }
}
