using Google.Hpe.Service.Accounts;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.AndroidUsers.API;
using Google.Play.Games.Service.MibeRa.Apps;
using Google.Play.Games.Service.MibeRa.Billing;
using Google.Play.Games.Service.MibeRa.Core;
using Google.Play.Games.Service.MibeRa.GameSession;
using Google.Play.Games.Service.MibeRa.Identity;
using Google.Play.Games.Service.MibeRa.IpcConfig;
using Google.Play.Games.Service.MibeRa.PcId;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;

namespace Google.Play.Games.Service.MibeRa
{
    /// <summary>
    /// The start of the layer: creates each interop, module and controller once and joins them,
    /// from what the host service provides. The modules go once the host activates the phenotype
    /// flags; until IPC is configured, every request waits.
    /// </summary>
    public sealed class GdsServices
    {
        public GdsServices(
            IDelayer delayer,
            IPhenotypeModule phenotypeModule,
            IRecorderModule recorderModule,
            IAndroidUsersModule androidUsersModule,
            IAccountsModule accountsModule)
        {
            var gdsInterop = new GdsInterop();
            IpcConfigModule = new GdsIpcConfigModule(phenotypeModule, new IpcConfigInterop(gdsInterop));
            var gdsRequestDispatcherFactory = new GdsRequestDispatcherFactory(delayer, IpcConfigModule);

            CoreModule = new GdsCoreModule(new GdsCoreInterop(gdsInterop), gdsRequestDispatcherFactory);
            PcIdModule = new GdsPcIdModule(phenotypeModule, recorderModule, delayer, new GdsPcIdInterop(gdsInterop),
                gdsRequestDispatcherFactory, androidUsersModule, accountsModule);
            GameSessionController = new GdsGameSessionController(new GdsGameSessionInterop(gdsInterop),
                gdsRequestDispatcherFactory);
            PackageManagerController = new GdsPackageManagerController(new GdsPackageManagerInterop(gdsInterop),
                gdsRequestDispatcherFactory);
            BillingController = new GdsBillingController(new GdsBillingInterop(gdsInterop),
                gdsRequestDispatcherFactory);
            IdentityInterop = new IdentityInterop(gdsInterop);
            IdentityController = new GdsIdentityController(IdentityInterop, gdsRequestDispatcherFactory);
        }

#if WINDOWS
        /// <summary>
        /// Also creates the debug window module, whose window is shown on the host's main dispatcher.
        /// </summary>
        public GdsServices(
            IDelayer delayer,
            IPhenotypeModule phenotypeModule,
            IRecorderModule recorderModule,
            IAndroidUsersModule androidUsersModule,
            IAccountsModule accountsModule,
            System.Windows.Threading.Dispatcher mainDispatcher)
            : this(delayer, phenotypeModule, recorderModule, androidUsersModule, accountsModule)
        {
            DebugWindowModule = new GdsDebugWindowModule(CoreModule, PcIdModule, GameSessionController,
                mainDispatcher);
        }

        public IGdsDebugWindowModule DebugWindowModule { get; }
#endif

        public IGdsIpcConfigModule IpcConfigModule { get; }

        public IGdsCoreModule CoreModule { get; }

        public IGdsPcIdModule PcIdModule { get; }

        public IGdsGameSessionController GameSessionController { get; }

        public IGdsPackageManagerController PackageManagerController { get; }

        public IGdsBillingController BillingController { get; }

        public IIdentityInterop IdentityInterop { get; }

        public IGdsIdentityController IdentityController { get; }
    }
}
