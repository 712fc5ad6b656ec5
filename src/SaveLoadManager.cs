/*
 * Stores player progress as separate BinaryFormatter files under Application.persistentDataPath,
 * one .tsa file per area. Each save builds a snapshot object whose constructor copies current
 * values from PlayerManager.Instance, then writes it with File.Create, replacing any earlier file.
 * Each load returns null when its file is absent or holds an object of another type, and otherwise
 * returns the object. Delete methods remove a file only if it exists, and DeleteAll also wipes
 * PlayerPrefs. PlayerManager.Instance must be ready before any save, since every snapshot
 * constructor reads it.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;
using Game;

//Manages the saving and loading of the game
public static  class SaveLoadManager
{  
    public static int s_SerializerVersion = 1;
    /// <summary>
    /// SaveAll writes this value to the PlayerPrefs key SerializerVersion.
    /// </summary>
    public static int s_LastSerializerVersion = 2;

    public static void SaveAll()
    {
        // The version key is written and flushed before any file is saved, so it is already
        // updated even if a later save throws.
        PlayerPrefs.SetInt("SerializerVersion", s_LastSerializerVersion);
        PlayerPrefs.Save();

        // The saves run in sequence, so an exception in one stops every save after it in this
        // list.
        SavePlayerData();
        SaveCards();
        SaveEvents();
        SaveCampaign();     
        SaveFrigates();    
        SaveCrates();
        SaveDeals();
        SaveDecks();
        SaveWeeklyEvent();
        SaveDailyRewads();
   }

    #region SAVE
    /// <summary>
    /// Each save follows the same pattern: construct the snapshot, which reads live state, then
    /// serialize it whole into its own file.
    /// </summary>
    public static void SavePlayerData()
    {
        PlayerData data = new PlayerData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            // File.Create truncates an existing file, so the old save is gone as soon as this call
            // returns.
            FileStream file = File.Create(Application.persistentDataPath + "/playerInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }   

    /// <summary>
    /// Writes the card list taken from PlayerManager.Instance.fieldCards to cardsInfo.tsa.
    /// </summary>
    public static void SaveCards()
    {
        SavedCardsGame data = new SavedCardsGame();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/cardsInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes frigate ids and unlock flags to frigatesInfo.tsa.
    /// </summary>
    public static void SaveFrigates()
    {
        SavedGameFrigates data = new SavedGameFrigates();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/frigatesInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes the active event and the game event list to eventsInfo.tsa.
    /// </summary>
    public static void SaveEvents()
    {
        SavedGameEvents data = new SavedGameEvents();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/eventsInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

   /// <summary>
   /// Writes the SavedCampaignData snapshot to campaignInfo.tsa.
   /// </summary>
   public static void SaveCampaign()
   {
       SavedCampaignData data = new SavedCampaignData();
       if (data != null)
       {
           BinaryFormatter bf = new BinaryFormatter();

           FileStream file = File.Create(Application.persistentDataPath + "/campaignInfo.tsa");
           bf.Serialize(file, data);
           file.Close();
       }
   }

    /// <summary>
    /// Writes the SavedCratesData snapshot to cratesInfo.tsa.
    /// </summary>
    public static void SaveCrates()
    {
        SavedCratesData data = new SavedCratesData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/cratesInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes the SavedOffersData snapshot to offersInfo.tsa.
    /// </summary>
    public static void SaveOffers()
    {
        SavedOffersData data = new SavedOffersData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/offersInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes the SavedDealsData snapshot to dealsInfo.tsa, the same file that LoadSavedDeals and
    /// DeleteSavedDailyDeals use.
    /// </summary>
    public static void SaveDeals()
    {
        SavedDealsData data = new SavedDealsData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/dealsInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes the SavedDailyRewardData snapshot to dailyRewardInfo.tsa.
    /// </summary>
    public static void SaveDailyRewads()
    {
        SavedDailyRewardData data = new SavedDailyRewardData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/dailyRewardInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Writes the SavedDecksData snapshot to decksInfo.tsa.
    /// </summary>
    public static void SaveDecks()
    {
        SavedDecksData data = new SavedDecksData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/decksInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// The file is written even when no weekly event exists. In that case it holds default values
    /// and a null battle array.
    /// </summary>
    public static void SaveWeeklyEvent()
    {
        SavedWeeklyEventData data = new SavedWeeklyEventData();
        if (data != null)
        {
            BinaryFormatter bf = new BinaryFormatter();

            FileStream file = File.Create(Application.persistentDataPath + "/weeklyEventInfo.tsa");
            bf.Serialize(file, data);
            file.Close();
        }
    }
    #endregion

    #region LOAD

    /// <summary>
    /// Returns null when the file is missing or holds no PlayerData, so callers must handle null as
    /// "no save". Errors thrown by Deserialize are not caught here and reach the caller.
    /// </summary>
    public static PlayerData LoadPlayerData()
    {
        if (File.Exists(Application.persistentDataPath + "/playerInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.tsa", FileMode.Open);
            if (file != null)
            {
                // The as cast yields null instead of throwing when the stored object has another
                // type, which leads to the null return below.
                PlayerData data = bf.Deserialize(file) as PlayerData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// The file name must match the one SaveCards writes. The same null rules as LoadPlayerData
    /// apply.
    /// </summary>
    public static SavedCardsGame LoadSavedCards()
    {
        if (File.Exists(Application.persistentDataPath + "/cardsInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/cardsInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedCardsGame data = bf.Deserialize(file) as SavedCardsGame;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads frigatesInfo.tsa, the file SaveFrigates writes, and returns null if it is absent or of
    /// another type.
    /// </summary>
    public static SavedGameFrigates LoadSavedFrigates()
    {
        if (File.Exists(Application.persistentDataPath + "/frigatesInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/frigatesInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedGameFrigates data = bf.Deserialize(file) as SavedGameFrigates;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads eventsInfo.tsa. The returned gameEvents array may itself be null if no events existed
    /// when saving.
    /// </summary>
    public static SavedGameEvents LoadSavedEvents()
    {
        if (File.Exists(Application.persistentDataPath + "/eventsInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/eventsInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedGameEvents data = bf.Deserialize(file) as SavedGameEvents;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads campaignInfo.tsa, the file SaveCampaign writes, and returns null if it is absent or of
    /// another type.
    /// </summary>
    public static SavedCampaignData LoadSavedCampaign()
    {
        if (File.Exists(Application.persistentDataPath + "/campaignInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/campaignInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedCampaignData data = bf.Deserialize(file) as SavedCampaignData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads cratesInfo.tsa, the file SaveCrates writes, with the same null rules.
    /// </summary>
    public static SavedCratesData LoadSavedCrates()
    {
        if (File.Exists(Application.persistentDataPath + "/cratesInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/cratesInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedCratesData data = bf.Deserialize(file) as SavedCratesData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads offersInfo.tsa, the file SaveOffers writes, with the same null rules.
    /// </summary>
    public static SavedOffersData LoadSavedOffers()
    {
        if (File.Exists(Application.persistentDataPath + "/offersInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/offersInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedOffersData data = bf.Deserialize(file) as SavedOffersData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads dealsInfo.tsa, the file SaveDeals writes, with the same null rules.
    /// </summary>
    public static SavedDealsData LoadSavedDeals()
    {
        if (File.Exists(Application.persistentDataPath + "/dealsInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/dealsInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedDealsData data = bf.Deserialize(file) as SavedDealsData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads dailyRewardInfo.tsa, the file SaveDailyRewads writes, with the same null rules.
    /// </summary>
    public static SavedDailyRewardData LoadSavedDailyRewards()
    {
        if (File.Exists(Application.persistentDataPath + "/dailyRewardInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/dailyRewardInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedDailyRewardData data = bf.Deserialize(file) as SavedDailyRewardData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads decksInfo.tsa, the file SaveDecks writes, with the same null rules.
    /// </summary>
    public static SavedDecksData LoadSavedDecks()
    {
        if (File.Exists(Application.persistentDataPath + "/decksInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/decksInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedDecksData data = bf.Deserialize(file) as SavedDecksData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads weeklyEventInfo.tsa. A returned object may still have null weeklyBattles if no weekly
    /// event existed when it was saved.
    /// </summary>
    public static SavedWeeklyEventData LoadWeeklyEventData()
    {
        if (File.Exists(Application.persistentDataPath + "/weeklyEventInfo.tsa"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/weeklyEventInfo.tsa", FileMode.Open);
            if (file != null)
            {
                SavedWeeklyEventData data = bf.Deserialize(file) as SavedWeeklyEventData;
                if (data != null)
                {
                    file.Close();
                    return data;
                }
                file.Close();
            }
        }
        return null;
    }

    #endregion

    #region DELETE
    /// <summary>
    /// PlayerPrefs.DeleteAll also removes the SerializerVersion key that SaveAll writes, along with
    /// every other stored preference.
    /// </summary>
    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
        DeleteSavedPlayerInfo();
        DeleteSavedCardsInfo();
        DeleteSavedCampaignInfo();
        DeleteSavedEventsInfo();
        DeleteSavedFrigatesInfo();
        DeleteSavedCratesInfo();
        DeleteSavedDailyDeals();
        DeleteSavedDecksInfo();
        DeleteWeeklyEventInfo();
        DeleteSavedDailyRewards();
    }

    /// <summary>
    /// Each delete method does nothing when its file is absent.
    /// </summary>
    public static void DeleteSavedPlayerInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/playerInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/playerInfo.tsa");
        }
    }

    /// <summary>
    /// Removes cardsInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedCardsInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/cardsInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/cardsInfo.tsa");
        }
    }

    /// <summary>
    /// Removes frigatesInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedFrigatesInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/frigatesInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/frigatesInfo.tsa");
        }
    }

    /// <summary>
    /// Removes campaignInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedCampaignInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/campaignInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/campaignInfo.tsa");
        }
    }

    /// <summary>
    /// Removes eventsInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedEventsInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/eventsInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/eventsInfo.tsa");
        }
    }

    /// <summary>
    /// Removes cratesInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedCratesInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/cratesInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/cratesInfo.tsa");
        }
    }

    /// <summary>
    /// Removes offersInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedOffersInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/offersInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/offersInfo.tsa");
        }
    }

    /// <summary>
    /// Removes decksInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedDecksInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/decksInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/decksInfo.tsa");
        }
    }

    /// <summary>
    /// Removes dealsInfo.tsa, the file SaveDeals writes.
    /// </summary>
    public static void DeleteSavedDailyDeals()
    {
        if (File.Exists(Application.persistentDataPath + "/dealsInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/dealsInfo.tsa");
        }
    }

    /// <summary>
    /// Removes weeklyEventInfo.tsa if present.
    /// </summary>
    public static void DeleteWeeklyEventInfo()
    {
        if (File.Exists(Application.persistentDataPath + "/weeklyEventInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/weeklyEventInfo.tsa");
        }
    }

    /// <summary>
    /// Removes dailyRewardInfo.tsa if present.
    /// </summary>
    public static void DeleteSavedDailyRewards()
    {
        if (File.Exists(Application.persistentDataPath + "/dailyRewardInfo.tsa"))
        {
            File.Delete(Application.persistentDataPath + "/dailyRewardInfo.tsa");
        }
    }

    #endregion
}

/// <summary>
/// A serializable snapshot of the player's values, taken entirely in the constructor from
/// PlayerManager.Instance.
/// </summary>
[Serializable]
public class PlayerData
{
    //will contain player data that will be contained when saving the game
    public int[] currencies;
    /// <summary>
    /// Holds only the first four entries of playerDeck, so the live deck must have at least four.
    /// </summary>
    public int[] lastDeck;
    public int playerLvlPoints;
    public int playerLvl;
    public int campaignPoints;
    public int campaignSector;
    public int freeCrates;
    public int accumulatedCards;

    public PlayerData()
    {
        // The fixed order is coins, elixir, chips, gems. Code reading currencies must use the same
        // indices.
        currencies = new int[4]
        {
            PlayerManager.Instance.playerCoins,
            PlayerManager.Instance.playerElixir,
            PlayerManager.Instance.playerChips,
            PlayerManager.Instance.playerGems
        };

        lastDeck = new int[4];
        for(int i = 0; i < 4; i++)
        {
            lastDeck[i] = PlayerManager.Instance.playerDeck[i];
        }

        playerLvlPoints = PlayerManager.Instance.lvlPoints;
        playerLvl = PlayerManager.Instance.playerLvl;
        campaignPoints = PlayerManager.Instance.campaignPoints;
        campaignSector = PlayerManager.Instance.campaignSector;
        // freeCrates stores accumulatedCrates, and accumulatedCards stores receivedCards. The
        // saved names differ from the source names.
        freeCrates = PlayerManager.Instance.accumulatedCrates;
        accumulatedCards = PlayerManager.Instance.receivedCards;
    }
}

/// <summary>
/// Copies id, level, units needed for the next level, and unlock state from a Data.Card into a form
/// BinaryFormatter can write.
/// </summary>
[Serializable]
public class CardData
{  
    public int cardId;
    public int cardLvl;
    public int unitsForLvlUp;
    public bool unlocked;
     
    public CardData(Data.Card aCard)
    {
        cardId = aCard.id;
        cardLvl = aCard.level;
        unitsForLvlUp = aCard.unitsForLvlUp;
        unlocked = aCard.unlocked;
    }
}

/// <summary>
/// Keeps only the frigate id and unlock flag from Data.FrigateBasicInfo.
/// </summary>
[Serializable]
public class FrigateSavedData
{
    public int frigateId;
    public bool unlocked;

    public FrigateSavedData(Data.FrigateBasicInfo aFrigate)
    {
        frigateId = aFrigate.frigateId;
        unlocked = aFrigate.unlocked;
    }
}

/// <summary>
/// Snapshots the active event and each game event through their save-info methods on PlayerManager.
/// </summary>
[Serializable]
public class SavedGameEvents
{
    public BattleEventData activeEvent;
    public BattleEventData[] gameEvents;

    public SavedGameEvents()
    {     
        // activeEvent is dereferenced here, so PlayerManager.Instance.activeEvent must be set
        // before saving.
        activeEvent = PlayerManager.Instance.activeEvent.GetInfoToSave();

        int l = PlayerManager.Instance.GetNumberOfGameEvents();
        // With a count of 0 or less, gameEvents stays null rather than becoming an empty array.
        if (l > 0)
        {
            gameEvents = new BattleEventData[l];
            for (int k = 0; k < l; k++)
            {
                gameEvents[k] = PlayerManager.Instance.GetGameEventInfoToSave(k);
            }
        }
    }
}

/// <summary>
/// Takes its card array from fieldCards.GetCardsDataToSave when constructed.
/// </summary>
[Serializable]
public class SavedCardsGame
{
    public CardData[] cards;

    public SavedCardsGame()
    {    
        cards = PlayerManager.Instance.fieldCards.GetCardsDataToSave();
    }
}

/// <summary>
/// Takes its frigate array from PlayerManager.GetFrigatesDataToSave when constructed.
/// </summary>
[Serializable]
public class SavedGameFrigates
{      
    public FrigateSavedData[] frigates;

    public SavedGameFrigates()
    {     
        frigates = PlayerManager.Instance.GetFrigatesDataToSave();
    }
}

/// <summary>
/// Snapshots the weekly event's win count, completion and container flags, and its battles.
/// </summary>
[Serializable]
public class SavedWeeklyEventData
{
    public int wins;
    public bool eventCompleted;
    public bool containerOpened;

    public WeeklyEventBattleSavedData[] weeklyBattles;

    public SavedWeeklyEventData()
    {
        if (PlayerManager.Instance.weeklyEvent != null)
        {        
            wins = PlayerManager.Instance.weeklyEvent.wins;
            eventCompleted = PlayerManager.Instance.weeklyEvent.eventCompleted;
            containerOpened = PlayerManager.Instance.weeklyEvent.containerOpened;
            // Exactly three battles are copied, so weeklyEvent.battles must hold at least three
            // entries.
            weeklyBattles = new WeeklyEventBattleSavedData[3];

            for (int i = 0; i < 3; i++)
            {
                weeklyBattles[i] = new WeeklyEventBattleSavedData(PlayerManager.Instance.weeklyEvent.battles[i]);
            }
        }
        else
        {
            // In this branch wins stays 0, both flags stay false, and weeklyBattles stays null.
            Debug.Log("NO WEEKLY EVENT");
        }
    }
}

/// <summary>
/// Flattens one weekly battle into ids and levels, storing the enemy deck as two int arrays from
/// GetCardsIds and GetCardsLvl.
/// </summary>
[Serializable]
public class WeeklyEventBattleSavedData
{
    public int frigateId;
    public int frigateLvl;
    public int portraitId;

    public int[] enemyUnitsIds;
    public int[] enemyUnitsLvls;

    public WeeklyEventBattleSavedData(Data.WeeklyEventBattle aBattle)
    {
        frigateId = aBattle.frigateData.frigateId;
        frigateLvl = aBattle.frigateLvl;

        portraitId = aBattle.portraitId;

        enemyUnitsIds = aBattle.deck.GetCardsIds();
        enemyUnitsLvls = aBattle.deck.GetCardsLvl();
    }
}
