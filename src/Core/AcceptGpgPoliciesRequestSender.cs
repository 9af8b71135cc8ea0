/*
 * Wraps the policy-acceptance call in the request-sender shape shared by the other senders. Send
 * registers a success delegate that reports true, forwards it and the error delegate to
 * IGdsCoreInterop, and returns that delegate. The nested Factory holds the interop and creates one
 * sender per request.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Core
{
    internal class AcceptGpgPoliciesRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsCoreInterop _coreInterop;

        [AutoFactory]
        private AcceptGpgPoliciesRequestSender(
            [Injected] IGdsCoreInterop coreInterop
        )
        {
            _coreInterop = Require.NotNull(coreInterop);
        }

        public object Send(System.Action<bool> onSuccess, OnErrorCallback onError)
        {
            // The interop callback carries no data, so success is always reported as true.
            // Failures reach the caller only through onError.
            AcceptGpgPoliciesCallback callback = () => onSuccess(true);

            _coreInterop.AcceptGpgPolicies(callback, onError);

            return callback;
        }

        public class Factory
        {
            private readonly IGdsCoreInterop _coreInterop;

            public Factory(IGdsCoreInterop coreInterop)
            {
                _coreInterop = coreInterop;
            }

            public AcceptGpgPoliciesRequestSender Create()
            {
                return new AcceptGpgPoliciesRequestSender(_coreInterop);
            }
        }
    }
}
