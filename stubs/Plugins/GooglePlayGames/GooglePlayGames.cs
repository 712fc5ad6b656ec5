// Stands in for the Google Play Games plugin and its Android bindings: only the types that the plugin fragments in src/ name.
namespace Com.Google.Android.Gms.Common.Api
{
	public interface GoogleApiClient
	{
	}

	public interface PendingResult<R> where R : Result
	{
	}

	public class Status
	{
	}
}

namespace Com.Google.Android.Gms.Games.Stats
{
	using Com.Google.Android.Gms.Common.Api;

	public interface PlayerStats
	{
	}

	public abstract class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
	{
		public abstract PlayerStats getPlayerStats();
		public abstract Status getStatus();
	}
}

namespace GooglePlayGames
{
	public interface TokenClient
	{
	}
}

namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Empty in this stub, so none of its members can be named; the plugin's status enums list
	/// result codes.
	/// </summary>
	public enum CommonStatusCodes
	{
	}

	public enum ResponseStatus
	{
	}

	public struct PlayGamesClientConfiguration
	{
	}

	public class PlayerStats
	{
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent
	{
	}
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation
	{
	}

	public class TurnBasedMatch
	{
	}
}

namespace GooglePlayGames.BasicApi.Nearby
{
	public struct EndpointDetails
	{
	}
}

namespace GooglePlayGames.Native.PInvoke
{
	public abstract class PlatformConfiguration
	{
	}
}
