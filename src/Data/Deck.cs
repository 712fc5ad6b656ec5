/*
 * Holds a named list of cards and applies bulk work to it: per-frame updates, cooldown changes and
 * level assignment for preset or enemy decks. Most methods index exactly the first four entries of
 * m_Cards, so any list used must hold at least four cards. The level setters read sector tables
 * and win counts from DataManager and PlayerManager and roll UnityEngine.Random, so those
 * singletons must be ready first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Talsarex;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Data {
    [Serializable]
    public class Deck {
        [SerializeField] private string m_DeckName;

        [SerializeField] private List<Card> m_Cards;

        public string deckName => m_DeckName;

        public List<Card> cards => m_Cards;

        private Deck() { }

        /// <summary>
        /// Keeps the caller's list itself, not a copy; the name is always set to "default".
        /// </summary>
        public static Deck Create(List<Card> listOfCards) {
            return new Deck() {
                m_DeckName = "default",
                m_Cards = listOfCards
            };
        }

        /// <summary>
        /// Shares the source deck's list rather than copying it, so level changes made through
        /// either deck show in both.
        /// </summary>
        public static Deck Create(Deck aDeck) {
            return new Deck() {
                m_DeckName = "default",
                m_Cards = aDeck.cards
            };
        }

        /// <summary>
        /// cardsIds[i] and cardsLvls[i] describe slot i, and both arrays need at least four
        /// entries; GetCardsIds and GetCardsLvl produce matching arrays. Each card gets its
        /// database definition before its level is forced.
        /// </summary>
        public static Deck Create(int[] cardsIds, int[] cardsLvls) {
            var newDeck = new Deck();

            newDeck.m_DeckName = "default";
            newDeck.m_Cards = new List<Card>();

            for(int i = 0; i < 4; i++) {
                Card aCard = Card.CreateACard(cardsIds[i]);
                aCard.SetDefinition(DataManager.Instance.gameDatabase.GetCardDefinition(cardsIds[i]));
                aCard.ForceLevel(cardsLvls[i]);
                newDeck.m_Cards.Add(aCard);
            }

            return newDeck;
        }

        /// <summary>
        /// Averages the first four levels: levels 3, 4, 5 and 6 give 18 / 4 = 4.5.
        /// </summary>
        public float GetAvgDeckLvl() {
            float totalLvl = 0f;
            for(int k = 0; k < 4; k++) {
                totalLvl += m_Cards[k].level;
            }

            return totalLvl * 1f / 4f;
        }

        public void Init(Player player) {
            foreach(var card in m_Cards) {
                card.Init(player);
            }
        }

        public void Update() {
            foreach(var card in m_Cards) {
                card.Update();
            }
        }

        /// <summary>
        /// A type of -2 matches every card; otherwise a card changes only if its definition's
        /// "type" property equals type, and a card without that property never matches.
        /// </summary>
        public void UpdateCooldown(int type, float amount) {
            foreach(var card in m_Cards) {
                if(type == -2 || card.definition.GetProperty("type")?.intValue == type) {
                    card.UpdateCooldown(amount);
                }
            }
        }

        public void ApplyWeeklyModifier(float amount) {
            foreach(var card in m_Cards) {
                card.ModifyWeeklyEventCooldownBoost(amount);
            }
        }

        public void UpgradeDeckLvl(bool levelHard = false) {
            for(int i = 0; i < 4; i++) {
                m_Cards[i].ForceLevel(
                    DataManager.Instance.gameDatabase.GetLvlAccordingSector(PlayerManager.Instance.campaignSector,
                        m_Cards[i].definition.rarity, PlayerManager.Instance.GetSectorInfluence(false), levelHard));
            }
        }

        /// <summary>
        /// Indices 0, 1 and 2 hold the levels for Common, Rare and Epic; cards of any other rarity
        /// keep their level.
        /// </summary>
        public void UpgradeDeckLvlPerRarity(int[] rarityLvl) {
            for(int i = 0; i < 4; i++) {
                switch(m_Cards[i].definition.rarity) {
                    case RarityType.Common: m_Cards[i].ForceLevel(rarityLvl[0]); break;
                    case RarityType.Rare: m_Cards[i].ForceLevel(rarityLvl[1]); break;
                    case RarityType.Epic: m_Cards[i].ForceLevel(rarityLvl[2]); break;
                }
            }
        }
        
        public void ForceUnitLvl(int desireLvl) {
            for(int i = 0; i < 4; i++) {
                m_Cards[i].ForceLevel(desireLvl);
            }
        }

        /// <summary>
        /// Each card gets avgHumanLvl, plus one when consecutive wins reach campaignWinningSpree
        /// and a fresh Random.value roll is at least 0.75. The integer Random.Range excludes its
        /// upper bound, so avgHumanLvl 5 gives Range(5, 6), which is 5, and 6 with the bonus.
        /// </summary>
        public void ForceDeckLvl(int avgHumanLvl) {
            int newCardLvl;
            var clampedHumanLvl = Mathf.Clamp(avgHumanLvl, 0, int.MaxValue);
            int chanceToAddLvl = 0;
            for(int i = 0; i < 4; i++) {
                float winStreakChance = Random.value;
                if(DataManager.Instance.GetConsecutiveWins() >= DataManager.Instance.gameDatabase.campaignWinningSpree && winStreakChance >= 0.75f) {
                    chanceToAddLvl = 1;
                }
                else {
                    chanceToAddLvl = 0;
                }
                newCardLvl = Random.Range(clampedHumanLvl, avgHumanLvl + 1) + chanceToAddLvl;
                m_Cards[i].ForceLevel(newCardLvl);
            }
        }

        public void ForceDeckLvlForWeeklyEventBattle(int[] avgCardLvl) {
            int lvl;
            int sector = PlayerManager.Instance.campaignSector;
            for(int i = 0; i < 4; i++) {
                lvl = (int)m_Cards[i].definition.rarity;
            }
        }

        /// <summary>
        /// Each card's level is rolled from the current sector's band for its rarity, read from
        /// sectors[campaignSector].enemyLvlPerRarity[rarity].
        /// </summary>
        public void ForceDeckLvlFakeOnline(int avgHumanLvl) {
            int min;
            int max;
            int rarity;
            int chanceToAddLvl;
            int currentLvl;
            float winStreakChance;
            int sector = PlayerManager.Instance.campaignSector;
            
            for(int i = 0; i < 4; i++) {
                rarity = (int)m_Cards[i].definition.rarity;
                min = DataManager.Instance.gameDatabase.sectors[sector].enemyLvlPerRarity[rarity].minLvl;
                max = DataManager.Instance.gameDatabase.sectors[sector].enemyLvlPerRarity[rarity].maxLvl;

                winStreakChance = Random.value;
                // With the streak bonus, Range(max - 1, max + 1) yields max - 1 or max, and the
                // added one lands on max or max + 1; otherwise any level from min to max.
                if(DataManager.Instance.GetConsecutiveWins() >= DataManager.Instance.gameDatabase.campaignWinningSpree && winStreakChance >= 0.75f) {
                    chanceToAddLvl = 1;
                    currentLvl = Random.Range(max - 1, max + 1) + chanceToAddLvl;
                }
                else {
                    chanceToAddLvl = 0;
                    currentLvl = Random.Range(min, max + 1) + chanceToAddLvl;
                }

                // A roll below the player's average is raised: for rarity index other than 0 the
                // average is clamped into the band, topping out at max + 1 after a bonus, so min
                // 3, max 6, average 8 and roll 4 give 6. For rarity 0 the unclamped average is
                // used half the time.
                if(currentLvl < avgHumanLvl) {
                    if(rarity != 0) {
                        if(chanceToAddLvl == 1) {
                            currentLvl = Mathf.Clamp(avgHumanLvl, min, max + 1);
                        } else {
                            currentLvl = Mathf.Clamp(avgHumanLvl, min, max);
                        }
                    }
                    else {
                        if(Random.value <= 0.5f) {
                            currentLvl = avgHumanLvl;
                        }
                    }
                }
                m_Cards[i].ForceLevel(currentLvl);
            }

        }
        
        private void SetLvlForHardMode(int newLvl) {
            for(int i = 0; i < 4; i++) {
                m_Cards[i].ForceLevel(newLvl);
            }
        }

        public int[] GetCardsIds() {
            int[] ids = new int[4];
            for(int i = 0; i < 4; i++) {
                ids[i] = m_Cards[i].id;
            }
            return ids;
        }

        public int[] GetCardsLvl() {
            int[] lvls = new int[4];
            for(int i = 0; i < 4; i++) {
                lvls[i] = m_Cards[i].level;
            }
            return lvls;
        }

        /// <summary>
        /// Picks uniformly among matching cards, or returns null. The lazy query is enumerated by
        /// both Count and ElementAt, so predicate must answer the same way each time.
        /// </summary>
        public Card GetCard(Func<Card, bool> predicate) {
            var filteredDeck = m_Cards.Where(predicate);
            int count = filteredDeck.Count();
            return count > 0 ? filteredDeck.ElementAt(Random.Range(0, count)) : null;
        }

        /// <summary>
        /// Picks a random ready card matching predicate; if none, a random ready card from the
        /// whole deck; null only when no card is ready. Candidates are ordered by "type", highest
        /// first, with a missing property counted as 0, before the random index is drawn.
        /// </summary>
        public Card GetAvailableCard(Func<Card, bool> predicate) {
            var filteredDeck = m_Cards.Where(predicate).Where(i => i.ready);
            int count = filteredDeck.Count();
           
            if(count <= 0) {
                var anyCard = m_Cards.Where(i => i.ready);
                int anyCardsCountAgain = anyCard.Count();
                if(anyCardsCountAgain <= 0) {
                    return null;
                }
                anyCard = anyCard.OrderByDescending(o => o.definition.GetProperty("type")?.intValue ?? 0);
                return anyCard.ElementAt(UnityEngine.Random.Range(0, anyCard.Count()));
            }
            filteredDeck = filteredDeck.OrderByDescending(o => o.definition.GetProperty("type")?.intValue ?? 0);
            return filteredDeck.ElementAt(Random.Range(0, count));
        }
    }
}
