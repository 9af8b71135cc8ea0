/*
 * Adapts IGdsInterop for health checks and policy acceptance by forwarding each call with its
 * delegates unchanged. If the forwarded call throws synchronously, the exception becomes an
 * onErrorCallback invocation with GdsInterop.GdsInteropFailure and the exception text. Callers
 * therefore learn of failures only through the error delegate.
 */
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Core
{
    public sealed class GdsCoreInterop : IGdsCoreInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public GdsCoreInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        public void CheckHealth(string healthCheckRequestId, HealthCallback healthCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.Health(healthCheckRequestId, healthCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                // e.ToString() carries the exception type, message and stack trace, not just the
                // message.
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void AcceptGpgPolicies(AcceptGpgPoliciesCallback acceptGpgPoliciesCallback, OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.AcceptGpgPolicies(acceptGpgPoliciesCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
