/*
 * Wraps one health check for the request dispatcher. The factory binds the core interop, Create
 * adds the check id, and Send passes CheckHealth a callback that reports true.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Core
{
    /// <summary>
    /// Asks the daemon for a health check; no payload is returned, so success is always true.
    /// </summary>
    internal class HealthRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsCoreInterop _coreInterop;
        private readonly string _healthCheckRequestId;

        [AutoFactory]
        private HealthRequestSender(
            [Injected] IGdsCoreInterop coreInterop,
            string healthCheckRequestId
        )
        {
            _coreInterop = Require.NotNull(coreInterop);
            _healthCheckRequestId = healthCheckRequestId;
        }

        public object Send(System.Action<bool> onSuccess, OnErrorCallback onError)
        {
            // The health callback takes no arguments, so success maps to true, while failures
            // reach onError unchanged.
            HealthCallback callback = () => onSuccess(true);

            _coreInterop.CheckHealth(_healthCheckRequestId, callback, onError);

            // The callback delegate is returned as the sender's object result, the same way the
            // billing sender returns its own.
            return callback;
        }

        public class Factory
        {
            private readonly IGdsCoreInterop _coreInterop;

            public Factory(IGdsCoreInterop coreInterop)
            {
                // Not checked here, because the constructor checks the interop on each Create.
                _coreInterop = coreInterop;
            }

            public HealthRequestSender Create(string healthCheckRequestId)
            {
                return new HealthRequestSender(_coreInterop, healthCheckRequestId);
            }
        }
    }
}
