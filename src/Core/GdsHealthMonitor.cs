using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Core
{
    /// <summary>
    /// Sends one health request per check, with a fresh request id that is also the health check
    /// id, and a 30-second timeout.
    /// </summary>
    public sealed class GdsHealthMonitor
    {
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly HealthRequestSender.Factory _healthRequestSenderFactory;

        public GdsHealthMonitor(IGdsCoreInterop coreInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            _gdsRequestDispatcherFactory = Require.NotNull(gdsRequestDispatcherFactory);
            _healthRequestSenderFactory = new HealthRequestSender.Factory(coreInterop);
        }

        public Task DoHealthCheckAsync()
        {
            string requestId = Guid.NewGuid().ToString();
            return _gdsRequestDispatcherFactory
                .Create(_healthRequestSenderFactory.Create(requestId), TimeSpan.FromSeconds(30), requestId)
                .SendRequestAsync(CancellationToken.None);
        }
    }
}
