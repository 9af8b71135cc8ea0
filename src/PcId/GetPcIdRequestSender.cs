/*
 * Wraps the interop's GetPcId call as a dispatcher request sender. Send builds a GetPcIdCallback
 * that forwards the ID to onSuccess, passes onError through unchanged, starts the call and returns
 * that callback object to the dispatcher.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.PcId
{
    internal class GetPcIdRequestSender : IGdsRequestSender<string>
    {
        private readonly IGdsPcIdInterop _gdsPcIdInterop;

        [AutoFactory]
        private GetPcIdRequestSender([Injected] IGdsPcIdInterop gdsPcIdInterop)
        {
            _gdsPcIdInterop = Require.NotNull(gdsPcIdInterop);
        }

        public object Send(System.Action<string> onSuccess, OnErrorCallback onError)
        {
            var callback = new GetPcIdCallback((pcId) => onSuccess(pcId));
            _gdsPcIdInterop.GetPcId(callback, onError);
            return callback;
        }

        public class Factory
        {
            private readonly IGdsPcIdInterop _gdsPcIdInterop;

            public Factory(IGdsPcIdInterop gdsPcIdInterop)
            {
                // There is no null check here; a null interop is rejected only when Create reaches
                // the private constructor.
                _gdsPcIdInterop = gdsPcIdInterop;
            }

            public GetPcIdRequestSender Create()
            {
                return new GetPcIdRequestSender(_gdsPcIdInterop);
            }
        }
    }
}
