/*
 * Turns billing calls into requests sent through the shared request dispatcher factory. Each call
 * creates a sender that holds the call's arguments, wraps it in a new dispatcher with a fresh
 * request id, and returns that dispatcher's task. A purchase gets the ten-minute timeout and
 * purchase preparation gets 30 seconds. Only the two sender factories hold the interop passed to
 * the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Service.V1;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Billing
{
    /// <summary>
    /// Builds one dispatcher per call with a fresh request id.
    /// </summary>
    public sealed class GdsBillingController : IGdsBillingController
    {
        /// <summary>
        /// A purchase waits on the person at the purchase window, so it gets far longer than the
        /// 30 seconds of the other requests.
        /// </summary>
        private static readonly TimeSpan _launchPurchaseTimeout = TimeSpan.FromMinutes(10);

        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly LaunchPurchaseRequestSender.Factory _launchPurchaseRequestSenderFactory;
        private readonly PreparePurchaseRequestSender.Factory _preparePurchaseRequestSenderFactory;

        public GdsBillingController(IGdsBillingInterop gdsBillingInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            _gdsRequestDispatcherFactory = Require.NotNull(gdsRequestDispatcherFactory);
            // Both sender factories share the one interop, and each Create call gives a sender for
            // a single request.
            _launchPurchaseRequestSenderFactory = new LaunchPurchaseRequestSender.Factory(gdsBillingInterop);
            _preparePurchaseRequestSenderFactory = new PreparePurchaseRequestSender.Factory(gdsBillingInterop);
        }

        public Task<LaunchPurchaseResult> LaunchPurchaseAsync(LaunchPurchaseRequest launchPurchaseRequest,
            string accountId, string referrer = null, CancellationToken cancellationToken = default)
        {
            Require.NotNull(launchPurchaseRequest);
            // A new GUID for each call, so two purchases in flight carry different request ids.
            string requestId = Guid.NewGuid().ToString();
            // Only the source pid and window handle go into the window options. The referrer and
            // Android device id are passed through as given, even when null, as the example host's
            // null referrer is.
            LaunchPurchaseRequestSender requestSender = _launchPurchaseRequestSenderFactory.Create(
                launchPurchaseRequest.ItemId,
                launchPurchaseRequest.ItemType,
                launchPurchaseRequest.OfferId,
                accountId,
                launchPurchaseRequest.IsPointsSpendOffer,
                new PurchaseWindowOptions(launchPurchaseRequest.SourcePid, launchPurchaseRequest.SourceWindowHandle),
                referrer,
                launchPurchaseRequest.AndroidDeviceId);
            // The caller's token goes to SendRequestAsync, not to the sender, so it can affect
            // only the dispatcher's wait.
            return _gdsRequestDispatcherFactory.Create(requestSender, _launchPurchaseTimeout, requestId)
                .SendRequestAsync(cancellationToken);
        }

        /// <summary>
        /// Returns a plain Task because preparation has no result, only success or failure.
        /// </summary>
        public Task PreparePurchaseAsync(int sourcePid, CancellationToken cancellationToken = default)
        {
            string requestId = Guid.NewGuid().ToString();
            return _gdsRequestDispatcherFactory
                .Create(_preparePurchaseRequestSenderFactory.Create(sourcePid), TimeSpan.FromSeconds(30), requestId)
                .SendRequestAsync(cancellationToken);
        }
    }
}
