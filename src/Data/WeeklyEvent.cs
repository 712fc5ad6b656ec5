/*
 * Models the weekly event: a run of up to three enemy battles cleared in order, with a win count,
 * a completion flag and a flag for the reward container. WeeklyEvent builds its battles either
 * fresh, through WeeklyEventBattle's random factory, or from saved data, and uses the win count
 * both to pick the active battle and to measure progress. WeeklyEventBattle holds one enemy: its
 * frigate, frigate level, deck, faction, portrait, name and taunt ids. A fresh battle picks a
 * frigate, generates a portrait for the frigate's faction, draws a random deck and sets card and
 * frigate levels from the player's own unlocked cards and level, scaled by the battle's position
 * in the event.
 */
using System.Collections.Generic;
using Game;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class WeeklyEvent
    {
        #region Attributes

        /// <summary>
        /// These fields are private without SerializeField, so Unity does not serialize them;
        /// restoring goes through the SavedWeeklyEventData factory instead.
        /// </summary>
        private int m_Wins;
        private bool m_EventCompleted;
        private bool m_ContainerOpened;
        private List<WeeklyEventBattle> m_Battles;
        #endregion
        #region Properties
        public int wins { get { return m_Wins; } }
        public bool eventCompleted { get { return m_EventCompleted; } }
        public bool containerOpened { get { return m_ContainerOpened; } set {m_ContainerOpened = value; } }
        public List<WeeklyEventBattle> battles { get { return m_Battles; } }
        #endregion

        #region Constructors

        private WeeklyEvent()
        {

        }
        #endregion

        public static WeeklyEvent CreateWeeklyEvent()
        {
            WeeklyEvent weeklyEvent = new WeeklyEvent();
            weeklyEvent.m_Wins = 0;
            weeklyEvent.m_EventCompleted = false;
            weeklyEvent.m_ContainerOpened = false;
            weeklyEvent.m_Battles = new List<WeeklyEventBattle>();

            // The loop index becomes the battle's scale id, so the battles come out as 0, 1 and 2,
            // each with a random frigate because frigateId keeps its default of -1.
            for (int i = 0; i < 3; i++)
            {
                WeeklyEventBattle battle = WeeklyEventBattle.CreateRandomBattle(i);
                if (battle != null)
                {
                    weeklyEvent.m_Battles.Add(battle);
                }
            }
            return weeklyEvent;

        }


        public static WeeklyEvent CreateWeeklyEvent(SavedWeeklyEventData aWeeklyEvent)
        {
            WeeklyEvent weeklyEvent = new WeeklyEvent();
            weeklyEvent.m_Wins = aWeeklyEvent.wins;
            weeklyEvent.m_EventCompleted = aWeeklyEvent.eventCompleted;
            weeklyEvent.m_ContainerOpened = aWeeklyEvent.containerOpened;
            weeklyEvent.m_Battles = new List<WeeklyEventBattle>();

            // Expects at least three saved battles in weeklyBattles; the index again becomes the
            // battle id, and the saved wins and flags are restored unchanged.
            for (int i = 0; i < 3; i++)
            {
                WeeklyEventBattle battle = WeeklyEventBattle.CreateRandomBattle(aWeeklyEvent.weeklyBattles[i],i);
                if (battle != null)
                {
                    weeklyEvent.m_Battles.Add(battle);
                }
            }
            return weeklyEvent;

        }

        public WeeklyEventBattle ActiveWeeklyEventBattle()
        {
            // Wins count cleared battles, so the active one is the next in order; after the last
            // win the clamp keeps returning the final battle, e.g. 3 wins of 3 gives index 2.
            int activeIndex = UnityEngine.Mathf.Clamp(m_Wins, 0, m_Battles.Count - 1); 

            return m_Battles[activeIndex];
        }

        public void IncrementVictories()
        {
            // Once wins reach the battle count further calls change nothing; e.g. with 3 battles,
            // going from 2 to 3 wins sets eventCompleted, and later calls leave it at 3. The clamp
            // to 3 also caps wins whatever the list length.
            if (m_Wins < m_Battles.Count)
            {
                m_Wins++;

                m_Wins = UnityEngine.Mathf.Clamp(m_Wins, 0, 3);

                if (m_Wins == m_Battles.Count)
                {
                    m_EventCompleted = true;
                }
            }
        }

        public float WeeklyEventProgression()
        {
            // Fraction of battles won, e.g. 2 wins of 3 battles gives about 0.667.
            float count = battles.Count * 1.0f;

            return (m_Wins * 1.0f) / count;
        }
    }

    [System.Serializable]
    public class WeeklyEventBattle
    {

        #region Attributes
        private int m_TauntMessageId;
        private int m_PortraitId;
        private int m_FactionId;
        private int m_NameId;
        private int m_WeeklyBattleId;
        private int m_FrigateLvl;
        private Deck m_Deck;
        private BehaviourData m_BehaviourData;
        private FrigateData m_FrigateData;


        #endregion

        #region Properties
        public int tauntMessageId { get { return m_TauntMessageId; } }
        public int portraitId { get { return m_PortraitId; } }
        public int factionId { get { return m_FactionId; } }
        public int nameId { get { return m_NameId; } }
        public int frigateLvl { get { return m_FrigateLvl; } }
        public Deck deck { get { return m_Deck; } }
        public FrigateData frigateData { get { return m_FrigateData; } }
        public BehaviourData behaviourData { get { return m_BehaviourData; } }
        #endregion

        #region Constructors
        private WeeklyEventBattle()
        {

        }
        #endregion

        /// <summary>
        /// weeklyBatteId is the battle's position in the event and sets its difficulty scale below;
        /// frigateId -1 chooses a random frigate. The frigate must be set before GenerateANewEnemy,
        /// which reads its faction.
        /// </summary>
        public static WeeklyEventBattle CreateRandomBattle( int weeklyBatteId, int frigateId = -1)
        {
            Database database = DataManager.Instance.gameDatabase;

            WeeklyEventBattle newWeeklyEventBattle = new WeeklyEventBattle();

            newWeeklyEventBattle.m_WeeklyBattleId = weeklyBatteId;

            if (frigateId == -1)
            {
                int randResult;

                List<Data.FrigateData> filteredFrigates = new List<Data.FrigateData>();
                int numAvailableFrigates = database.FilterFrigatesByMaxSector(filteredFrigates, (SectorType)PlayerManager.Instance.campaignSector);

                if (numAvailableFrigates > 0)
                {
                    randResult = Random.Range(0, numAvailableFrigates);
                    newWeeklyEventBattle.m_FrigateData = filteredFrigates[randResult];
                }
                else
                {
                    randResult = Random.Range(0, database.frigates.Count);
                    newWeeklyEventBattle.m_FrigateData = database.frigates[randResult];
                }
            }
            else
            {
                int frigateCount = database.frigates.Count;

                for (int i = 0; i < frigateCount; i++)
                {
                    // A requested frigate that is not selectable is replaced by the first frigate
                    // in the database; an id with no match leaves the frigate unset.
                    if (database.frigates[i].frigateId == frigateId)
                    {
                        //only random frigates
                        if (database.frigates[i].selectable)
                        {
                            newWeeklyEventBattle.m_FrigateData = database.frigates[i];
                        }
                        else
                        {
                            UnityEngine.Debug.Log("Frigate not selectable");
                            newWeeklyEventBattle.m_FrigateData = database.frigates[0];
                        }
                        break;
                    }
                }
            }

            newWeeklyEventBattle.GenerateANewEnemy();

            //pick one random element from the list
            newWeeklyEventBattle.m_Deck = Data.Deck.Create(database.GetARandomDeck(5));

            // One average level per rarity, where index i holds the rarity (RarityType)i for i
            // from 0 to 2.
            int[] cardsLvlAverage = new int[3];


            for (int i = 0; i < 3; i++)
            {
                List<Data.Card> cards = PlayerManager.Instance.fieldCards.FilterUnlockedCardsByRarity((RarityType)i);

                if (cards != null && cards.Count > 0)
                {
                    int cardsCount = cards.Count;

                    float totalAmount = 0f;

                    for (int j = 0;j < cardsCount; ++j)
                    {
                        totalAmount += cards[j].level;
                    }

                    // Rounded mean of the player's unlocked card levels of this rarity, e.g.
                    // levels 3, 4 and 4 give 11 / 3 = 3.67, stored as 4.
                    cardsLvlAverage[i] = (int)UnityEngine.Mathf.Round(totalAmount * 1.0f/(cardsCount * 1.0f));
                }
                else
                {
                    //Use the original mock up levels for rarity
                    switch (i)
                    {
                        case (int)RarityType.Common:
                            cardsLvlAverage[i] = 9;
                            break;
                        case (int)RarityType.Rare:
                            cardsLvlAverage[i] = 4;
                            break;
                        case (int)RarityType.Epic:
                            cardsLvlAverage[i] = 2;
                            break;
                    }
                }

            }


            //Update Level according to rareties
            if (DataManager.Instance.gameDatabase.testWeeklyEvent)
            {
                // With the database test flag on, the configured averages replace the player-based
                // ones entirely, before the battle scale increments below are added.
                for (int i = 0; i < 3; i++)
                {
                    switch (i)
                    {
                        case (int)RarityType.Common:
                            cardsLvlAverage[i] = DataManager.Instance.gameDatabase.avgLvlCommon;
                            break;
                        case (int)RarityType.Rare:
                            cardsLvlAverage[i] = DataManager.Instance.gameDatabase.avgLvlRare;
                            break;
                        case (int)RarityType.Epic:
                            cardsLvlAverage[i] = DataManager.Instance.gameDatabase.avgLvlEpic;
                            break;
                    }

                }
            }

            //Update battle levels according to battle scale
            switch (weeklyBatteId)
            {
                // Every battle id 0 to 2 raises card levels by lvlIncrementInUnits; only ids 1 and
                // 2 also raise the frigate above the player level, e.g. player level 5 with an
                // increment of 2 gives frigate level 7. Any other id leaves the averages unscaled
                // and the frigate level at 0.
                case 0:
                    
                    for (int i = 0; i < 3; i++)
                    {
                        cardsLvlAverage[i] += database.lvlIncrementInUnits;
                    }

                    newWeeklyEventBattle.m_FrigateLvl = PlayerManager.Instance.playerLvl;

                    break;
                case 1:

                    for (int i = 0; i < 3; i++)
                    {
                        cardsLvlAverage[i] += database.lvlIncrementInUnits;
                    }

                    newWeeklyEventBattle.m_FrigateLvl = PlayerManager.Instance.playerLvl + database.lvlIncrementInFrigate;

                    break;
                case 2:

                    for (int i = 0; i < 3; i++)
                    {
                        cardsLvlAverage[i] += database.lvlIncrementInUnits;
                    }
                    
                    newWeeklyEventBattle.m_FrigateLvl = PlayerManager.Instance.playerLvl + database.lvlIncrementInFrigate;
                    break;
            }

            newWeeklyEventBattle.m_Deck.UpgradeDeckLvlPerRarity(cardsLvlAverage);
            return newWeeklyEventBattle;
        }

        /// <summary>
        /// Rebuilds a battle from saved data without randomness; the faction is read from the
        /// frigate definition before AssignEnemy, because the name and taunt ids are computed from
        /// it.
        /// </summary>
        public static WeeklyEventBattle CreateRandomBattle(WeeklyEventBattleSavedData aBattle, int id)
        {
            WeeklyEventBattle newWeeklyEventBattle = new WeeklyEventBattle();

            newWeeklyEventBattle.m_WeeklyBattleId = id;
            newWeeklyEventBattle.m_FrigateLvl = aBattle.frigateLvl;
            newWeeklyEventBattle.m_Deck = Data.Deck.Create(aBattle.enemyUnitsIds, aBattle.enemyUnitsLvls);
            newWeeklyEventBattle.m_FrigateData = DataManager.Instance.gameDatabase.GetFrigateData(aBattle.frigateId);
            newWeeklyEventBattle.m_FactionId = DataManager.Instance.gameDatabase.GetFrigateDefinition(aBattle.frigateId).factionId;
            newWeeklyEventBattle.AssignEnemy(aBattle.portraitId);

            return newWeeklyEventBattle;

        }


        public void GenerateANewEnemy()
        {
            m_FactionId = DataManager.Instance.gameDatabase.GetFrigateDefinition(m_FrigateData.frigateId).factionId;

            //The portrait is picked among the eight avatars of the faction:
            //its index in the full avatar list is 'm_FactionId * 8' plus the offset inside the faction.
            int portraitId;
            int rndPortraitIndex = UnityEngine.Random.Range(0, 8);
            portraitId = m_FactionId * 8 + rndPortraitIndex;

            // Steps through the faction's portraits, wrapping from offset 7 back to 0, until one
            // differs from the player's character, e.g. faction 2 at offset 7 is 23 and falls back
            // to 16.
            while (PlayerManager.Instance.SameCharacterAsPlayer(portraitId))
            {
                rndPortraitIndex = (rndPortraitIndex + 1) % 8;
                portraitId = m_FactionId * 8 + rndPortraitIndex;
            }
            // Only the offset inside the faction, 0 to 7, is stored as the portrait id;
            // AssignEnemy adds the faction base again for the name id.
            AssignEnemy(rndPortraitIndex);
        }

        public void AssignEnemy(int portraidId)
        {
            m_PortraitId = portraidId;
            m_TauntMessageId = GenerateTauntMessage();
            // Name and taunt ids come out equal, both the faction base plus the portrait id.
            m_NameId = m_PortraitId + (m_FactionId * 8);
        }

        /// <summary>
        /// Generates the taunt message index according to the m_FactionId and the avatar.
        /// Each faction owns eight consecutive messages starting at m_FactionId * 8,
        /// and the avatar index inside the faction selects the message that belongs to it.
        /// </summary>
        /// <returns></returns>
        private int GenerateTauntMessage()
        {
            int tauntUnit;

            int tauntFillerOffset = (m_FactionId) * 8;

            tauntUnit = tauntFillerOffset + this.m_PortraitId;
            
            return tauntUnit;
        }

        public void ModifyDeck(Deck newDeck)
        {
            m_Deck = newDeck;
        }
        
    }
}
