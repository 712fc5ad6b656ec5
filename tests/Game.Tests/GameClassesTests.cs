using Data;
using Interface;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Issue 5: the slot crate timer, the campaign opponent, the cloud save's JSON and persistent damage, through their callers.</summary>
    public class GameClassesTests : GameTest
    {
        static PlayerManager player { get { return PlayerManager.Instance; } }
        static Database database { get { return DataManager.Instance.gameDatabase; } }

        [Fact]
        public void ASlotCrateIsReadyOnceItsOpeningTimeHasPassedOnTheEngineClockAndNotBefore()
        {
            Boot();
            player.AddCrateToTheQueene(CrateType.Free, 0);
            MenuManager.instance.ShowCratesMenu();
            player.OpenningCrateAtSlot(0);
            float time = database.cratesOpeningTimeCost[(int)CrateType.Free];

            Skip(time / 2);
            Assert.InRange((DataManager.Instance.slotCrateTime - UnbiasedTime.Instance.Now()).TotalSeconds, time / 2 - 0.1, time / 2 + 0.1);
            Skip(time / 2 - 1);
            Assert.Equal((int)CrateState.Processing, player.pendingCrates[0].crateState);
            Assert.Equal(0, player.processingSlot);

            Engine.RunSeconds(1.5f);
            Assert.Equal((int)CrateState.ReadyToCollect, player.pendingCrates[0].crateState);
            Assert.Equal(-1, player.processingSlot);
            Assert.False(PlayerPrefs.HasKey("slottimer"));
        }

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
            for (int i = 0; i < 3; i++)
            {
                player.UpdateOpponent();
                Deck deck = player.GetDeckFromNextEnemy();
                Assert.Equal(4, deck.cards.Count);
                foreach (Card card in deck.cards)
                    Assert.InRange(card.level, sector.enemyTroopsLvl.minLvl, Mathf.Min(sector.enemyTroopsLvl.maxLvl, database.GetMaxCardLvl(card.definition.rarity)));
            }

            player.UpdateOpponent(true);
            Deck boss = player.GetDeckFromNextEnemy();
            Assert.Equal(sector.bossUnits, boss.GetCardsIds());
            Assert.Equal(sector.bossUnitsLvl, boss.GetCardsLvl());

            SaveLoadManager.SaveAll();
            Boot();
            Assert.Equal(sector.bossUnits, player.activeCampaign.GetDeckOpponent().GetCardsIds());
            Assert.Equal(sector.bossUnitsLvl, player.activeCampaign.GetDeckOpponent().GetCardsLvl());
        }

        [Fact]
        public void TheFleetComesBackFromTheCloudSave()
        {
            Boot();
            Card card = player.fieldCards.collection.Find(c => !c.unlocked);
            player.IncrementUnitsOfCard(card.id, 3);
            FrigateData frigate = player.GetSelectableGameFrigates().Find(f => !f.unlocked);
            player.UnlockGameFrigate(frigate.frigateId);
            player.SaveToCloud();

            player.IncrementUnitsOfCard(card.id, 4);
            FrigateData other = player.GetSelectableGameFrigates().Find(f => !f.unlocked);
            player.UnlockGameFrigate(other.frigateId);
            player.LoadFromCloud();
            Assert.Equal(3, card.unitsForLvlUp);
            Assert.True(player.FrigateUnlocked(frigate.frigateId));
            Assert.False(player.FrigateUnlocked(other.frigateId));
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
            Events.SetPersistentDamage(target.entity, new PersistentDamage(source, WeaponType.Missile, 10f, 0.5f, 1.9f, null));

            Engine.RunSeconds(1.25f);
            Assert.Equal(hp - 20f, target.hp);
            Engine.RunSeconds(1.75f);
            Assert.Equal(hp - 30f, target.hp);
            Engine.RunSeconds(2f);
            Assert.Equal(hp - 30f, target.hp);
        }
    }
}
