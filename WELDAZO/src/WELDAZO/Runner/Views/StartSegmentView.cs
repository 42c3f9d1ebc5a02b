using System;
using System.Collections;
using strange.extensions.mediation.impl;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Sound;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The start place of the level: the bus the team arrives in, the places where team mates get
    /// off, the record board and the slot the camera looks from before the run. Tapping to run
    /// plays the scene; the player's parkour into the run starts when it is over.
    /// </summary>
    public class StartSegmentView : View
    {
        private const string PlayTrigger = "Play";

        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private Transform _cameraSlot;

        [SerializeField]
        private float _cameraFov = 60f;

        [SerializeField]
        private float _cameraFarPlane = 1000f;

        /// <summary>
        /// Where the team mates stand; the last place is kept for the coach.
        /// </summary>
        [SerializeField]
        private Transform[] _dismountPlaces = new Transform[0];

        [SerializeField]
        private UILabel _recordLabel;

        /// <summary>
        /// Seconds from the start of the scene to the start of the player's parkour.
        /// </summary>
        [SerializeField]
        private float _parkourStartDelay = 1f;

        private GameObject[] _busMen = new GameObject[0];

        private bool _playing;

        public event Action<bool> PlayerParkourStarted;

        public Transform CameraSlotTransform
        {
            get { return _cameraSlot; }
        }

        public float CameraFov
        {
            get { return _cameraFov; }
        }

        public float CameraFarPlane
        {
            get { return _cameraFarPlane; }
        }

        public int DismountPlacesCount
        {
            get { return _dismountPlaces.Length; }
        }

        /// <summary>
        /// Puts the team mates at the dismount places, replacing those of an earlier call, and the
        /// player's record on the board.
        /// </summary>
        public void Init(bool tutorialFinished, uint score, PlayerView player, GameObject[] dismountCharacters, IRunnerSounds sounds)
        {
            foreach (var man in _busMen)
            {
                if (man != null)
                {
                    Destroy(man);
                }
            }

            _busMen = dismountCharacters;
            for (var i = 0; i < _busMen.Length && i < _dismountPlaces.Length; i++)
            {
                var man = _busMen[i].transform;
                man.SetParent(_dismountPlaces[i], false);
                man.localPosition = man.localEulerAngles = Vector3.zero;
                _busMen[i].SetActive(true);
            }

            _recordLabel.SetText(score);
            _recordLabel.gameObject.SetActive(tutorialFinished && score > 0);
        }

        /// <summary>
        /// Skipping starts the parkour at once; otherwise after the scene has played.
        /// </summary>
        public void PlayStartScene(bool skip)
        {
            if (_playing)
            {
                return;
            }

            _playing = true;

            if (skip)
            {
                PlayerParkourStarted.Dispatch(true);
                return;
            }

            _animator.SetTrigger(PlayTrigger);
            StartCoroutine(StartParkourAfterScene());
        }

        public void DisableBusMen()
        {
            foreach (var man in _busMen)
            {
                if (man != null)
                {
                    man.SetActive(false);
                }
            }
        }

        private IEnumerator StartParkourAfterScene()
        {
            yield return new WaitForSeconds(_parkourStartDelay);
            PlayerParkourStarted.Dispatch(false);
        }
    }
}
