/*
 * Mounts a scooter object under a mount point, looks up its geometry, animator and effects binder,
 * and then shows or hides it and plays named effects on request. SpawnScooter must run first:
 * until it does, SetVisible returns without acting and the landing, slide and stumble methods skip
 * because the in-scooter binder is null. Spawning a different scooter destroys the previous one,
 * hides the new one and raises Spawned, and the scooter's end-animation event hides it again. When
 * _breakOnFxStart is set, the Play methods pause the editor through Debug.Break after starting
 * their effect.
 */
using UnityEngine;
using System;
using WELDAZO.Unity.Extensions;
using WELDAZO.Generic.Extensions;
using WELDAZO.FX;

namespace WELDAZO.Runner.Views
{
	public class ScooterView : strange.extensions.mediation.impl.View
	{
		#region Events

		public event Action Spawned;

		#endregion



		#region Public members

		public Animator Animator{ get; private set; }
		public GameObject Geometry{ get; private set; }

		public void GetOn()
		{
			SetVisible(true);
			PlayAppearFx();
		}
		
		public void PlayLandedFx()
		{
			if(_inScooterEffects != null)
			{
				_inScooterEffects.Play("Ground");

				if(_breakOnFxStart)
				{
					Debug.Break();
				}
			}
		}

		public void PlaySlideFx()
		{
			if(_inScooterEffects != null)
			{
				_inScooterEffects.Play("Slide");

				if(_breakOnFxStart)
				{
					Debug.Break();
				}
			}
		}

		public void PlayStumbleLeftFx()
		{
			if(_inScooterEffects != null)
			{
				_inScooterEffects.Play("LeftStumble");
				
				if(_breakOnFxStart)
				{
					Debug.Break();
				}
			}
		}

		public void PlayStumbleRightFx()
		{
			if(_inScooterEffects != null)
			{
				_inScooterEffects.Play("RightStumble");
				
				if(_breakOnFxStart)
				{
					Debug.Break();
				}
			}
		}

		public void SetVisible(bool enable)
		{	
			if(!_initialized)
			{
				return;
			}

			Animator.enabled = enable;
			Geometry.SetActive(enable);
			_scooterFx.SetActive(enable);

			// Only hiding plays an effect here; the appear effect is started separately by GetOn.
			if(!enable)
			{
				_inScooterEffects.Play("Disappear");
			}
		}
		
		public void SpawnScooter(GameObject scooter)
		{
			// Passing the already mounted object skips destruction and only re-mounts it.
			if(_scooter != null && scooter != _scooter)
			{
				// Unity defers Destroy to the end of the frame, so the component lookup on the
				// next line still finds the helper to unsubscribe from.
				Destroy(_scooter);
				_scooter.GetComponent<ScooterAnimatorHelper>().EndAnimEnded -= OnEndAnimEnded;
			}
			
			_scooter = scooter;
			_scooter.transform.SetParent(_scooterMountpoint, false);
			_scooter.transform.localPosition = Vector3.zero;
			// Copies this view's local scale instead of resetting it to one.
			_scooter.transform.localScale = transform.localScale;
			Geometry = _scooter.FindChild("Scooter_G");
			Animator = _scooter.GetComponent<Animator>();
			_inScooterEffects = _scooter.GetComponent<EventToEffectsBinder>();

			ScooterAnimatorHelper helper = _scooter.GetComponent<ScooterAnimatorHelper>();
			helper.EndAnimEnded += OnEndAnimEnded;

			// Set before SetVisible(false) so that call is not skipped; it hides the fresh scooter
			// and plays its Disappear effect.
			_initialized = true;
			
			SetVisible(false);
			Spawned.Dispatch();
		}

		#endregion



		#region Protected members

		protected override void Awake()
		{
			_commonEffects = GetComponent<EventToEffectsBinder>();
		}

		#endregion



		#region Private members

		[SerializeField]
		private bool _breakOnFxStart;
		[SerializeField]
		private GameObject _scooterFx;
		[SerializeField]
		private Transform _scooterMountpoint;
		private EventToEffectsBinder _commonEffects;
		private EventToEffectsBinder _inScooterEffects;
		private bool _initialized;
		private GameObject _scooter;
		
		private void OnEndAnimEnded()
		{
			SetVisible(false);
		}

		private void PlayAppearFx()
		{
			if(_commonEffects != null)
			{
				_commonEffects.Play("Appear");
				_inScooterEffects.Play("Appear");
				
				if(_breakOnFxStart)
				{
					Debug.Break();
				}
			}
		}

		#endregion
	}
}
