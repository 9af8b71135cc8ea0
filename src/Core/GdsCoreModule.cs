/*
 * Gives the host a health monitor and a way to accept GPG policies, both run as requests built
 * through the shared dispatcher factory. The HealthMonitor scope is activated in the constructor
 * with a monitor that uses the same interop and factory, so it holds a value from the moment the
 * module exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Scoping;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Core
{
    public sealed class GdsCoreModule : Module<BssStages.Runnable>, IGdsCoreModule
    {
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly AcceptGpgPoliciesRequestSender.Factory _acceptGpgPoliciesRequestSenderFactory;

        public Scoped<GdsHealthMonitor> HealthMonitor { get; } = new Scoped<GdsHealthMonitor>();

        public GdsCoreModule(IGdsCoreInterop coreInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            _gdsRequestDispatcherFactory = Require.NotNull(gdsRequestDispatcherFactory);
            _acceptGpgPoliciesRequestSenderFactory = new AcceptGpgPoliciesRequestSender.Factory(coreInterop);
            HealthMonitor.Activate(new GdsHealthMonitor(coreInterop, gdsRequestDispatcherFactory));
        }

        /// <summary>
        /// Each acceptance is one request with a new id and a 30-second timeout, and its task
        /// carries no result.
        /// </summary>
        public Task AcceptGpgPoliciesAsync(CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            return _gdsRequestDispatcherFactory
                .Create(_acceptGpgPoliciesRequestSenderFactory.Create(), TimeSpan.FromSeconds(30), requestId)
                .SendRequestAsync(cancellationToken);
        }
    }
}
