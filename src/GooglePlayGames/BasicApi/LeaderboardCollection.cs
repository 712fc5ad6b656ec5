namespace GooglePlayGames.BasicApi {
    /// <summary>
    /// Values start at 1, so a default zero matches no collection.
    /// </summary>
    public enum LeaderboardCollection {
        // Public leaderboards
        Public = 1,

        // Leaderboards visible only to friends
        Social = 2,
    }
}
