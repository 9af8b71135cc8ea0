// Stand-in for the host service's phenotype (feature flag) module
// (Google.Play.Games.Service.Phenotype): the host sets the flags, then activates them.
using Google.Hpe.Scoping;

namespace Google.Play.Games.Service.Phenotype
{
    public interface IPhenotypeModule
    {
        Scoped<IPhenotypeFlagsController> FlagsController { get; }
    }

    public interface IPhenotypeFlagsController
    {
        PhenotypeFlags Flags { get; }
    }

    public sealed class PhenotypeFlags
    {
        public MibeRaFeatureFlags MibeRaFeature { get; } = new MibeRaFeatureFlags();
    }

    public sealed class MibeRaFeatureFlags
    {
        public double PcIdRetrievalRetryIntervalSeconds { get; set; }

        public double PcIdRetrievalExponentialBackoffInitialDelaySeconds { get; set; }

        public bool EnableSetEmulatorId { get; set; }

        public bool UseBasicThreadPoolForIpc { get; set; }
    }

    public sealed class PhenotypeModule : IPhenotypeModule, IPhenotypeFlagsController
    {
        public Scoped<IPhenotypeFlagsController> FlagsController { get; } = new Scoped<IPhenotypeFlagsController>();

        public PhenotypeFlags Flags { get; } = new PhenotypeFlags();

        public void Activate() => FlagsController.Activate(this);
    }
}
