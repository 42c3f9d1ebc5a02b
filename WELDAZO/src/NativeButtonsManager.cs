/*
 * Polls the submit and cancel keys configured on the first UI camera once per frame in a coroutine
 * and raises Pressed with the matching button type. GetAgent keeps one static agent: each call
 * disposes the previous agent, which raises its Disposed event, and then starts a new one. The new
 * agent runs on the runner's MonoBehaviour or, if that is missing, on any MonoBehaviour found in
 * the scene.
 */
using System;
using System.Collections;
using WELDAZO.Generic.Extensions;
using UnityEngine;

internal class NativeButtonsManager
{
	public enum ButtonType
	{
		SubmitCommon = 1 << 8,
		CanselCommon = 1 << 16
	}

	public interface IButtonEventsSource
	{
		event Action<ButtonType> Pressed;
		event Action Disposed;
	}

	private class Agent : IButtonEventsSource
	{
		private static uint _instanceCount;
		private readonly uint _instanceId;
		private MonoBehaviour _coroutineCarrier;

		public event Action<ButtonType> Pressed;
		public event Action Disposed;

		public Agent(MonoBehaviour carrier)
		{
			_instanceId = ++_instanceCount;
			_coroutineCarrier = carrier;
			carrier.StartCoroutine(Coroutine());
		}

		public void Dispose()
		{
			if (_coroutineCarrier)
				_coroutineCarrier.StopCoroutine(Coroutine());

			// Disposed is raised only on the first call made while a carrier is set. Later calls
			// find the field already null, including the call at the end of Coroutine.
			var wasActive = !ReferenceEquals(_coroutineCarrier, null);
			_coroutineCarrier = null;

			var handler = Disposed;
			if (wasActive && handler != null)
				handler();
		}

		private IEnumerator Coroutine()
		{
			// The loop ends on the frame after Dispose clears the carrier, or once the carrier is
			// destroyed or disabled. It then runs Dispose for cleanup.
			while (_coroutineCarrier != null && _coroutineCarrier.enabled)
			{
				// At least one UI camera must be registered on every frame the loop runs.
				var camera = UICamera.list[0];

				// Submit is checked first, so if both keys go down in the same frame only
				// SubmitCommon is dispatched.
				if (Input.GetKeyDown(camera.submitKey0) || Input.GetKeyDown(camera.submitKey1))
				{
					Pressed.Dispatch(ButtonType.SubmitCommon);
				}
				else if (Input.GetKeyDown(camera.cancelKey0) || Input.GetKeyDown(camera.cancelKey1))
				{
					Pressed.Dispatch(ButtonType.CanselCommon);
				}

				yield return null;
			}

			Dispose();
		}
	}
	private static Agent _agent;

	public static IButtonEventsSource GetAgent()
	{
		if (_agent != null)
		{
			_agent.Dispose();
			_agent = null;
		}

		var carrier = WELDAZO.Runner.RunnerContext.MonoInstance;
		if(!carrier)
			carrier = MonoBehaviour.FindObjectOfType<MonoBehaviour>();
		
		_agent = new Agent(carrier);

		return _agent;
	}
}
