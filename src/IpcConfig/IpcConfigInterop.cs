/*
 * Forwards the IPC thread-pool choice to the GDS interop unchanged. Its only other step is
 * rejecting a null interop when it is constructed.
 */
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.IpcConfig
{
    public sealed class IpcConfigInterop : IIpcConfigInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public IpcConfigInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        public void UseBasicThreadPoolForIpc(bool useBasicThreadPoolForIpc)
        {
            _gdsInterop.UseBasicThreadPoolForIpc(useBasicThreadPoolForIpc);
        }
    }
}
