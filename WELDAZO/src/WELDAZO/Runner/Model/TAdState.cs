namespace WELDAZO.Runner.Model
{
	/// <summary>
	/// State of an ad placement (the rewarded video or the main menu interstitial); adNone is the
	/// default, before any caching.
	/// </summary>
	public enum TAdState
	{
		adNone,
		adDisabled,
		adNoRewarded,
		adNoReady,
		adCashing,
		adCashingError,
		adReadyToShow,
		adShowing,
		adViewed,
		adRewardReceived,
		adClosed
	}
}
