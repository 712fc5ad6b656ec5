/*
 * Where a leaderboard listing starts: top scores is 1, player-centered is 2.
 */
namespace GooglePlayGames.BasicApi {
    public enum LeaderboardStart {
        TopScores = 1,
        PlayerCentered = 2
    }
}
