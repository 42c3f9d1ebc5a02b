namespace WELDAZO.Runner.Model.Config {
    /// <summary>
    /// Friend gifting settings by name (FriendGifting.Common): GiftCooldownHours, the wait before
    /// the same friend can be sent a gift again.
    /// </summary>
    public class FriendGiftingConfigTable : KeyValueConfigTable {
        public float GiftCooldownHours { get { return FloatValue("GiftCooldownHours"); } }

        public override bool Validate() {
            return base.Validate() & ValidateSetting("GiftCooldownHours", ValidateFloat);
        }
    }
}
