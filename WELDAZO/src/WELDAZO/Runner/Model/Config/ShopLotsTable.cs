namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The shop's lots (Shop.Shop).
    /// </summary>
    public class ShopLotsTable : ShopLotsTableBase {
    }
}
