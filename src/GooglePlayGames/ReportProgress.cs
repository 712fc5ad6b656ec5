/*
 * Reports progress for an ID, then calls back with a bool result.
 */
using System;

namespace GooglePlayGames {
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
