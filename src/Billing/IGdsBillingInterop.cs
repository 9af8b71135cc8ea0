/*
 * Callback-based billing calls to GDS. Results arrive only through the success and error
 * callbacks. LaunchPurchase takes its window options as a managed PurchaseWindowOptions object.
 */
using System;

namespace Google.Play.Games.Service.MibeRa.Billing
{
    public interface IGdsBillingInterop
    {
        void LaunchPurchase(
            string itemId,
            int itemType,
            string offerId,
            string accountId,
            bool isPointsSpendOffer,
            PurchaseWindowOptions windowOptions,
            string googlePlayInstallReferrer,
            string androidDeviceId,
            OnSuccessCallback onSuccessCallback,
            OnErrorCallback onErrorCallback);

        void PreparePurchase(
            Int32 sourcePid,
            OnSuccessCallback onSuccessCallback,
            OnErrorCallback onErrorCallback);
    }
}
