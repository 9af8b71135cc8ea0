/*
 * Test helpers that stand in for the host service. TestHost builds the phenotype, Android users
 * and accounts modules and a GdsServices over them. It activates the flags unless told not to.
 * ConfiguredDispatcherFactory pairs a Delayer with a fake IPC config module whose scope is already
 * active.
 */
using Google.Hpe.Scoping;
using Google.Hpe.Service.Accounts;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.AndroidUsers.API;
using Google.Play.Games.Service.MibeRa.IpcConfig;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    /// <summary>
    /// Plays the host service as the example does: builds the host's modules and the layer's start.
    /// </summary>
    internal sealed class TestHost
    {
        public readonly PhenotypeModule Phenotype = NewPhenotype();
        public readonly AndroidUsersModule AndroidUsers = new AndroidUsersModule();
        public readonly AccountsModule Accounts = new AccountsModule();
        public readonly GdsServices Services;

        public TestHost(bool activateFlags = true)
        {
            Services = new GdsServices(new Delayer(), Phenotype, new RecorderModule(), AndroidUsers, Accounts);
            // Passing false leaves the phenotype scope inactive, so a caller can call
            // Phenotype.Activate itself later.
            if (activateFlags)
            {
                Phenotype.Activate();
            }
        }

        public static PhenotypeModule NewPhenotype()
        {
            var phenotype = new PhenotypeModule();
            var mibeRaFeature = phenotype.Flags.MibeRaFeature;
            // These flags give a 600-second retry interval and a 0.5-second initial backoff delay,
            // and they turn on the two features below.
            mibeRaFeature.PcIdRetrievalRetryIntervalSeconds = 600;
            mibeRaFeature.PcIdRetrievalExponentialBackoffInitialDelaySeconds = 0.5;
            mibeRaFeature.EnableSetEmulatorId = true;
            mibeRaFeature.UseBasicThreadPoolForIpc = true;
            return phenotype;
        }

        /// <summary>
        /// A dispatcher factory whose IPC is configured already.
        /// </summary>
        public static GdsRequestDispatcherFactory ConfiguredDispatcherFactory()
        {
            var ipcConfigModule = new IpcConfigModule();
            // The scope is activated before the factory exists, so its dispatchers can send at
            // once, as the first three tests require.
            ipcConfigModule.Configured.Activate(true);
            return new GdsRequestDispatcherFactory(new Delayer(), ipcConfigModule);
        }
    }

    internal sealed class IpcConfigModule : IGdsIpcConfigModule
    {
        public readonly Scoped<bool> Configured = new Scoped<bool>();

        /// <summary>
        /// This exposes the same Scoped instance as IScope, so activating Configured is what the
        /// dispatcher sees.
        /// </summary>
        public IScope IpcConfigured => Configured;
    }
}
