namespace RalneVan.IAP
{
	/// <summary>
	/// Receives per-product restore notifications plus a success or failure outcome.
	/// </summary>
	public interface IRestorePurchaseListener
	{
		// Called whenever a purchase is restored
		void OnPurchaseRestored(IProduct product);
		// Called once the restoration is finished
		void OnRestoreFinishedSuccessfully();
		// Called if the restoration fails
		void OnRestoreFailed(string errorMessage);
	}
}
