/*
 * Maps named events to visual effects: particle-style PrefabFX instances placed under mount
 * points, GameObjects to show or hide, and Animator triggers. Awake creates or reuses one PrefabFX
 * instance for each binder, prepares the trigger hashes, and then stops every entry so it starts
 * in its stopped state. After that, Play and Stop look up entries by name, either from direct
 * calls or from animation events through their string parameter. StopOnPlay swaps the meaning of
 * play and stop for an FX, and HideOnPlay does the same for an object.
 */
using System;
using System.Collections.Generic;
using WELDAZO.Unity;
using UnityEngine;

namespace WELDAZO.FX
{
	public class EventToEffectsBinder : MonoBehaviour
	{
		private Unity.ObjectPool.PoolObject _poolObject;
		private PrefabFX _prefabFX;

		[SerializeField]
		private List<EventToEffectsEntry> _binderEntries = new List<EventToEffectsEntry>();

		public IEnumerable<EventToEffectsEntry> BinderEntries
		{
			get
			{
				return _binderEntries;
			}
		}

		/// <summary>
		/// The first choice is a child of the mount point whose name equals the prefab's name.
		/// Otherwise one instance is shared per prefab-name plus mount-name key across all entries.
		/// For example, two entries that both bind prefab "Spark" to mount "Hand" use the key
		/// "SparkHand" and get the same instance.
		/// </summary>
		private void Awake()
		{
			var eventPrefabs = new Dictionary<string, PrefabFX>();
			for (int i = 0, iMax = _binderEntries.Count; i < iMax; i++)
			{
				var entry = _binderEntries[i];
				for (int j = 0, jMax = entry.FXs.Count; j < jMax; j++)
				{
					var fxBinder = entry.FXs[j];
					var instanceKey = fxBinder.PrefabFX.name + fxBinder.MountPoint.name;
					var probObj = fxBinder.MountPoint.Find(fxBinder.PrefabFX.name);
					if (probObj != null)
					{
						fxBinder.Instance = probObj.GetComponent<PrefabFX>();
						continue;
					}
					PrefabFX prefab;
					// TryGetValue guards the Add below, which would throw on a duplicate key.
					if (eventPrefabs.TryGetValue(instanceKey, out prefab))
					{
						fxBinder.Instance = prefab;
					}
					else
					{
						fxBinder.Instance = GameObjectUtils.InstantiatePrefabAndGetComponent<PrefabFX>(fxBinder.PrefabFX.gameObject, fxBinder.MountPoint);
						eventPrefabs.Add(instanceKey, fxBinder.Instance);
					}
				}

				for (int j = 0, jMax = entry.AnimatedEffects.Count; j < jMax; j++)
				{
					// Play and Stop read the hashes set here and do nothing while they are still
					// zero, so this must run first.
					entry.AnimatedEffects[j].InitFlags();
				}

				// With awakeStop set, FXs and objects are reset, but only effects marked
				// StopOnAwake receive their stop trigger.
				Stop(entry.EntryName, true);
			}
		}

		public void AddNewPrefabFx()
		{
			_binderEntries.Add(new EventToEffectsEntry()
			{
				EntryName = "New Entry"
			});
		}

		public void RemoveEntry(EventToEffectsEntry entry)
		{
			if (_binderEntries.Contains(entry))
				_binderEntries.Remove(entry);
		}

		/// <summary>
		/// Every entry whose name matches is played, not just the first one. A name with no match
		/// does nothing.
		/// </summary>
		public void Play(string eventName)
		{
			var exist = false;
			for (int i = 0, iMax = _binderEntries.Count; i < iMax; i++)
			{
				var entry = _binderEntries[i];
				if (entry.EntryName == eventName)
				{
					exist = true;

					for (int j = 0, jMax = entry.FXs.Count; j < jMax; j++)
					{
						var fxBinder = entry.FXs[j];
						// Binders whose Instance was never set are skipped instead of failing.
						if (fxBinder.Instance == null)
						{
							continue;
						}
						// A StopOnPlay FX runs while the event is stopped and is stopped while the
						// event plays, which is the reverse of Stop below.
						if (fxBinder.StopOnPlay)
						{
							fxBinder.Instance.Stop();
						}
						else
						{
							fxBinder.Instance.Play();
						}
					}

					for (int j = 0, jMax = entry.ActivatedObjects.Count; j < jMax; j++)
					{
						var obj = entry.ActivatedObjects[j];
						if (obj.go == null)
						{
							continue;
						}
						if (obj.HideOnPlay)
						{
							obj.go.SetActive(false);
						}
						else
						{
							obj.go.SetActive(true);
						}
					}

					for (int j = 0, jMax = entry.AnimatedEffects.Count; j < jMax; j++)
					{
						entry.AnimatedEffects[j].Play();
					}
				}
			}
			if (!exist)
			{
			}
		}

		/// <summary>
		/// Entry point for Animator animation events. The event's string parameter names the entry
		/// to play.
		/// </summary>
		public void Play(AnimationEvent evt)
		{
			Play(evt.stringParameter);
		}

		/// <summary>
		/// Mirrors Play for each matching entry. Activated objects are always deactivated here,
		/// whatever their HideOnPlay setting.
		/// </summary>
		public void Stop(string eventName, bool awakeStop = false)
		{
			for (int i = 0, iMax = _binderEntries.Count; i < iMax; i++)
			{
				var entry = _binderEntries[i];
				if (entry.EntryName == eventName)
				{
					for (int j = 0, jMax = entry.FXs.Count; j < jMax; j++)
					{
						var fxBinder = entry.FXs[j];

						if (fxBinder.Instance == null)
						{
							continue;
						}
						if (fxBinder.StopOnPlay)
						{
							fxBinder.Instance.Play();
						}
						else
						{
							fxBinder.Instance.Stop();
						}
					}

					for (int j = 0, jMax = entry.ActivatedObjects.Count; j < jMax; j++)
					{
						var obj = entry.ActivatedObjects[j];
						if (obj.go == null)
						{
							continue;
						}
						obj.go.SetActive(false);
					}

					for (int j = 0, jMax = entry.AnimatedEffects.Count; j < jMax; j++)
					{
						var effect = entry.AnimatedEffects[j];
						// During the Awake reset, effects without StopOnAwake keep their current
						// animator state.
						if (awakeStop && !effect.StopOnAwake)
						{
							continue;
						}
						effect.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Does the same work as Stop, but for every entry regardless of its name.
		/// </summary>
		public void StopAll(bool awakeStop = false)
		{
			for (int i = 0, iMax = _binderEntries.Count; i < iMax; i++)
			{
				var entry = _binderEntries[i];
				for (int j = 0, jMax = entry.FXs.Count; j < jMax; j++)
				{
					var fxBinder = entry.FXs[j];
					if (fxBinder.Instance == null)
					{
						continue;
					}
					if (fxBinder.StopOnPlay)
					{
						fxBinder.Instance.Play();
					}
					else
					{
						fxBinder.Instance.Stop();
					}
				}

				for (int j = 0, jMax = entry.ActivatedObjects.Count; j < jMax; j++)
				{
					var obj = entry.ActivatedObjects[j];
					if (obj.go == null)
					{
						continue;
					}
					obj.go.SetActive(false);
				}

				for (int j = 0, jMax = entry.AnimatedEffects.Count; j < jMax; j++)
				{
					var effect = entry.AnimatedEffects[j];
					if (awakeStop && !effect.StopOnAwake)
					{
						continue;
					}
					effect.Stop();
				}
			}
		}

		public void Stop(AnimationEvent evt)
		{
			Stop(evt.stringParameter);
		}
	}

	[Serializable]
	public class EventToEffectsEntry
	{
		[SerializeField]
		public string EntryName;
		[SerializeField]
		public List<FX> FXs = new List<FX>();
		[SerializeField]
		public List<Obj> ActivatedObjects = new List<Obj>();
		[SerializeField]
		public List<AnimatedEffect> AnimatedEffects = new List<AnimatedEffect>();

		[Serializable]
		public class FX
		{
			[SerializeField]
			public PrefabFX PrefabFX;

			[SerializeField]
			public Transform MountPoint;

			[SerializeField]
			public bool StopOnPlay;

			/// <summary>
			/// Filled in by Awake. Play and Stop skip this binder while it is null.
			/// </summary>
			public PrefabFX Instance;
		}

		[Serializable]
		public class Obj
		{
			[SerializeField]
			public GameObject go;
			[SerializeField]
			public bool HideOnPlay;
		}

		[Serializable]
		public class AnimatedEffect
		{
			[SerializeField]
			public Animator EffectAnimator;
			[SerializeField]
			public string PlayFlagName;
			[SerializeField]
			public string StopFlagName;
			[SerializeField]
			public bool StopOnAwake;
			/// <summary>
			/// Animator parameter hashes. While a hash is zero, the matching Play or Stop call
			/// returns without touching the animator.
			/// </summary>
			private int _playFlag;
			private int _stopFlag;

			public void InitFlags()
			{
				_playFlag = Animator.StringToHash(PlayFlagName);
				_stopFlag = Animator.StringToHash(StopFlagName);
			}

			public void Play()
			{
				if (EffectAnimator == null || _playFlag == 0)
				{
					return;
				}
				// Clears a pending stop trigger so it cannot fire after the play trigger.
				if (_stopFlag != 0)
				{
					EffectAnimator.ResetTrigger(_stopFlag);
				}
				EffectAnimator.SetTrigger(_playFlag);
				// Evaluating the animator with zero delta time applies the trigger now instead of
				// at the next animator update.
				EffectAnimator.Update(0);
			}

			public void Stop()
			{
				if (EffectAnimator == null || _stopFlag == 0)
				{
					return;
				}
				// Clears a pending play trigger so it cannot win over this stop.
				if (_playFlag != 0)
				{
					EffectAnimator.ResetTrigger(_playFlag);
				}
				EffectAnimator.SetTrigger(_stopFlag);
				EffectAnimator.Update(0);
			}
		}
	}
}
