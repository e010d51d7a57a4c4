namespace GoogleMobileAds.Api
{
    /// Class that holds in-app purchase information for which the developer can
    /// record the resolution.
    public interface ICustomInAppPurchase
    {
        /// SKU of the in-app purchase.
        string ProductId { get; }

        /// Records the developer specified in-app purchase resolution.
        void RecordResolution(PurchaseResolutionType resolution);
    }
}
