using System;

namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// The share of a purchase each store keeps, from 0 to 1, by store name (InAppStoreTaxes).
    /// </summary>
    public class InAppPurchaseStoreTaxes : KeyValueConfigTable {
        public enum StoreType {
            GooglePlay,
            AppStore
        }

        public float this[StoreType store] {
            get { return FloatValue(store.ToString()); }
        }

        public override bool Validate() {
            var res = base.Validate();
            foreach (StoreType store in Enum.GetValues(typeof(StoreType))) {
                res &= ValidateSetting(store.ToString(), ValidateFloat);
            }
            return res;
        }
    }
}
