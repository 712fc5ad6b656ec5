/*
 * Quality levels: Unknown is -1, then SD 0 up to FullHD 3.
 */
namespace GooglePlayGames.BasicApi {
    public enum VideoQualityLevel {
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
