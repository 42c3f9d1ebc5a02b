/*
 * Fills one special-offer card from a SpecialOfferInfo. A discounted offer uses the gold layout
 * and any other offer uses the blue one. Each layout shows the lot's amount and localized price
 * and, unless the price is new, the old lot's amount. A second badge then shows either the old
 * localized price, for a new price, or the extra amount over the old lot.
 */
using WELDAZO.Runner.Model;
using UnityEngine;

namespace WELDAZO.Runner.Views
{
  public class SpecialOfferView: MonoBehaviour
  {
    [SerializeField]
    private GameObject _popular;
    
    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private GameObject _blue;
    
    [SerializeField]
    private UILabel _oldCount;
    
    [SerializeField]
    private UILabel _count;

    [SerializeField]
    private UILabel _price;

    [SerializeField]
    private GameObject _gold;

    [SerializeField]
    private UILabel _oldCountGold;

    [SerializeField]
    private UILabel _countGold;

    [SerializeField]
    private UILabel _priceGold;

    [SerializeField]
    private GameObject _priceDiscount;

    [SerializeField]
    private UILabel _priceDiscountCount;

    [SerializeField]
    private GameObject _itemDiscount;

    [SerializeField]
    private UILabel _itemDiscountCount;

    public void SetData(SpecialOfferInfo info)
    {
      _icon.SetSprite(info.ImageSource);
      _popular.SetActive(info.IsPopular);

      if (info.IsDiscount)
      {
        // Only one layout is visible at a time; the hidden one keeps its earlier texts.
        _blue.SetActive(false);

        if (info.NewPrice)
        {
          _oldCountGold.gameObject.SetActive(false);
        }
        else
        {
          _oldCountGold.gameObject.SetActive(true);
          _oldCountGold.SetText(info.OldLot.Amount);
        }

        _countGold.SetText(info.Lot.Amount);
        _priceGold.SetText(info.Lot.LocalizedPrice);
        _gold.SetActive(true);

        SetupButton(_gold);
      }
      else
      {
        _gold.SetActive(false);

        if (info.NewPrice)
        {
          _oldCount.gameObject.SetActive(false);
        }
        else
        {
          _oldCount.gameObject.SetActive(true);
          _oldCount.SetText(info.OldLot.Amount);
        }

        _count.SetText(info.Lot.Amount);
        _price.SetText(info.Lot.LocalizedPrice);
        _blue.SetActive(true);

        SetupButton(_blue);
      }

      // Both branches read OldLot. In the new-price case the old-amount labels of both layouts are
      // hidden again. Otherwise the badge shows the gain, for example a lot amount of 120 against
      // an old amount of 100 shows 20.
      if (info.NewPrice)
      {
        _itemDiscount.SetActive(false);
        _oldCountGold.gameObject.SetActive(false);
        _oldCount.gameObject.SetActive(false);
        _priceDiscountCount.SetText(info.OldLot.LocalizedPrice);
        _priceDiscount.SetActive(true);
      }
      else
      {
        _priceDiscount.SetActive(false);
        _itemDiscountCount.SetText(info.Lot.Amount - info.OldLot.Amount);
        _itemDiscount.SetActive(true);
      }
    }

    private void SetupButton(GameObject obj)
    {
      // Finds the first UIButton under the chosen layout. When its TweenAlpha finishes, the
      // button's default colour is set to its sprite's current colour, so the faded colour becomes
      // its resting colour. Every SetData call adds one more handler.
      obj = obj.GetComponentInChildren<UIButton>().gameObject;
      obj.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(() =>
      {
        obj.GetComponent<UIButton>().defaultColor = obj.GetComponent<UISprite>().color;
      }));
    }
  }
}
