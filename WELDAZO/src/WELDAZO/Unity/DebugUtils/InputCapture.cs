using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WELDAZO.Unity.DebugUtils
{
	/// <summary>
	/// Debug keyboard shortcuts: a handler added for a key runs each time that key is pressed.
	/// The keys are read every frame by a hidden object made with the first handler, kept across
	/// scene loads.
	/// </summary>
	public static class InputCapture
	{
		private static readonly Dictionary<KeyCode, Action> Handlers = new Dictionary<KeyCode, Action>();
		private static KeyListener _listener;

		/// <summary>
		/// A second handler for the same key runs after the first.
		/// </summary>
		public static void AddHandler(KeyCode key, Action handler)
		{
			Action handlers;
			Handlers.TryGetValue(key, out handlers);
			Handlers[key] = handlers + handler;

			if (_listener == null)
			{
				var listenerObject = new GameObject("InputCapture");
				Object.DontDestroyOnLoad(listenerObject);
				_listener = listenerObject.AddComponent<KeyListener>();
			}
		}

		private class KeyListener : MonoBehaviour
		{
			private void Update()
			{
				foreach (var pair in new List<KeyValuePair<KeyCode, Action>>(Handlers))
				{
					if (Input.GetKeyDown(pair.Key))
					{
						pair.Value();
					}
				}
			}
		}
	}
}
