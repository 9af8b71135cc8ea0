/*
 * Narrow interface exposing only the IPC thread-pool switch from IGdsInterop.
 */
namespace Google.Play.Games.Service.MibeRa.IpcConfig
{
    public interface IIpcConfigInterop
    {
        void UseBasicThreadPoolForIpc(bool useBasicThreadPoolForIpc);
    }
}
