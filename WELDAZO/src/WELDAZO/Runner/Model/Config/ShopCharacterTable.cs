namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The shop's character lots (Shop.Characters), laid out as the other lots.
    /// </summary>
    public class ShopCharacterTable : ShopLotsTableBase {
    }
}
