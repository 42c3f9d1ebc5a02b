/*
 * Shows a popup for a timed reward. Show reads the current reward from the game state. The
 * CurrReward setter shows the matching tab with the amount and starts a countdown coroutine, which
 * updates the remaining-time label and shows the claim button once the time is up. An empty reward
 * cancels the view, and Close stops the countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class TimeRewardView : FocusableUiView
  {
    /// <summary>
    /// A hex colour for the NGUI colour markup that wraps the countdown prefix.
    /// </summary>
    const string _timeColorString = "c8e0ed";
    const string LefTimePreTextLocKey = "TR_LEFT_TIME";

    [Serializable]
    public struct Entry
    {
      public TimeRewardType type;
      public GameObject tab;
      public GameObject _3d;
      public GameObject particle;
      public UILabel amountLabel;
    }

    [SerializeField]
    private GameObject _claimButton;

    [SerializeField]
    private Entry[] _tabs;

    [SerializeField]
    private UILabel _leftTimeLabel;

    private IEnumerator _timeCoroutine;

    protected override IEnumerable<UIWidgetContainer> Buttons
    {
      get
      {
        return GetComponentsInChildren<UIButton>(true) as IEnumerable<UIWidgetContainer>;
      }
    }

    protected override void EnableButtonsActions(bool enable)
    {
      // Every entry's 3D object and particles follow IsFocused rather than the enable argument.
      Array.ForEach(_tabs, t =>
                           {
                             t._3d.SetActive(IsFocused);
                             t.particle.SetActive(IsFocused);
                           });
    }

    public override void Close(Action actionOnHidden)
    {
      if (_timeCoroutine != null)
      {
        StopCoroutine(_timeCoroutine);
      }
      _timeCoroutine = null;
      base.Close(actionOnHidden);
    }
    
    public override void Show()
    {
      // Shown first: the countdown coroutine starts only on an active view.
      base.Show();
      var state = RunnerContext.GetInstance<IGameState>();
      if (state != null)
      {
        CurrReward = state.CurrTimeReward;
      }
    }

    public TimeReward CurrReward 
    { 
      set 
      {
        // A null reward, type None or an amount of 0 cancels the view instead of showing it.
        if (value == null || value.type == TimeRewardType.None || value.amount == 0)
        {
          OnCancel();
          return;
        }
        foreach (var t in _tabs)
        {
          t.tab.SetActive(t.type == value.type);
          // Every entry's label gets the amount, shown as "x" plus the number, whether or not its
          // tab is active.
          t.amountLabel.SetText("x" + value.amount.ToString());
        }
        // Any running countdown is stopped first, so that two coroutines never write the label.
        if (_timeCoroutine != null) 
        {
          StopCoroutine(_timeCoroutine);
        }
        StartCoroutine(_timeCoroutine = TimeCoroutine(value));
      }
    }

    IEnumerator TimeCoroutine(TimeReward reward)
    {
      var leftTimePreText = Localization.Get(LefTimePreTextLocKey);
      Action<bool> claimButton = (active) => 
      {
        _claimButton.SetActive(active);
      };
      // The claim button stays hidden while time remains and appears as soon as SecondsToElapse
      // reaches 0.
      claimButton(reward.SecondsToElapse <= 0);
      while (reward.SecondsToElapse > 0) 
      {
        // SecondsToElapse is read again on each pass, and the loop ends only when it drops to 0 or
        // below.
        var leftTime = TimeSpan.FromSeconds(reward.SecondsToElapse);
        float delay;
        // Returns the time text and, through delay, how long to wait before the next update; a
        // delay of 0 means the next frame.
        string leftTimeText = leftTime.AsTwoComponentString(out delay);
        // Colours the prefix ({0}) with {2} and follows it with the time text ({1}).
        _leftTimeLabel.SetText(string.Format("[{2}]{0}[-] {1}", leftTimePreText, leftTimeText, _timeColorString));
        yield return delay == 0 ? null : new WaitForSeconds(delay);
      }
      claimButton(true);
    }
  }
}
