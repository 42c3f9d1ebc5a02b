/*
 * Sends its ItemId to the assigned ShopView when the button is clicked.
 */
using UnityEngine;

namespace WELDAZO.Runner.Views {

public class ShopButtonData : MonoBehaviour {

    public ShopView ShopView { get; set; }
    public int ItemId { get; set; }

    private void OnClick() {
        ShopView.OnShopButtonClick(ItemId);
    }
}

}
