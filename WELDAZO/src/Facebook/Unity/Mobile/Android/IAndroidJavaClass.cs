/*
 * Android Java class wrapper for static calls, with and without a return value.
 */
#pragma warning disable 1591

namespace Facebook.Unity.Mobile.Android
{
	internal interface IAndroidJavaClass
	{
		void CallStatic(string methodName, params object[] args);
		T CallStatic<T>(string methodName);
	}
}

#pragma warning restore 1591
