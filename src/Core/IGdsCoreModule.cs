using Google.Hpe.Scoping;
using Google.Hpe.Utils.Timing;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa.Core
{
    public interface IGdsCoreModule : IModule<BssStages.Runnable>
    {
        /// <summary>
        /// The health monitor is exposed as a scoped value.
        /// </summary>
        Scoped<GdsHealthMonitor> HealthMonitor { get; }

        /// <summary>
        /// Completes once the daemon has accepted the service's policies.
        /// </summary>
        Task AcceptGpgPoliciesAsync(CancellationToken cancellationToken);
    }
}
