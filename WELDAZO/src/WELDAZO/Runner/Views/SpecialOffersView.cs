/*
 * Shows a popup of special offers for one offer type. SetData activates the popup configured for
 * that type, writes a description that includes the amount still needed, and hands each offer to a
 * card, up to the number of cards. SetFacebookGifts fills the Facebook reward label and may play
 * the Facebook block tween. Button callbacks report through the public delegates, and closing
 * waits _closeDelay after the hide tween starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELDAZO.Runner.Model;
using WELDAZO.Runner.UI.Extensions;
using WELDAZO.Runner.UI.NGUI;
using UnityEngine;

namespace WELDAZO.Runner.Views
{

  public class SpecialOffersView: FocusableUiView
  {
    [SerializeField]
    private UIButton[] _buttons;

    [SerializeField]
    private float _closeDelay = 0.3f;

    [SerializeField]
    private SpecialOffersSettings[] _specialOffersSettings;

    /// <summary>
    /// These are plain delegate fields, invoked directly by the button callbacks.
    /// </summary>
    public Action<int, ShopLot> BuyButtonPressed;
    public Action CloseButtonPressed;
    public Action<SpecialOfferType> FacebookButtonPressed;

    private SpecialOfferInfo[] _specialOffers;
    private UIPlayTween _showTweener;
    private UIPlayTween _hideTweener;
    private UIPlayTween _facebookTweener;
    private SpecialOfferType _currentType;
    private int _needMore;
    private bool _showFacebook;

    #region FocusableUiView

    protected override IEnumerable<UIWidgetContainer> Buttons
    {
      get
      {
        return _buttons;
      }
    }

    /// <summary>
    /// Left empty, so focus changes do not touch the buttons; ButtonsEnable toggles them instead.
    /// </summary>
    protected override void EnableButtonsActions(bool enable)
    {
    }

    #endregion

    #region MonoBehaviour

    void Awake()
    {
      var tweens = GetComponents<UIPlayTween>();
      // Tweens are found by group name, and a group that is absent leaves its field null.
      _showTweener = tweens.FirstOrDefault(t => t.tweenGroupName == "Show");
      _hideTweener = tweens.FirstOrDefault(t => t.tweenGroupName == "Hide");
      _facebookTweener = tweens.FirstOrDefault(t => t.tweenGroupName == "FacebookBlock_Show");
    }

    #endregion

    #region FocusableView

    public override void Show()
    {
      base.Show();
      _showTweener.PlayForward();
    }
    #endregion

    #region ISpecialOffersView

    public void SetData(SpecialOfferType type, SpecialOfferInfo[] specialOffers, int needMore)
    {
      _currentType = type;
      _needMore = needMore;

      foreach (var offerSettings in _specialOffersSettings)
      {
        offerSettings.Popup.SetActive(false);
      }

      // The settings array is indexed by the enum value, so it needs one entry per
      // SpecialOfferType, in enum order.
      var current = _specialOffersSettings[(int)type];
      current.Popup.SetActive(true);
      var descriptionLabelLocalize = current.DescriptionLabel.GetComponent<UILocalize>();
      // The localizer is switched off so that it does not replace the formatted text with the raw
      // localized string.
      descriptionLabelLocalize.enabled = false;
      // When exactly one more is needed and the key ends in "S", the last character is dropped to
      // pick the singular key. The localized string then receives needMore as {0}.
      var localizeKey = needMore == 1 && descriptionLabelLocalize.key.EndsWith("S")
                        ? descriptionLabelLocalize.key.Remove(descriptionLabelLocalize.key.Length - 1)
                        : descriptionLabelLocalize.key;
      current.DescriptionLabel.SetText(string.Format(Localization.Get(localizeKey), needMore));

      _specialOffers = specialOffers;
      // Cards beyond the number of offers keep their earlier data, and offers beyond the number of
      // cards are ignored.
      for (int i = 0; i < current.SpecialOffersView.Length; ++i)
      {
        if (i < _specialOffers.Length)
        {
          current.SpecialOffersView[i].SetData(_specialOffers[i]);
        }
        else
        {
          break;
        }
      }
    }

    public void SetFacebookGifts(bool noFacebook, int facebookCoins, int facebookWhistles)
    {
      // The coin count applies to the Coins type, and the whistle count to every other type.
      var count = _currentType == SpecialOfferType.Coins
                  ? facebookCoins
                  : facebookWhistles;
      var current = _specialOffersSettings[(int)_currentType];
      var cureentFacebookLabelLocalize = current.FacebookLabel.GetComponent<UILocalize>();
      cureentFacebookLabelLocalize.enabled = false;
      current.FacebookLabel.SetText(string.Format(Localization.Get(cureentFacebookLabelLocalize.key), count));

      // The block is shown only when noFacebook is true and the gift covers the need: with count
      // 10, needMore 5 shows it and needMore 12 does not.
      _showFacebook = noFacebook && !(_needMore > count);
      if (!_showFacebook)
      {
        return;
      }
      _facebookTweener.PlayForward();
    }

    #endregion

    #region NGUI callbacks
    /// <summary>
    /// The first argument is the 1-based slot number, while the offer array index is 0-based.
    /// </summary>
    public void BuyLot01()
    {
      BuyButtonPressed.Invoke(1, _specialOffers[0].Lot);
    }

    public void BuyLot02()
    {
      BuyButtonPressed.Invoke(2, _specialOffers[1].Lot);
    }

    public void BuyLot03()
    {
      BuyButtonPressed.Invoke(3, _specialOffers[2].Lot);
    }

    public void OnClose()
    {
      _hideTweener.PlayForward();
      StartCoroutine(CloseCoroutine());
    }

    public void OnFacebook()
    {
      FacebookButtonPressed.Invoke(_currentType);
    }

    IEnumerator CloseCoroutine()
    {
      // Polls once per frame until _closeDelay seconds have passed (0.3 by default), then reports
      // the close.
      var time = Time.time + _closeDelay;
      while (Time.time <= time)
      {
        yield return null;
      }
      CloseButtonPressed.Invoke();
    }
    #endregion

    public void ButtonsEnable(bool enable)
    {
      foreach (var button in _buttons)
      {
        button.enabled = enable;
      }
    }

    [Serializable]
    public struct SpecialOffersSettings
    {
      public GameObject Popup;
      public SpecialOfferView[] SpecialOffersView;
      public UILabel DescriptionLabel;
      public UILabel FacebookLabel;
    }
  }
}
