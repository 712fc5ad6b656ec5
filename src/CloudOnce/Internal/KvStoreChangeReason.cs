/*
 * Reasons a key-value store reports a change, with explicit values zero to three.
 */
namespace CloudOnce.Internal {
    public enum KvStoreChangeReason {
        ServerChange = 0,
        InitialSyncChange = 1,
        QuotaViolationChange = 2,
        AccountChange = 3
    }
}
