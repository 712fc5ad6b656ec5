/*
 * Repeat periods whose values equal the seconds in their names; Disabled is zero.
 */
namespace CloudOnce {
    public enum Interval {
        Disabled = 0,
        Every30Seconds = 30,
        Every60Seconds = 60,
        Every90Seconds = 90,
        Every120Seconds = 120,
        Every300Seconds = 300,
        Every600Seconds = 600
    }
}
