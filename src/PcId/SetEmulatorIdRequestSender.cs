/*
 * Wraps the interop's SetEmulatorId call as a dispatcher request sender for one account ID and
 * Android ID, both fixed at construction; the nested Factory creates one sender per request. Send
 * reports success as true, because the interop's success callback carries no value.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.PcId
{
    internal class SetEmulatorIdRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsPcIdInterop _gdsPcIdInterop;
        private readonly string _accountId;
        private readonly ulong _androidId;

        [AutoFactory]
        private SetEmulatorIdRequestSender(
            [Injected] IGdsPcIdInterop gdsPcIdInterop,
            string accountId,
            ulong androidId)
        {
            _gdsPcIdInterop = Require.NotNull(gdsPcIdInterop);
            // A null account ID throws at construction; any androidId, including 0, is accepted
            // here.
            _accountId = Require.NotNull(accountId);
            _androidId = androidId;
        }

        public object Send(System.Action<bool> onSuccess, OnErrorCallback onError)
        {
            var callback = new OnSuccessCallback(() => onSuccess(true));
            // Returns the callback object to the dispatcher, as GetPcIdRequestSender does.
            _gdsPcIdInterop.SetEmulatorId(_accountId, _androidId, callback, onError);
            return callback;
        }

        public class Factory
        {
            private readonly IGdsPcIdInterop _gdsPcIdInterop;

            public Factory(IGdsPcIdInterop gdsPcIdInterop)
            {
                _gdsPcIdInterop = gdsPcIdInterop;
            }

            public SetEmulatorIdRequestSender Create(string accountId, ulong androidId)
            {
                return new SetEmulatorIdRequestSender(_gdsPcIdInterop, accountId, androidId);
            }
        }
    }
}
