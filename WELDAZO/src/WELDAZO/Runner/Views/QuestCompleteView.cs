/*
 * Puts the quest description into its label, showing null as empty text.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class QuestCompleteView : MonoBehaviour 
  {
    [SerializeField] private UILabel _questInfoLabel;

    public void SetValues(string missionDescription)
    {
      _questInfoLabel.text = missionDescription ?? "";
    }
  }
}
