namespace Com.Google.Android.Gms.Games.Stats
{
	using Com.Google.Android.Gms.Common.Api;
	using Com.Google.Android.Gms.Games.Stats;
	
	/// <summary>
	/// Adapter for com.google.android.gms.games.Stats, an interface in a
	/// Google Play Services library.
	/// </summary>
	public interface Stats
	{
		/// <summary>
		/// Returns a pending result rather than the stats themselves.
		/// </summary>
		PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}

	/// <summary>
	/// Extends Result, so the status can be checked before reading player stats.
	/// </summary>
	public interface Stats_LoadPlayerStatsResult : Result
	{
		PlayerStats getPlayerStats();
	}
}
