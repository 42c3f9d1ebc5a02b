/*
 * Plays a chest reward animation in three phases (open, count with flying sprites, close) and then
 * returns to idle. Play stores the parameters and sets the private state property. Its setter
 * builds a coroutine for the new state and runs it through ExecuteStateAction. Each state
 * coroutine sets the next state when its tween ends, so the phases chain without outside calls.
 * Setting a new state replaces the shared enumerator, which ends the loop driving the old one.
 * Reset or reaching idle destroys the spawned sprite copies and resamples the reset tweeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tide;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class ContestChestFlowFXView : MonoBehaviour, IChestFlowFX
	{
		[Header("ссылки на важные компоненты")]
		[SerializeField]
		private UIPlayTween _openTween;
		[SerializeField]
		private UIPlayTween _closeTween;
		[SerializeField]
		private UIPlayTween _enlargeTween;
		[SerializeField]
		private UILabel _chestCouner;
		[SerializeField]
		private Transform _flowDestiny;
		[SerializeField]
		private Transform _flowMagnet;
		[SerializeField]
		private Transform _transferRoot;
		/// <summary>
		/// On entering idle, every tweener in each group is set and sampled at that group's factor.
		/// </summary>
		[SerializeField]
		private TweenerResetGroupe[] _tweenersResetGroupes;

		[Header("настройки самого эффекта")]
		[SerializeField]
		private Transform _flowSource;
		[SerializeField]
		private UISprite _flowItem;
		/// <summary>
		/// Fractions of a sprite's flight: alpha rises from 0 up to x and falls back to 0 from y to
		/// the end.
		/// </summary>
		[SerializeField]
		private Vector2 _fadeInOutPoints = new Vector2(0.1f, 0.9f);
		[SerializeField]
		private float _playFlowSpeed = 0.1f;
		[SerializeField]
		private int _maxSquashCount = 50;
		/// <summary>
		/// Caps how many sprites fly, however large addCount is; the counters are scaled so the
		/// last sprite still lands on the full total.
		/// </summary>
		[SerializeField]
		private int _maxTarnsferCount = 10;
		[SerializeField]
		private float _playEffectTime = 1.5f;

		[SerializeField]
		private State _state;
		private PlayParameters _playParameters;
		private IEnumerator _currStateAction;
		/// <summary>
		/// Clock advanced only in Update, so it stops while the object is inactive; counting
		/// measures spawn intervals against it.
		/// </summary>
		private float _internalTime;

		public bool IsPlaying { get { return (CurrState != State.idle); } }
		public bool IsCounting { get { return (CurrState == State.counting); } }

		public bool Enabled
		{
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		public Transform FlowSource
		{
			get { return _flowSource; }
			set
			{
				// Unity's overloaded bool test also rejects destroyed objects, not just null.
				if (!value)
					throw new ArgumentNullException("FlowSource");
				_flowSource = value;
			}
		}

		public UISprite FlowItem
		{
			get { return _flowItem; }
			set
			{
				if (!value)
					throw new ArgumentNullException("FlowItem");
				_flowItem = value;
			}
		}

		public Vector2 FadeInOutPoints
		{
			get { return _fadeInOutPoints; }
			set
			{
				// Both points must lie in 0..1 and x must not exceed y.
				if (value.x < 0 || value.x > 1 || value.y < 0 || value.y > 1)
					throw new ArgumentOutOfRangeException("FadeInOutPoints");

				if (value.x > value.y)
					throw new ArgumentException("FadeInOutPoints");

				_fadeInOutPoints = value;
			}
		}

		/// <summary>
		/// Throws unless idle, so a caller must wait for closing to finish or call Reset before
		/// playing again.
		/// </summary>
		public void Play(float time, uint startCount, uint addCount, UILabel sourceCount)
		{
			if (IsPlaying)
				throw new InvalidOperationException("Play");
			
			_playParameters = new PlayParameters(time, startCount, addCount, sourceCount);
			CurrState = State.opening;
		}

		public void Play(uint startCount, uint addCount, UILabel sourceCount)
		{
			Play(_playEffectTime, startCount, addCount, sourceCount);
		}

		public void Reset()
		{
			CurrState = State.idle;
		}

		private State CurrState
		{
			get { return _state; }
			set
			{
				// Setting the current state again is a no-op and does not restart its coroutine.
				if (_state == value)
					return;
				_state = value;
				switch (value)
				{
				case State.idle:
					// Clearing the action makes any running ExecuteStateAction loop stop at its
					// next check.
					_currStateAction = null;
					_playParameters = new PlayParameters();
					for (int countInd = 0; countInd < _transferRoot.childCount; countInd++)
						Destroy(_transferRoot.GetChild(countInd).gameObject);
					_openTween.Stop(false);
					_closeTween.Stop(false);
					_enlargeTween.Stop(false);
					foreach (var tweenerGroupe in _tweenersResetGroupes)
						foreach (var tweener in tweenerGroupe.tweeners)
						{
							tweener.tweenFactor = tweenerGroupe.factor;
							tweener.Sample(tweenerGroupe.factor, true);
						}
					break;
				case State.opening:
					_currStateAction = OpenStateCoroutine(
						_openTween, 
						_playParameters.startCount, 
						_chestCouner, 
						_playParameters.addCount, 
						_playParameters.sourceCountLabel
					);
					StartCoroutine(ExecuteStateAction());
					break;
				case State.counting:
					_currStateAction = CountStateCoroutine(
						_enlargeTween,
						_chestCouner,
						_playParameters,
						_flowItem,
						_flowSource,
						_flowDestiny,
						_flowMagnet,
						_fadeInOutPoints,
						_playFlowSpeed,
						(uint)_maxSquashCount,
						(uint)_maxTarnsferCount
					);
					StartCoroutine(ExecuteStateAction());
					break;
				case State.closing:
					_currStateAction = CloseStateCoroutine(_closeTween);
					StartCoroutine(ExecuteStateAction());
					break;
				}
			}
		}

		/// <summary>
		/// Deactivating the object stops its coroutines; this resumes the current enumerator where
		/// it paused, or ends at once when idle.
		/// </summary>
		private void OnEnable()
		{
			StartCoroutine(ExecuteStateAction());
		}

		private void Update()
		{
			_internalTime += Time.deltaTime;
		}

		private IEnumerator ExecuteStateAction()
		{
			// The enumerator is captured so that once a state change installs a new one, this loop
			// stops instead of driving two actions.
			IEnumerator action = _currStateAction;
			while (action != null && action == _currStateAction && action.MoveNext())
				yield return action.Current;
		}

		private IEnumerator OpenStateCoroutine(UIPlayTween openTween, uint startCount, UILabel chestCounter, uint addCount, UILabel addCounter)
		{
			chestCounter.SetText(startCount);
			openTween.PlayForward();
			while (openTween.IsPlaying())
			{
				if (addCounter)
					addCounter.SetText(addCount);
				yield return null;
			}
			// Starts the counting coroutine immediately; this loop then sees a different action
			// and ends.
			CurrState = State.counting;
		}

		private IEnumerator CountStateCoroutine(
			UIPlayTween enlargeTween,
			UILabel chestCounter,
			PlayParameters playPapams,
			UISprite flowItem,
			Transform flowSource,
			Transform flowDestiny,
			Transform flowMagnet,
			Vector2 fadeParams,
			float playSingleItemTime,
			uint maxSquashCount,
			uint maxTransferCount)
		{
			// With nothing to add, counting is skipped and the chest closes straight away.
			if (playPapams.addCount == 0)
			{
				CurrState = State.closing;
				yield break;
			}
			float defaultItemAlpha = flowItem.alpha;
			uint transferCount = Math.Min(playPapams.addCount, maxTransferCount);
			// squashRate stays between 0.5 and 1 and scales how long a single sprite's flight
			// lasts.
			float squashRate = 0.5f + 0.5f * Mathf.Clamp01(1 - transferCount / maxSquashCount);
			float singleItemTransferTime = squashRate * playSingleItemTime;
			// Spawns are spaced so the last flight ends near the requested time: with time 1.5, a
			// flight of 0.1 and 10 sprites, one spawns every 0.14.
			float timeBetweenTransfers = (playPapams.time - singleItemTransferTime) / transferCount;
			uint transferedItems = 0;
			uint noTransferedItems = transferCount;
			Dictionary<UISprite, float> transferList = new Dictionary<UISprite, float>();
			List<UISprite> transferedList = new List<UISprite>();
			// Backdating the last spawn by one interval makes the first sprite appear on the first
			// frame.
			float lastInstantiateTime = _internalTime - timeBetweenTransfers;
			enlargeTween.PlayForward();
			while (transferedItems < transferCount || enlargeTween.IsPlaying() || transferList.Any())
			{
				// The small epsilon keeps float rounding from delaying a spawn by a whole frame.
				float elapsedTime = _internalTime + 0.001f - lastInstantiateTime;
				if (noTransferedItems > 0 && elapsedTime >= timeBetweenTransfers)
				{
					
					// When frames lag, missed spawns are counted as delivered without flying:
					// interval 0.1 and elapsed 0.35 give 2 skipped plus one spawned. The cap keeps
					// at least one sprite left to spawn.
					uint elapsedCount = (uint)(elapsedTime/timeBetweenTransfers - 1);
					elapsedCount = Math.Min(elapsedCount, noTransferedItems - 1);
					if (elapsedCount > 0)
					{
						noTransferedItems -= elapsedCount;
						transferedItems += elapsedCount;
					}
					UISprite newItem = null;
					// Finished sprites are reused before new copies of flowItem are added under
					// the transfer root.
					if (transferedList.Any())
					{
						newItem = transferedList.First();
						transferedList.RemoveAt(0);
					}
					if (!newItem)
						newItem = NGUITools.AddChild(_transferRoot.gameObject, flowItem.gameObject).GetComponent<UISprite>();
					newItem.alpha = 0;
					transferList[newItem] = 0f;
					noTransferedItems--;
					lastInstantiateTime = _internalTime;
				}
				if (playPapams.sourceCountLabel)
					playPapams.sourceCountLabel.SetText((uint)(playPapams.addCount * (noTransferedItems / (float)transferCount)));
				foreach (UISprite item in transferList.Keys.ToArray())
				{
					float transferTime = transferList[item] + Time.deltaTime;
					float rate = Mathf.Clamp01(transferTime / singleItemTransferTime);
					if (rate == 1)
					{
						item.alpha = 0;
						transferList.Remove(item);
						transferedList.Add(item);
						transferedItems++;
						// The chest shows startCount plus the delivered share, reaching startCount
						// + addCount when every sprite has landed.
						chestCounter.SetText(playPapams.startCount + (uint)(playPapams.addCount * (transferedItems / (float)transferCount)));
					}
					else
					{
						transferList[item] = transferTime;
						// The inner lerp bends the path toward the magnet: rate 0 is the source,
						// rate 1 the destination.
						item.transform.position = Vector3.Lerp(flowSource.position, Vector3.Lerp(flowMagnet.position, flowDestiny.position, rate), rate);
						float alphaRate = 1.0f;
						if (rate < fadeParams.x)
						{
							// With x = 0.1, a sprite at rate 0.05 has half its default alpha.
							alphaRate = rate / fadeParams.x;
						}
						else if (rate > fadeParams.y)
						{
							alphaRate = (1.0f - rate) / (1.0f - fadeParams.y);
						}
						else
						{
							alphaRate = 1.0f;
						}
						item.alpha = defaultItemAlpha * alphaRate;
					}
				}
				
				yield return null;
			}
			CurrState = State.closing;
		}

		private IEnumerator CloseStateCoroutine(UIPlayTween closeTween)
		{
			closeTween.PlayForward();
			while (closeTween.IsPlaying())
				yield return null;
			CurrState = State.idle;
		}

		private enum State
		{
			idle,
			opening,
			counting,
			closing
		}

		private struct PlayParameters
		{
			public readonly float time;
			public readonly uint startCount;
			public readonly uint addCount;
			public readonly UILabel sourceCountLabel;

			public PlayParameters(float time, uint startCount, uint addCount, UILabel countLabel)
			{
				this.time = time;
				this.startCount = startCount;
				this.addCount = addCount;
				this.sourceCountLabel = countLabel;
			}
		}
	}
}
