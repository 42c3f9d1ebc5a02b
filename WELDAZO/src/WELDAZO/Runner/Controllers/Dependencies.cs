using System;
using UnityEngine;

namespace WELDAZO.Runner.Controllers
{
	/// <summary>
	/// Services for code that is not built by the injector.
	/// </summary>
	public static class Dependencies
	{
		public static readonly ErrorLogger Logger = new ErrorLogger();

		public class ErrorLogger
		{
			public void Error(Exception exception)
			{
				Debug.LogException(exception);
			}
		}
	}
}
