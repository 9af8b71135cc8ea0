/*
 * Runnable-stage module exposing the scope that exists once IPC is configured.
 */
using Google.Hpe.Scoping;

namespace Google.Play.Games.Service.MibeRa.IpcConfig
{
    public interface IGdsIpcConfigModule : IModule<BssStages.Runnable>
    {
        IScope IpcConfigured { get; }
    }
}
