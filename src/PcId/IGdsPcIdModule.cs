/*
 * Runnable-stage module that publishes PC id state as an async observable and can fetch the id on
 * demand as a string.
 */
using Google.Hpe.Scoping;
using Google.Hpe.Utils;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Logging;
using Google.Play.Games.Observables;
using System;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa.PcId
{

    public interface IGdsPcIdModule : IModule<BssStages.Runnable>
    {
        IAsyncObservable<PcIdState> ObservablePcIdState { get; }

        Task<String> DoPcIdFetchAsync();
    }
}
