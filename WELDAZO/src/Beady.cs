/*
 * Grade marker that shows or hides its fill sprite, so ShopItem can draw filled and empty upgrade
 * levels with pooled copies.
 */
using UnityEngine;

public class Beady : MonoBehaviour
{
    #region Public memebers

    public void FillUp(bool enable)
    {
        _fill.enabled = enable;
    }

    #endregion



    #region Private members 

    [SerializeField]
    private UISprite _fill;
    private bool _filled;

    #endregion
}
