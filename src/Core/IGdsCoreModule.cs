using Google.Hpe.Scoping;
using Google.Hpe.Utils.Timing;

namespace Google.Play.Games.Service.MibeRa.Core
{
    public interface IGdsCoreModule : IModule<BssStages.Runnable>
    {
        /// <summary>
        /// The health monitor is exposed as a scoped value.
        /// </summary>
        Scoped<GdsHealthMonitor> HealthMonitor { get; }
    }
}
