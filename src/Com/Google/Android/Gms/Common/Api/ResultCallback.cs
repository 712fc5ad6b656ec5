namespace Com.Google.Android.Gms.Common.Api 
{
	/// <summary>
	/// Adapter for com.google.android.gms.common.api.ResultCallback,
	/// a class in a Google Play Services library.
	/// 
	/// The R type is assumed to be a subtype of Result.
	/// </summary>
	public interface ResultCallback<R> where R : Result
	{
		/// <summary>
		/// The constraint on R ensures that getStatus can be called on arg_Result_1.
		/// </summary>
		void onResult(R arg_Result_1);
	}
}
