/*
 * Popup positions with fixed values: TOP 48, BOTTOM 80, LEFT 3, RIGHT 5.
 */
namespace GooglePlayGames.BasicApi {
    // From android.view.Gravity
    public enum Gravity {
        TOP = 48,
        BOTTOM = 80,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1
    }
}
