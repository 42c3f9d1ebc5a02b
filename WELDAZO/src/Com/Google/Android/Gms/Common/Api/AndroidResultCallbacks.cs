/*
 * Result wrappers and a generic callback whose type argument must itself be a Result.
 */
#pragma warning disable 1591

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Com.Google.Android.Gms.Common.Api.Status getStatus();
	}

	public interface ResultCallback<R> where R : Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult(R arg_Result_1);
	}
}
