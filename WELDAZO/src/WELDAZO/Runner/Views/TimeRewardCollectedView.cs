/*
 * Shows only the icon of the entry whose type matches the reward. Every entry's label gets the
 * amount, prefixed with "x" unless the reward is coins, so 3 gives "x3".
 */
using System;
using WELDAZO.Generic.Extensions;
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class TimeRewardCollectedView : MonoBehaviour 
  {
    [SerializeField] private Entry[] _entries;

    public void SetValues(TimeRewardType rewardType, uint amount)
    {
      foreach (Entry entry in _entries)
      {
        entry.icon.SetActive(entry.type == rewardType);
        string text = amount.ToString();
        if (rewardType != TimeRewardType.Coin)
        {
          text = "x" + text;
        }
        entry.amountLabel.SetText(text);
      }
    }

    [Serializable]
    public struct Entry
    {
      public TimeRewardType type;
      public GameObject icon;
      public UILabel amountLabel;
    }
  }
}
