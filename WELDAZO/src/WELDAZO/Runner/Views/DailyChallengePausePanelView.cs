using WELDAZO.Runner.Controllers.DailyChallenge;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
    /// <summary>
    /// The daily challenge on the pause screen: the word with its collected letters highlighted,
    /// and a mark once it is complete.
    /// </summary>
    public class DailyChallengePausePanelView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _wordLabel;

        [SerializeField]
        private UILabel _highlightedWordLabel;

        [SerializeField]
        private GameObject _completedMark;

        public void SetValues(IDailyChallengeInfo info)
        {
            var word = info.Word ?? string.Empty;
            _wordLabel.SetText(word);
            _highlightedWordLabel.SetText(word.Substring(0, Mathf.Clamp(info.Progress, 0, word.Length)));
            _completedMark.SetActive(info.IsCompleted);
        }
    }
}
