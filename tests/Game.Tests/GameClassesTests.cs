/*
 * Checks the campaign opponent PlayerManager builds for the current sector. Ordinary draws must be
 * four-card decks whose levels stay within the sector's range, capped by each card rarity's
 * maximum. The boss deck must match the sector definition and come back unchanged after a save and
 * reboot. A second test spawns a CPU unit and applies the same missile persistent damage twice,
 * showing that only one instance ticks.
 */
using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The campaign opponent and persistent damage, through their callers (the slot crate timer: CratesTests; the cloud save's JSON: SaveTests).</summary>
    public class GameClassesTests : GameTest
    {
        [Fact]
        public void TheCampaignOpponentHasFourCardsAtItsSectorsLevelsAndComesBackAfterARestart()
        {
            Boot();
            player.inTutorial = false;
            player.playingCampaign = true;
            player.gameMode = GameMode.OnlineCampaign;
            player.UpdateCampaignSector();
            player.UpdateCampaignSector();
            SectorDefinition sector = database.sectors[player.campaignSector];
            // Three draws are checked, since each UpdateOpponent call builds a fresh deck.
            for (int i = 0; i < 3; i++)
            {
                player.UpdateOpponent();
                Deck deck = player.GetDeckFromNextEnemy();
                Assert.Equal(4, deck.cards.Count);
                foreach (Card card in deck.cards)
                    Assert.InRange(card.level, sector.enemyTroopsLvl.minLvl, Mathf.Min(sector.enemyTroopsLvl.maxLvl, database.GetMaxCardLvl(card.definition.rarity)));
            }

            // With true the drawn opponent is the sector's boss, whose card ids and levels come
            // straight from the sector definition.
            player.UpdateOpponent(true);
            Deck boss = player.GetDeckFromNextEnemy();
            Assert.Equal(sector.bossUnits, boss.GetCardsIds());
            Assert.Equal(sector.bossUnitsLvl, boss.GetCardsLvl());

            SaveLoadManager.SaveAll();
            // The reboot reloads the active campaign from disk, so the boss deck must have been
            // saved by SaveAll.
            Boot();
            Assert.Equal(sector.bossUnits, player.activeCampaign.GetDeckOpponent().GetCardsIds());
            Assert.Equal(sector.bossUnitsLvl, player.activeCampaign.GetDeckOpponent().GetCardsLvl());
        }

        [Fact]
        public void PersistentDamageHurtsATargetEveryTickUntilItExpiresOncePerSource()
        {
            Boot();
            MenuManager.instance.GoToBattle();
            Engine.RunSeconds(1);
            Entity source = GameArea.instance.GetFrigate(PlayerType.Human).target.entity;
            Target target = Events.SpawnEntity(PlayerType.Cpu, GameManager.instance.GetCardDefinition(0), 0, new Vector3(-5000, 0, -5000), Quaternion.identity).GetComponent<Target>();
            float hp = target.hp;
            Events.SetPersistentDamage(target.entity, new PersistentDamage(source, WeaponType.Missile, 10f, 0.5f, 1.9f, null));
            // The second identical source adds nothing: damage stays at 10 per 0.5-second tick for
            // a 1.9-second lifetime.
            Events.SetPersistentDamage(target.entity, new PersistentDamage(source, WeaponType.Missile, 10f, 0.5f, 1.9f, null));

            // Trace: ticks at 0.5 and 1.0 seconds cost 20 by 1.25 seconds, and the tick at 1.5
            // brings the total to 30 by 3.0 seconds. The lifetime then ends, so by 5.0 seconds the
            // total is still 30.
            Engine.RunSeconds(1.25f);
            Assert.Equal(hp - 20f, target.hp);
            Engine.RunSeconds(1.75f);
            Assert.Equal(hp - 30f, target.hp);
            Engine.RunSeconds(2f);
            Assert.Equal(hp - 30f, target.hp);
        }
    }
}
