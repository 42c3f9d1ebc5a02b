using System.Collections;
using UnityEngine;

namespace WELDAZO.Runner
{
	/// <summary>
	/// Implements the interface for the access to loaded resources of the game project's various resources
	/// </summary>
	public interface IConfigResources
	{
		/// <summary>
		/// Returns an enumerator, so it can run as a routine before Load is used.
		/// </summary>
		IEnumerator Initialize();
		/// <summary>
		/// The type argument is optional and defaults to null.
		/// </summary>
		Object Load(string resourceName, System.Type type = null);
	}
	
}
