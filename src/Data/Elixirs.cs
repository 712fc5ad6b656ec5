/*
 * Declares the game's shared enums for battles, rewards, crates, daily deals, rankings, factions,
 * game modes, menus and weapons, plus the IDataBind interface. Most enums take implicit values
 * counted from zero in the order declared, so reordering or inserting members changes their
 * numbers. Several enums start with a -1 member, Undefined, NoGift or NoReward, that sits outside
 * the zero-based range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public enum BattleResultRewardType
    {
        Capsule,
        Crate,
        Portrait,
        Frigate,
        GameMode,
        VideoReward,
        Credits,
        Gems,
        SpaceShip,
    }

    public enum BattleResultType
    {
        Lose,
        Surrender,
        Win,
        Draw,
    }

    public enum BattleResultWindowState
    {
        ShowingCampaignResult,
        ShowingEventResult,
        ShowingCrate,
        ShowingNoReward,
        ShowingOnlineCampaignResult
    }

    public enum CargoRewardType
    {
        Capsule,
        Crate,
        Container
    }

    /// <summary>
    /// Free is 0 and the four rarities are 1 to 4, so Capsule1 to Capsule3 take 5 to 7 and Limited
    /// takes 8.
    /// </summary>
    public enum CrateType
    {
        Free,
        Common,
        Rare,
        Epic,
        Legendary,
        Capsule1,
        Capsule2,
        Capsule3,
        Limited
    }

    public enum CrateViewStates
    {
        ShowingCrate,
        OpeningCrate,
        ShowingDuplicatedShip,
        ShowingSpaceship,
        ShowingChips,
        ShowingElixir,
    }

    /// <summary>
    /// NoGift is -1, so the next member, Credits, is 0 and Card ends at 3.
    /// </summary>
    public enum DailyDealGiftType
    {
        NoGift = -1,
        Credits,
        Gems,
        Crate,
        Card
    }

    public enum DailyDealType
    {
        VideoReward,
        FreeStuff,
        CardPack,
        Portrait,
        Frigate
    }

    public enum DailyRewardType
    {
        Credits,
        Gems,
        Capsule,
        Crate,
        Container,
        Cards,
        Frigate,
    }

    public enum DifficultyType
    {
        Normal = 0,
        Hard = 1,
        Insane = 2
    }

    /// <summary>
    /// Values climb by one from Bronze3 at 0 to Master at 15, so a higher division has a larger
    /// number; Undefined at -1 is below all of them.
    /// </summary>
    public enum DivisionType
    {
        Undefined = -1,
        Bronze3 = 0,
        Bronze2 = 1,
        Bronze1 = 2,
        Silver3 = 3,
        Silver2 = 4,
        Silver1 = 5,
        Gold3 = 6,
        Gold2 = 7,
        Gold1 = 8,
        Platinum3 = 9,
        Platinum2 = 10,
        Platinum1 = 11,
        Diamond3 = 12,
        Diamond2 = 13,
        Diamond1 = 14,
        Master = 15,
    }

    public enum ExtraRewardType
    {
        FirstWin,
        BattleResult,
        RankUp,
        PlayerLvlUp,
        WinCrown,
        Booster1,
        Booster2
    }

    /// <summary>
    /// Undefined is -1, and Humans through Pirates run from 0 to 5.
    /// </summary>
    public enum FactionType
    {
        Undefined = -1,
        Humans = 0,
        Rocks = 1,
        Mantis = 2,
        Slug = 3,
        Enemies = 4,
        Pirates = 5,
    }

    public enum GameEventType
    {
        Normal,
        Hard,
        Limited,
        Endless
    }

    public enum GameMode
    {
        Training,
        OfflineCampaign,
        OnlineCampaign,
        Versus,
        WeeklyEvent
    }

    public enum GameModeScreenType
    {
        GameModeSelection,
        ActSelection,
        ArenaSelection,
        ActMissionSelection
    }

    /// <summary>
    /// Undefined is -1, so OffLine, FakeOnLine and OnLine take 0, 1 and 2.
    /// </summary>
    public enum GameType
    {
        Undefined = -1,
        OffLine,
        FakeOnLine,
        OnLine
    }

    /// <summary>
    /// Implementers expose their bindable data as a sequence of PropertyDefinition items.
    /// </summary>
    public interface IDataBind
    {
        IEnumerable<PropertyDefinition> ExportProperties();
    }

    /// <summary>
    /// Members are numbered by position, EventPreview 0 through Community 29, so inserting one
    /// shifts every later value.
    /// </summary>
    public enum MenuType
    {
        EventPreview,
        CardDetail,
        FrigateDetail,
        Collection,
        CardOverview,
        FrigateOverview,
        EventSelection,
        OpenCrate,
        Splash,
        BattleResultWin,
        BattleResultDefeat,
        BattleResultSurrender,
        BattleResultDraw,
        BattleResultUnlock,
        UnlockUnit,
        CampaignPreview,
        VsOnlinePreview,
        WeeklyEventPreview,
        OpenFreeCrate,
        PortraitSelection,
        PlayerProfile,
        MenuSettings,
        PlayerLvlUpView,
        ArenasView,
        TrainingPreview,
        OfflineCampaignPreview,
        Shop,
        Crates,
        Onboarding,
        Community,
    }

    public enum PlayerType
    {
        Undefined = -1,
        Cpu = 0,
        Human = 1
    }

    /// <summary>
    /// None at 0 marks a property with no value type; Int, Float and String follow it.
    /// </summary>
    public enum PropertyValueType
    {
        None,
        Int,
        Float,
        String
    }

    /// <summary>
    /// Rarities rise from Common 0 to Legendary 3; Undefined is -1.
    /// </summary>
    public enum RarityType
    {
        Undefined = -1,
        Common = 0,
        Rare = 1,
        Epic = 2,
        Legendary = 3
    }

    public enum RewardCrateStates
    {
        ShowingCredits,
        ShowingSpices,
        ShowingCards
    }

    public enum RewardType
    {
        Elixir,
        Spaceship,
        Chips
    }

    /// <summary>
    /// Sector1 has the value 0, so SectorN is N minus 1 and Sector10 is 9.
    /// </summary>
    public enum SectorType
    {
        Sector1,
        Sector2,
        Sector3,
        Sector4,
        Sector5,
        Sector6,
        Sector7,
        Sector8,
        Sector9,
        Sector10,
    }

    /// <summary>
    /// NoReward is -1, and the rewards are numbered 0 to 4 explicitly.
    /// </summary>
    public enum StoryModeRewardType
    {
        NoReward = -1,
        Capsule = 0,
        Avatar = 1,
        Frigate = 2,
        ModeOnline = 3,
        ModeVs = 4,
    }

    public enum WeaponType
    {
        Laser = 0,
        Ion = 1,
        Beam = 2,
        Missile = 3,
    }
}
