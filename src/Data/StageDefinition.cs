/*
 * Builds the data for one battle at runtime: a frigate, one deck and behaviour data.
 * CreateRandomStage picks a frigate, either at random from those allowed by the player's campaign
 * sector or by id. It then draws a random database deck up to a sector derived from the campaign
 * sector and its influence, and upgrades the deck's levels. CreateNetworkStage instead takes the
 * frigate id and the exact card ids and levels. Both read the game database through DataManager,
 * so it must be loaded before either is called.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    //Holds the cards, the deck and other entity-specific data.
    //This data is not accessed from a data base but ingame, like in the arena
    //it is generated for each battle
    public class StageDefinition
    {
        #region Attributes
        [SerializeField]
        private string m_Name;
        [SerializeField]
        private int m_Id;
        [SerializeField]
        private FrigateData m_FrigateData;
        [SerializeField]
        private Deck m_Deck;
        [SerializeField]
        private BehaviourData m_BehaviourData;



        #endregion

        #region Properties
        public string name { get { return m_Name; } }
        public int id { get { return m_Id; } }
        public FrigateData frigateData { get { return m_FrigateData; } }
        public Deck deck { get { return m_Deck; } }
        public BehaviourData behaviourData { get { return m_BehaviourData; } }

        #endregion

        /// <summary>
        /// Private so that stages come only from the factories below or from serialization.
        /// </summary>
        private StageDefinition() { }
        
        public void ModifyDeck(Deck newDeck)
        {
            m_Deck = newDeck;
        }

        public static StageDefinition CreateRandomStage(int frigateId = -1, bool levelHard = false)
        {
            Database database = DataManager.Instance.gameDatabase;

            StageDefinition newStage = new StageDefinition();

            // A frigateId of -1 means pick at random; Random.Range with int arguments excludes its
            // upper bound, so with 4 filtered frigates the index is 0 to 3.
            if (frigateId == -1)
            {
                int randResult;

                List<Data.FrigateData> filteredFrigates = new List<Data.FrigateData>();
                int numAvailableFrigates = database.FilterFrigatesByMaxSector(filteredFrigates, (SectorType)PlayerManager.Instance.campaignSector);

                if (numAvailableFrigates > 0)
                {
                    randResult = Random.Range(0, numAvailableFrigates);
                    newStage.m_FrigateData = filteredFrigates[randResult];
                }
                else
                {
                    // When the sector filter yields none, any frigate in the database may be
                    // chosen instead.
                    randResult = Random.Range(0, database.frigates.Count);
                    newStage.m_FrigateData = database.frigates[randResult];
                }
            }
            else
            {
                // Lookup by id takes the first match; with no match m_FrigateData stays null.
                int frigateCount = database.frigates.Count;

                for (int i = 0; i < frigateCount; i++)
                {
                    if (database.frigates[i].frigateId == frigateId)
                    {
                        newStage.m_FrigateData = database.frigates[i];
                        break;
                    }
                }
            }
            int maxSector;

            // Sector10 never lets maxSector rise above it. Elsewhere, an influence
            // of 0.65 or more lets decks come from the next sector, e.g. sector 2 at 0.7 draws up
            // to sector 3.
            if (PlayerManager.Instance.campaignSector == (int)SectorType.Sector10)
            {
                maxSector = PlayerManager.Instance.campaignSector;
            }
            else if (PlayerManager.Instance.GetSectorInfluence(false) >= 0.65f)//random number to expand battle level
            {
                maxSector = PlayerManager.Instance.campaignSector + 1;
            }
            else
            {
                maxSector = PlayerManager.Instance.campaignSector;
            }

            //pick one random element from the list
            newStage.m_Deck = Data.Deck.Create(database.GetARandomDeck(maxSector));
            // levelHard is passed straight to the deck, which decides how the flag changes the
            // card levels.
            newStage.m_Deck.UpgradeDeckLvl(levelHard);

            return newStage;

        }


        public static StageDefinition CreateNetworkStage(int frigateId, int frigateLvl, int[] cardIds, int[] cardLvls)
        {

            Database database = DataManager.Instance.gameDatabase;

            StageDefinition newStage = new StageDefinition();

            int frigateCount = database.frigates.Count;

            for (int i = 0; i < frigateCount; i++)
            {
                if (database.frigates[i].frigateId == frigateId)
                {
                    newStage.m_FrigateData = database.frigates[i];
                    break;
                }
            }

            // No random choice is made here: the frigate comes from the id lookup above and the
            // deck from the given card ids and levels.
            newStage.m_Deck = Data.Deck.Create(cardIds, cardLvls);

            return newStage;
        }

    }
}
