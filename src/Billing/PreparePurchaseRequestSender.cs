/*
 * Issues one PreparePurchase request for a fixed source process id. The nested Factory captures
 * the billing interop, and Create binds the pid. Send logs, wraps onSuccess in a parameterless
 * OnSuccessCallback that reports true, calls the interop, and returns that wrapper. Sending the
 * request again reuses the same pid.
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
    public class PreparePurchaseRequestSender : IGdsRequestSender<bool>
    {
        
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IGdsBillingInterop _gdsBillingInterop;
        private readonly Int32 _sourcePid;
        
        [AutoFactory]
        private PreparePurchaseRequestSender(
            [Injected] IGdsBillingInterop gdsBillingInterop,
            Int32 sourcePid)
        {
            // Rejects a null interop here, not in Factory; the pid is stored unvalidated.
            _gdsBillingInterop = Require.NotNull(gdsBillingInterop);
            _sourcePid = sourcePid;
        }

        /// <summary>
        /// Factory for <see cref="PreparePurchaseRequestSender"/>.
        /// </summary>
        public class Factory
        {
            private readonly IGdsBillingInterop _gdsBillingInterop;

            /// <summary>
            /// Stores the interop unchecked; a null value surfaces only when Create builds a
            /// sender.
            /// </summary>
            public Factory(IGdsBillingInterop gdsBillingInterop)
            {
                _gdsBillingInterop = gdsBillingInterop;
            }
            
            /// <summary>
            /// Create a new instance of this class.
            /// </summary>
            /// <param name="sourcePid">The process id of the game calling external purchase.</param>
            public PreparePurchaseRequestSender Create(Int32 sourcePid)
            {
                return new PreparePurchaseRequestSender(_gdsBillingInterop, sourcePid);
            }
        }
        
        /// <summary>
        /// The returned object is the exact delegate handed to the interop, so the caller can keep
        /// it referenced while the call may still invoke it.
        /// </summary>
        public Object Send(
            Action<bool> onSuccess,
            OnErrorCallback onError)
        {
            _log.Info($"Sending PreparePurchase request to GDS");
            OnSuccessCallback onSuccessCallback = () => onSuccess(true);
            _gdsBillingInterop.PreparePurchase(_sourcePid, onSuccessCallback, onError);
            return onSuccessCallback;
        }
    }
}
