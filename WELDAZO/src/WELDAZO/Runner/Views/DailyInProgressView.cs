/*
 * Shows a word in full, overlays its first progress characters as the highlighted part, and
 * switches the completed label on or off.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
	public class DailyInProgressView : MonoBehaviour 
	{
		#region Inspector variables
		
		[SerializeField] private UILabel _textLabel;
		[SerializeField] private UILabel _highlightedTextLabel;
		[SerializeField] private UILabel _completedLabel;

		#endregion

		#region Public members
		
		public void SetValues(string word, int progress, bool isCompleted)
		{
			_textLabel.SetText(word);
			// For example, "BONUS" with progress 3 highlights "BON". progress must lie between 0
			// and word.Length, or Substring throws.
			_highlightedTextLabel.SetText(word.Substring(0, progress));
			_completedLabel.enabled = isCompleted;
		}
		#endregion

	}
}
