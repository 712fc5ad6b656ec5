/*
 * Owns the player's card collection and the four card ids that form the current deck, and answers
 * queries over them: deck level bounds, filters by type, rarity, sector and unlock state, and
 * random picks for store and daily-deal offers. Most Filter and Extract methods clear a
 * caller-supplied list, fill it and return its count, so one list can be reused across calls.
 * Cards are matched by id. State is saved and restored either as CardData arrays or as an encoded
 * MinCardInfo JSON string, and restoring only updates cards already in the collection, never
 * adding new ones.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Talsarex;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Data {

    [System.Serializable]
    public class FieldCardCollection {
        /// <summary>
        /// One card id per deck slot, written at the int value of each CardPosition; slots hold
        /// ids, not cards, and are resolved against m_Collection on each use.
        /// </summary>
        [SerializeField] private int[] m_DeckIds = new int[4];

        [SerializeField] private List<Card> m_Collection = new List<Card>();

        private FieldCardCollection() { }

        public List<Card> collection => m_Collection;

        /// <summary>
        /// Fills the new collection through AddCardsToCollection, so each card gets its database
        /// definition and cards that Contains already finds are skipped.
        /// </summary>
        public static FieldCardCollection Create(List<Card> cards) {
            var newFieldCardCollection = new FieldCardCollection();
            newFieldCardCollection.collection.Clear();
            newFieldCardCollection.AddCardsToCollection(cards);
            return newFieldCardCollection;
        }

        /// <summary>
        /// Lowest level among deck slots whose id is in the collection; unknown ids are skipped,
        /// and if none resolve the result stays int.MaxValue. GetMaxUnitLvlCurrentDeck mirrors this
        /// and returns int.MinValue in that case.
        /// </summary>
        public int GetMinUnitLvlCurrentDeck(){
            int minLvl = int.MaxValue;
            
            for (int i = 0; i < 4; i++) {
                var aCard = GetCard(m_DeckIds[i]);
                if(aCard != null && aCard.level <= minLvl) {
                    minLvl = aCard.level;
                }
            }
            
            return minLvl;
        }
        
        public int GetMaxUnitLvlCurrentDeck() {
            int maxLvl = int.MinValue;

            for(int i = 0; i < 4; i++) {
                var aCard = GetCard(m_DeckIds[i]);
                if(aCard != null && aCard.level >= maxLvl) {
                    maxLvl = aCard.level;
                }
            }

            return maxLvl;
        }

        /// <summary>
        /// Cards come back in slot order. A slot id matching nothing adds nothing, so the list can
        /// hold fewer than four, and an id matching several entries adds each one.
        /// </summary>
        public List<Card> GetSelectedCardsForBattle() {
            int idToCompare;
            Card cardToProcess;
            List<Card> selectedCards = new List<Card>();

            int collectionCount = m_Collection.Count;

            for(int i = 0; i < 4; i++) {
                idToCompare = m_DeckIds[i];
                for(int j = 0; j < collectionCount; j++) {
                    cardToProcess = m_Collection[j];
                    
                    if(cardToProcess.id == idToCompare) {
                        selectedCards.Add(cardToProcess);
                    }
                }
            }

            return selectedCards;
        }

        public int GetUnlockedCards() {
            int amount = 0;
            for(int i = 0; i < m_Collection.Count; i++) {
                var card = m_Collection[i];
                if(card.unlocked) {
                    amount++;
                }
            }
            return amount;
        }

        public int GetTotalCollectionSize() {
            return m_Collection.Count;
        }

        /// <summary>
        /// The four slot setters only overwrite the stored id; they do not check that the id exists
        /// in the collection or fits the slot.
        /// </summary>
        public void ChangeLaner(int cardId) {
            m_DeckIds[(int)CardPosition.Laner] = cardId;
        }

        public void Change3Laner(int cardId) {
            m_DeckIds[(int)CardPosition.ThreeLaner] = cardId;
        }

        public void ChangeInstant(int cardId) {
            m_DeckIds[(int)CardPosition.Instant] = cardId;
        }

        public void ChangeArtifact(int cardId) {
            m_DeckIds[(int)CardPosition.Artifact] = cardId;
        }

        /// <summary>
        /// Every card, locked or not, is forced to level 13.
        /// </summary>
        public void ForceCollectionLvlToMax() {
            foreach(var card in m_Collection) {
                card.ForceLevel(13);
            }
        }

        /// <summary>
        /// Unlike AddCardsToCollection, this adds the card without assigning a definition, leaving
        /// whatever the caller set.
        /// </summary>
        public void AddCardToCollection(Card aCard) {
            if(!m_Collection.Contains(aCard)) {
                m_Collection.Add(aCard);
            }
        }

        public void AddCardsToCollection(List<Card> cards) {
            foreach(var newCard in cards) {
                if(!m_Collection.Contains(newCard)) {
                    newCard.AssignDefinition(DataManager.Instance.gameDatabase.GetCardDefinition(newCard.id));
                    m_Collection.Add(newCard);
                }
            }
        }

        /// <summary>
        /// Unlocks every collection card with that id; an unknown id changes nothing.
        /// </summary>
        public void UnlockCard(int cardIdToUnlock) {
            foreach(var card in m_Collection) {
                if(card.id == cardIdToUnlock) {
                    card.unlocked = true;
                }
            }
        }

        /// <summary>
        /// Dispatches on the CardType value; any other value returns 0 without clearing result, so
        /// entries from an earlier call stay in it.
        /// </summary>
        public int FilterCardsByType(List<Card> result, int type, bool onlyUnlocked = false) {
            switch(type) {
                case (int)CardType.Laner: {
                    return ExtractLaners(result, onlyUnlocked);
                }

                case (int)CardType.ThreeLaner: {
                    return ExtractThreeLaners(result, onlyUnlocked);
                }

                case (int)CardType.Titan: {
                    return ExtractTitans(result, onlyUnlocked);
                }

                case (int)CardType.Instant: {
                    return ExtractInstants(result, onlyUnlocked);
                }
                default: return 0;
            }
        }

        public int FilterCardsByRarity(List<Card> result, RarityType rarity) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].definition.rarity == rarity) {
                    result.Add(m_Collection[i]);
                }
            }
            return result.Count;
        }

        /// <summary>
        /// Filters listToFilter rather than the collection and drops cards that report
        /// MaxLevelReached, so GetRandomCards and the offer builders never pick a maxed card.
        /// </summary>
        public int FilterCardsByRarity(List<Card> result, RarityType rarity, List<Card> listToFilter) {
            result.Clear();
            int collectionCount = listToFilter.Count;

            for(int i = 0; i < collectionCount; i++) {
                if(listToFilter[i].definition.rarity == rarity && !listToFilter[i].MaxLevelReached()) {
                    result.Add(listToFilter[i]);
                }
            }
            return result.Count;
        }

        /// <summary>
        /// Keeps only cards whose minNeededSector equals aSector exactly.
        /// </summary>
        public int FilterCardsBySector(List<Card> result, SectorType aSector) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].definition.minNeededSector == aSector) {
                    result.Add(m_Collection[i]);
                }
            }
            return result.Count;
        }

        /// <summary>
        /// Compares sectors as ints, keeping every card whose minNeededSector is at or below
        /// aSector.
        /// </summary>
        public int FilterCardsSetByMaxSector(List<Card> result, SectorType aSector) {
            int sectorIndex = (int)aSector;

            result.Clear();
            int cardSectorType;
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                cardSectorType = (int)m_Collection[i].definition.minNeededSector;
                
                if(cardSectorType <= sectorIndex) {
                    result.Add(m_Collection[i]);
                }
            }

            return result.Count;
        }

        /// <summary>
        /// Returns one random card, not a list, of the requested rarity from sector-eligible,
        /// non-maxed cards, or null when the sector filter keeps nothing.
        /// </summary>
        public Card GetRandomCards(int currentSector, RarityType rarity) {
            List<Card> filteredCards = new List<Card>();
            filteredCards.Clear();
            List<Card> resultList = new List<Card>();
            resultList.Clear();

            int filteredCardsBySectorCount;
            filteredCardsBySectorCount = FilterCardsSetByMaxSector(filteredCards, (SectorType)currentSector);
            
            if(filteredCardsBySectorCount > 0) {
                int filteredListByTypeCount = FilterCardsByRarity(resultList, rarity, filteredCards);
                if(filteredListByTypeCount > 0) {
                    var idx = Random.Range(0, filteredListByTypeCount);

                    return resultList[idx];
                }
                // Falls back one rarity step, clamped to 0..3: rarity value 2 retries with 1.
                // Rarity 0 clamps to itself, so its retry repeats the empty search and the method
                // returns null.
                int newRarityIdx = Mathf.Clamp((int)rarity - 1, 0, 3);
                filteredListByTypeCount = FilterCardsByRarity(resultList, (RarityType)newRarityIdx, filteredCards);
                if(filteredListByTypeCount > 0) {
                    var idx = Random.Range(0, filteredListByTypeCount);

                    return resultList[idx];
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a daily deal of one random common and one random rare from sector-eligible,
        /// non-maxed cards, skipping a rarity with no candidates. Returns an empty list when both
        /// are missing, and null when no card passes the sector filter.
        /// </summary>
        public List<Card> CardsToOfferAsDailyDeal(int currentSector) {
            List<Card> filteredLegendaryCards = new List<Card>();
            filteredLegendaryCards.Clear();
            List<Card> filteredCards = new List<Card>();
            filteredCards.Clear();
            List<Card> filteredCommonCards = new List<Card>();
            filteredCommonCards.Clear();
            int filteredListByTypeCount;
            List<Card> filteredRareCards = new List<Card>();
            filteredRareCards.Clear();
            int filteredByRareAmount;
            
            int filteredCardsBySectorCount;
            filteredCardsBySectorCount = FilterCardsSetByMaxSector(filteredCards, (SectorType)currentSector);
            
            if(filteredCardsBySectorCount > 0) {
                int idx;
                
                filteredListByTypeCount = FilterCardsByRarity(filteredCommonCards, RarityType.Common, filteredCards);
                if(filteredListByTypeCount > 0) {
                    int lastRandomValue = -1;

                    for(int i = 0; i < 1; i++) {
                        idx = Random.Range(0, filteredListByTypeCount);
                        if (lastRandomValue == idx) {
                            idx = (idx + 1) % filteredListByTypeCount;
                        }
                        
                        filteredLegendaryCards.Add(filteredCommonCards[idx]);
                        lastRandomValue = idx;
                    }
                }

                filteredByRareAmount = FilterCardsByRarity(filteredRareCards, RarityType.Rare, filteredCards);
                if(filteredByRareAmount > 0) {
                    filteredLegendaryCards.Add(filteredRareCards[Random.Range(0, filteredByRareAmount)]);
                }

                return filteredLegendaryCards;
            }
            return null;
        }

        /// <summary>
        /// Builds up to two commons, two rares and two epics, in that order, from sector-eligible,
        /// non-maxed cards; returns null when no card passes the sector filter.
        /// </summary>
        public List<Card> CardsToOfferInTheStore(int currentSector) {
            List<Card> filteredLegendaryCards = new List<Card>();
            filteredLegendaryCards.Clear();
            List<Card> filteredCards = new List<Card>();
            filteredCards.Clear();
            List<Card> filteredCommonCards = new List<Card>();
            filteredCommonCards.Clear();
            int filteredListByTypeCount;
            List<Card> filteredRareCards = new List<Card>();
            filteredRareCards.Clear();
            
            int filteredCardsBySectorCount;
            filteredCardsBySectorCount = FilterCardsSetByMaxSector(filteredCards, (SectorType)currentSector);
            
            if(filteredCardsBySectorCount > 0) {
                int idx;
                
                filteredListByTypeCount = FilterCardsByRarity(filteredCommonCards, RarityType.Common, filteredCards);
                if(filteredListByTypeCount > 0) {
                    int lastRandomValue = -1;

                    // If the second draw repeats the first index it moves on one, wrapping: with
                    // three candidates, first pick 2 and second roll 2 becomes (2 + 1) % 3 = 0.
                    // With one candidate both picks are the same card.
                    for(int i = 0; i < 2; i++) {
                        idx = Random.Range(0, filteredListByTypeCount);
                        if (lastRandomValue == idx) {
                            idx = (idx + 1) % filteredListByTypeCount;
                        }
                        
                        filteredLegendaryCards.Add(filteredCommonCards[idx]);
                        lastRandomValue = idx;
                    }
                }

                filteredListByTypeCount = FilterCardsByRarity(filteredRareCards, RarityType.Rare, filteredCards);
                if(filteredListByTypeCount > 0) {
                    int lastRandomValue = -1;

                    for(int i = 0; i < 2; i++) {
                        idx = Random.Range(0, filteredListByTypeCount);
                        if (lastRandomValue == idx) {
                            idx = (idx + 1) % filteredListByTypeCount;
                        }
                        
                        filteredLegendaryCards.Add(filteredRareCards[idx]);
                        lastRandomValue = idx;
                    }
                }

                // Reuses filteredRareCards for epics; FilterCardsByRarity clears it first, and the
                // rare picks were already copied into the output.
                filteredListByTypeCount = FilterCardsByRarity(filteredRareCards, RarityType.Epic, filteredCards);
                if(filteredListByTypeCount > 0) {
                    int lastRandomValue = -1;

                    for(int i = 0; i < 2; i++) {
                        idx = Random.Range(0, filteredListByTypeCount);
                        if (lastRandomValue == idx) {
                            idx = (idx + 1) % filteredListByTypeCount;
                        }
                        
                        filteredLegendaryCards.Add(filteredRareCards[idx]);
                        lastRandomValue = idx;
                    }
                }

                
                return filteredLegendaryCards;
            }
            return null;
        }

        /// <summary>
        /// Linear search for the first card with cardId, or null; GetCardFromCollection does the
        /// same.
        /// </summary>
        public Card GetCard(int cardId) {
            for(int i = 0, l = m_Collection.Count; i < l; i++) {
                if(m_Collection[i].id == cardId) {
                    return m_Collection[i];
                }
            }

            return null;
        }

        public List<Card> GetUnlockedCardsInCollection() {
            List<Card> result = new List<Card>();
            result.Clear();
            for(int i = 0, l = m_Collection.Count; i < l; i++) {
                if(m_Collection[i].unlocked) {
                    result.Add(m_Collection[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new list of unlocked cards of one rarity; maxed cards are kept.
        /// </summary>
        public List<Card> FilterUnlockedCardsByRarity(RarityType aRarity) {
            List<Card> result = new List<Card>();
            result.Clear();

            for(int i = 0, l = m_Collection.Count; i < l; i++) {
                if(m_Collection[i].unlocked && m_Collection[i].definition.rarity == aRarity) {
                    result.Add(m_Collection[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Among filteredCards, picks the non-maxed card of the given rarity, with minNeededSector
        /// at or below the player's campaign sector, that needs the fewest units to level up; the
        /// strict comparison keeps the first card on ties.
        /// </summary>
        public Card ExtractCardWithLessUnits(List<Card> filteredCards, RarityType rarity) {
            Card resultCard = null;
            int lessUnits = int.MaxValue;
            int cardSectorType;
            int filteredCardsCount = filteredCards.Count;
            
            for(int i = 0; i < filteredCardsCount; i++) {
                cardSectorType = (int)filteredCards[i].definition.minNeededSector;

                if(filteredCards[i].definition.rarity == rarity && !filteredCards[i].MaxLevelReached() && cardSectorType <= PlayerManager.Instance.campaignSector && filteredCards[i].unitsForLvlUp < lessUnits) {
                    resultCard = filteredCards[i];
                    lessUnits = filteredCards[i].unitsForLvlUp;
                }
            }

            // Falls back to unlocked commons, unless this call already searched them; returns
            // null when no unlocked common qualifies.
            if(resultCard == null) {
                List<Card> unlockedCards = GetUnlockedCardsInCollection();
                // The second test ends the recursion: when the fallback search of unlocked commons
                // also fails, that call sees Common with an equal sequence and returns null
                // instead of recursing again.
                if(rarity != RarityType.Common || !unlockedCards.SequenceEqual(filteredCards)) {
                    resultCard = ExtractCardWithLessUnits(unlockedCards, RarityType.Common);
                }
            }

            return resultCard;
        }

        /// <summary>
        /// Clears result and adds each card whose GetCardType is ThreeLaner, only unlocked ones
        /// when onlyUnlocked is set; the Laner, Titan and Instant versions below work the same way.
        /// </summary>
        public int ExtractThreeLaners(List<Card> result, bool onlyUnlocked = false) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].GetCardType() == (int)CardType.ThreeLaner) {
                    if(onlyUnlocked) {
                        if(m_Collection[i].unlocked) {
                            result.Add(m_Collection[i]);
                        }
                    } else {
                        result.Add(m_Collection[i]);
                    }
                }
            }
            return result.Count;
        }

        public int ExtractLaners(List<Card> result, bool onlyUnlocked = false) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].GetCardType() == (int)CardType.Laner) {
                    if(onlyUnlocked) {
                        if(m_Collection[i].unlocked) {
                            result.Add(m_Collection[i]);
                        }
                    } else {
                        result.Add(m_Collection[i]);
                    }
                }
            }
            return result.Count;
        }

        public int ExtractTitans(List<Card> result, bool onlyUnlocked = false) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].GetCardType() == (int)CardType.Titan) {
                    if(onlyUnlocked) {
                        if(m_Collection[i].unlocked) {
                            result.Add(m_Collection[i]);
                        }
                    } else {
                        result.Add(m_Collection[i]);
                    }
                }
            }
            return result.Count;
        }

        public int ExtractInstants(List<Card> result, bool onlyUnlocked = false) {
            result.Clear();
            int collectionCount = m_Collection.Count;
            
            for(int i = 0; i < collectionCount; i++) {
                if(m_Collection[i].GetCardType() == (int)CardType.Instant) {
                    if(onlyUnlocked) {
                        if(m_Collection[i].unlocked) {
                            result.Add(m_Collection[i]);
                        }
                    } else {
                        result.Add(m_Collection[i]);
                    }
                }
            }
            return result.Count;
        }

        /// <summary>
        /// One CardData per collection card, in collection order; InitCardsWithCardData applies
        /// such an array back by card id.
        /// </summary>
        public CardData[] GetCardsDataToSave() {
            CardData[] dataToSave;
            int totalCount = m_Collection.Count;
            dataToSave = new CardData[totalCount];

            for(int i = 0; i < totalCount; i++) {
                dataToSave[i] = new CardData(m_Collection[i]);
            }

            return dataToSave;
        }

        public Card GetCardFromCollection(int cardId) {
            for(int i = 0, collectionCount = m_Collection.Count; i < collectionCount; i++) {
                if(m_Collection[i].id == cardId) {
                    return m_Collection[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Saved entries whose id is not in the collection are skipped, and cards without a saved
        /// entry keep their state.
        /// </summary>
        public void InitCardsWithCardData(CardData[] savedCardsInfo) {
            int savedCardsInfoLength = savedCardsInfo.Length;
            for(int i = 0; i < savedCardsInfoLength; i++) {
                Card aCard = GetCardFromCollection(savedCardsInfo[i].cardId);
                if(aCard != null) {
                    aCard.InitWithCardData(savedCardsInfo[i]);
                }
            }
        }

        /// <summary>
        /// Applies the saved unlocked flag, level and units to every collection card with that id;
        /// an unknown id is ignored.
        /// </summary>
        public void InitCollectionCard(MinCardInfo cardInfo) {
            for(int i = 0, collectionCount = m_Collection.Count; i < collectionCount; i++) {
                if(m_Collection[i].id == cardInfo.cardId) {
                    m_Collection[i].unlocked = cardInfo.cardUnlocked;
                    m_Collection[i].ForceLevel(cardInfo.cardLevel);
                    m_Collection[i].SetUnitsForLvlUp(cardInfo.cardUnits);
                }
            }
        }

        /// <summary>
        /// Snapshots each card as a MinCardInfo, writes the array as JSON and passes it through
        /// Utils.Base64Encode; a null collection yields an empty array.
        /// </summary>
        public string ConvertToJSON() {
            List<MinCardInfo> filteredCardList = new List<MinCardInfo>();
            if(m_Collection != null) {
                for(int i = 0, l = m_Collection.Count; i < l; i++) {
                    filteredCardList.Add(MinCardInfo.Create(m_Collection[i]));
                }
            }

            string jsonToConvert = JSONUtils.ToJson<MinCardInfo>(filteredCardList.ToArray(), true);
            return Utils.Base64Encode(jsonToConvert);
        }

        /// <summary>
        /// Reverses ConvertToJSON and applies each entry through InitCollectionCard, so it only
        /// updates existing cards and must run after the collection is filled.
        /// </summary>
        public void InitCollectionWithJSON(string jsonString) {
            string jsonToParse = Utils.Base64Decode(jsonString);
            MinCardInfo[] jsonCollection = JSONUtils.FromJson<MinCardInfo>(jsonToParse);

            for(int i = 0; i < jsonCollection.Length; i++) {
                InitCollectionCard(jsonCollection[i]);
            }
        }
    }
}
