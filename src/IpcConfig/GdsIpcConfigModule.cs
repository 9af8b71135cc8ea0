/*
 * Waits until the phenotype flags controller is active, then tells GDS whether to use the basic
 * thread pool for IPC and activates the IpcConfigured scope with that choice. GdsServices gives
 * this module to the shared dispatcher factory, which is how the requests depend on that scope.
 */
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Scoping;
using Google.Hpe.Utils;
using Google.Play.Games.Logging;
using Google.Play.Games.Service.Phenotype;

namespace Google.Play.Games.Service.MibeRa.IpcConfig
{
    /// <summary>
    /// Applies the IPC settings from the phenotype flags before any request is sent, then activates
    /// IpcConfigured, on which every request dispatcher waits.
    /// </summary>
    public sealed class GdsIpcConfigModule : Module<BssStages.Runnable>, IGdsIpcConfigModule
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IIpcConfigInterop _ipcConfigInterop;
        private readonly Scoped<bool> _ipcConfigured = new Scoped<bool>();

        public IScope IpcConfigured => _ipcConfigured;

        public GdsIpcConfigModule(IPhenotypeModule phenotypeModule, IIpcConfigInterop ipcConfigInterop)
        {
            Require.NotNull(phenotypeModule);
            _ipcConfigInterop = Require.NotNull(ipcConfigInterop);

            // Registered in the constructor. ConfigureIpcAsync runs once the flags controller is
            // active, and it receives that controller and a token.
            WhenActive(phenotypeModule.FlagsController)
                .AsyncCall(ConfigureIpcAsync);
        }

        private Task ConfigureIpcAsync(IPhenotypeFlagsController phenotypeFlagsController,
            CancellationToken cancellationToken)
        {
            // Read when the controller becomes active, so the host must set the flag before it
            // activates the phenotype module, as the example host does.
            var useBasicThreadPool = phenotypeFlagsController.Flags.MibeRaFeature.UseBasicThreadPoolForIpc;
            _log.Info($"Configuring IPC. Basic thread pool: {useBasicThreadPool}");
            _ipcConfigInterop.UseBasicThreadPoolForIpc(useBasicThreadPool);
            // Activated only after the interop call returns, so anything waiting on IpcConfigured
            // sees the setting already applied. The scope's value is the flag itself.
            _ipcConfigured.Activate(useBasicThreadPool);
            return Task.CompletedTask;
        }
    }
}
