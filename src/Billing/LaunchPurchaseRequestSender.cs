/*
 * Carries one purchase request's arguments from the billing controller to the billing interop. The
 * nested factory binds the interop, and its Create passes the per-request values to the private
 * constructor, which rejects a null interop or null window options. Send hands everything to the
 * interop together with the caller's error callback and a success callback that reports
 * LaunchPurchaseResult.Success. Send gives back that success delegate as its object result.
 */
using System;
using Google.Hpe.Utils;
using Google.Play.Games.Logging;
using Google.Play.Games.Utils.AutoFactory;

namespace Google.Play.Games.Service.MibeRa.Billing
{
    /// <summary>
    /// Performs an IPC request via GDS.
    /// </summary>
    public class LaunchPurchaseRequestSender : IGdsRequestSender<LaunchPurchaseResult>
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IGdsBillingInterop _gdsBillingInterop;
        private readonly string _itemId;
        private readonly int _itemType;
        private readonly string _offerId;
        private readonly string _accountId;
        private readonly bool _isPointsSpendOffer;
        private readonly PurchaseWindowOptions _windowOptions;
        private readonly string _googlePlayInstallReferrer;
        private readonly string _androidDeviceId;

        /// <summary>
        /// The constructor is private, so instances come only from Factory.Create. Only the interop
        /// and the window options are checked, and the strings may be null.
        /// </summary>
        [AutoFactory]
        private LaunchPurchaseRequestSender(
            [Injected] IGdsBillingInterop gdsBillingInterop,
            string itemId,
            int itemType,
            string offerId,
            string accountId,
            bool isPointsSpendOffer,
            PurchaseWindowOptions windowOptions,
            string googlePlayInstallReferrer,
            string androidDeviceId)
        {
            _gdsBillingInterop = Require.NotNull(gdsBillingInterop);
            _itemId = itemId;
            _itemType = itemType;
            _offerId = offerId;
            _accountId = accountId;
            _isPointsSpendOffer = isPointsSpendOffer;
            _windowOptions = Require.NotNull(windowOptions);
            _googlePlayInstallReferrer = googlePlayInstallReferrer;
            _androidDeviceId = androidDeviceId;
        }

        /// <summary>
        /// Factory for <see cref="LaunchPurchaseRequestSender"/>.
        /// </summary>
        public class Factory
        {
            private readonly IGdsBillingInterop _gdsBillingInterop;

            public Factory(IGdsBillingInterop gdsBillingInterop)
            {
                // No null check here. A null interop is caught by the constructor's
                // Require.NotNull on every Create call instead.
                _gdsBillingInterop = gdsBillingInterop;
            }

            public LaunchPurchaseRequestSender Create(string itemId, int itemType, string offerId,
                string accountId, bool isPointsSpendOffer, PurchaseWindowOptions windowOptions,
                string googlePlayInstallReferrer, string androidDeviceId)
            {
                return new LaunchPurchaseRequestSender(_gdsBillingInterop, itemId, itemType, offerId, accountId,
                    isPointsSpendOffer, windowOptions, googlePlayInstallReferrer, androidDeviceId);
            }
        }

        public Object Send(
            Action<LaunchPurchaseResult> onSuccess,
            OnErrorCallback onError)
        {
            _log.Info($"Sending LaunchPurchase request to GDS");
            // The native success callback carries no payload; every other outcome arrives through
            // the error callback.
            OnSuccessCallback onSuccessCallback = () => onSuccess(LaunchPurchaseResult.Success);
            // The interop takes these in the same order as this constructor. Reordering them for
            // the native call, with the account id first, is left to the interop.
            _gdsBillingInterop.LaunchPurchase(_itemId, _itemType, _offerId, _accountId, _isPointsSpendOffer,
                _windowOptions, _googlePlayInstallReferrer, _androidDeviceId, onSuccessCallback, onError);
            // The returned object is the success delegate that was handed to the interop, not a
            // purchase result.
            return onSuccessCallback;
        }
    }
}
