using System.Collections;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The referee's cards on the HUD: a yellow one that empties its time bar while the stumble
    /// warning lasts, and a red one for the stumble that ends the run. It runs (Update) only while
    /// a yellow card counts down.
    /// </summary>
    public class HUDCardsView : MonoBehaviour
    {
        public enum StumbleStatus
        {
            none,
            noneHard,
            yellow1,
            yellow2,
            red
        }

        [SerializeField]
        private GameObject _yellowCard;

        [SerializeField]
        private GameObject _redCard;

        [SerializeField]
        private UISprite _yellowTimeBar;

        /// <summary>
        /// Seconds the yellow card stays before the red one replaces it.
        /// </summary>
        [SerializeField]
        private float _yellowThanRedDelay = 0.5f;

        private float _showTime;

        private float _timeLeft;

        public void ShowYellow(float showTime)
        {
            _yellowCard.SetActive(true);
            _redCard.SetActive(false);
            _showTime = _timeLeft = showTime;
            _yellowTimeBar.fillAmount = 1f;
            enabled = showTime > 0f;
        }

        public void ShowYellowThanRed()
        {
            enabled = false;
            StartCoroutine(YellowThanRed());
        }

        public void ShowQuickRed()
        {
            enabled = false;
            _yellowCard.SetActive(false);
            _redCard.SetActive(true);
        }

        public void HideYellow()
        {
            Destroy(gameObject);
        }

        private IEnumerator YellowThanRed()
        {
            yield return new WaitForSeconds(_yellowThanRedDelay);
            ShowQuickRed();
        }

        private void Update()
        {
            _timeLeft = Mathf.Max(0f, _timeLeft - Time.deltaTime);
            _yellowTimeBar.fillAmount = _timeLeft / _showTime;
            if (_timeLeft <= 0f)
            {
                enabled = false;
            }
        }
    }
}
