/*
 * Removes one account. Send logs the request, installs a RemoveAccountCallback that reports true,
 * forwards the account ID and both delegates to IIdentityInterop, and returns the callback. The
 * account ID goes through Require.NotNull at construction. The nested Factory supplies the interop
 * for each new sender.
 */
using Google.Play.Games.Logging;
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    internal class RemoveAccountRequestSender : IGdsRequestSender<bool>
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IIdentityInterop _identityInterop;

        private readonly string _accountId;

        [AutoFactory]
        private RemoveAccountRequestSender(
            [Injected] IIdentityInterop identityInterop,
            string accountId
        )
        {
            _identityInterop = Require.NotNull(identityInterop);
            _accountId = Require.NotNull(accountId);
        }

        public object Send(System.Action<bool> onSuccess, OnErrorCallback onError)
        {
            _log.Info($"Sending request to remove account to GDS");

            // The success callback carries no data, so removal is reported only as true.
            RemoveAccountCallback callback = () => onSuccess(true);

            _identityInterop.RemoveAccount(_accountId, callback, onError);

            return callback;
        }

        public class Factory
        {
            private readonly IIdentityInterop _identityInterop;

            public Factory(IIdentityInterop identityInterop)
            {
                _identityInterop = identityInterop;
            }

            public RemoveAccountRequestSender Create(string accountId)
            {
                return new RemoveAccountRequestSender(_identityInterop, accountId);
            }
        }
    }
}
