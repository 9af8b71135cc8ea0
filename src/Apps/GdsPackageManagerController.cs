/*
 * Records game installs and uninstalls with GDS by building a per-call request sender and handing
 * it to a dispatcher that turns the callback-based call into a Task. Each public method builds its
 * sender, wraps it with GdsRequestDispatcherFactory.Create<bool>, and calls SendRequestAsync. The
 * senders reach the daemon through IGdsPackageManagerInterop. The bool result is dropped, so
 * callers only observe completion or failure.
 */
using System;
using Google.Hpe.Utils;
using Google.Play.Games.Logging;
using System.Threading.Tasks;
using System.Threading;

namespace Google.Play.Games.Service.MibeRa.Apps
{
    /// <summary>
    /// Game package management for GDS. This allows the game client to record the install or
    /// un-install of the game client with GDS.
    /// </summary>
    public class GdsPackageManagerController : IGdsPackageManagerController
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        /// <summary>
        /// Shared by both record methods; a new dispatcher is created for every call.
        /// </summary>
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly RecordInstallRequestSender.Factory _recordInstallRequestSenderFactory;
        private readonly RecordUninstallRequestSender.Factory _recordUninstallRequestSenderFactory;

        public GdsPackageManagerController(
            IGdsPackageManagerInterop gdsPackageManagerInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            _gdsRequestDispatcherFactory = Require.NotNull(gdsRequestDispatcherFactory);
            // The interop is not null-checked here; each sender constructor runs it through
            // Require.NotNull when a request is built.
            _recordInstallRequestSenderFactory = new RecordInstallRequestSender.Factory(gdsPackageManagerInterop);
            _recordUninstallRequestSenderFactory = new RecordUninstallRequestSender.Factory(gdsPackageManagerInterop);
        }

        public Task RecordInstallAsync(String packageName, String installReferrer)
        {
            _log.Info($"Recording a PC game install with GDS: ", $"packageName: {packageName} referrer: {installReferrer}");

            // CancellationToken.None means callers cannot cancel the wait. The 30-second TimeSpan
            // goes to the dispatcher, and the package name is passed as its disambiguator.
            return _gdsRequestDispatcherFactory
                .Create<bool>(
                    _recordInstallRequestSenderFactory.Create(packageName, installReferrer),
                    TimeSpan.FromSeconds(30),
                    packageName) /*disambiguator*/
                .SendRequestAsync(CancellationToken.None);
        }

        public Task RecordUninstallAsync(String packageName)
        {
            _log.Info($"Recording a PC game uninstall with GDS packageName: {packageName}");

            return _gdsRequestDispatcherFactory
                .Create<bool>(
                    _recordUninstallRequestSenderFactory.Create(packageName),
                    TimeSpan.FromSeconds(30),
                    packageName) /*disambiguator*/
                .SendRequestAsync(CancellationToken.None);
        }
    }
}
