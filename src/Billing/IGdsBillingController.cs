/*
 * Task-based billing contract for launching purchases and preparing a process for purchase. The
 * optional referrer and cancellation token default to null and none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Service.V1;

namespace Google.Play.Games.Service.MibeRa.Billing
{
    public interface IGdsBillingController
    {
        Task<LaunchPurchaseResult> LaunchPurchaseAsync(
            LaunchPurchaseRequest launchPurchaseRequest,
            String accountId,
            String referrer = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// sourcePid identifies the game process that will make the purchase.
        /// </summary>
        Task PreparePurchaseAsync(Int32 sourcePid, CancellationToken cancellationToken = default);
    }
}
