/*
 * Connection states with fixed values: Connected 0, Disconnected 1, Unstable 2.
 */
namespace CloudOnce.Internal {
    public enum InternetConnectionStatus {
        Connected = 0,
        Disconnected = 1,
        Unstable = 2
    }
}
