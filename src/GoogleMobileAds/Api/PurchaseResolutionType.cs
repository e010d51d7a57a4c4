namespace GoogleMobileAds.Api
{
    // Developer specified in-app purchase resolution type.
    public enum PurchaseResolutionType
    {
        // The purchase was not authorized or could not be processed.
        Failure,

        // The purchase was authorized and successfully processed.
        Success,

        // The purchase was canceled before completion.
        Cancelled,

        // The product in question is not a valid product.
        InvalidProduct
    }
}
