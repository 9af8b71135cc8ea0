/*
 * Adapts the device-id calls of IGdsInterop to IGdsPcIdInterop. Any exception thrown by the
 * interop call becomes an onErrorCallback invocation with GdsInterop.GdsInteropFailure and the
 * exception text, so callers see failures only through the callback.
 */
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.PcId
{
    public sealed class GdsPcIdInterop : IGdsPcIdInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public GdsPcIdInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }
        
        public void GetPcId(GetPcIdCallback getPcIdCallback, OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.GetDeviceId(getPcIdCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                // e.ToString() includes the exception type and stack trace, so the reported
                // message carries more than e.Message.
                onErrorCallback.Invoke(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void SetEmulatorId(string accountId, ulong androidId, OnSuccessCallback onSuccessCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.SetEmulatorId(accountId, androidId, onSuccessCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback.Invoke(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
