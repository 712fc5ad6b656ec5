namespace Com.Google.Android.Gms.Common.Api
{
	/// <summary>
	/// Adapter for com.google.android.gms.common.api.Result, a class in a Google
	/// Play Services library.
	/// </summary>
	public interface Result
	{
		/// <summary>
		/// Every callback result exposes its outcome through getStatus.
		/// </summary>
		Status getStatus();
	}
}
