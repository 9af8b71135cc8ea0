/*
 * Sends a request to make one account the default. Send installs an OnSuccessCallback that reports
 * true, forwards the account ID and both delegates to IGdsGameSessionInterop, and returns the
 * callback. The nested Factory stores the interop and builds one sender per account ID. The
 * controller pairs this sender with OnIdentityException when it creates the dispatcher.
 */
using System;
using Google.Hpe.Utils;
using Google.Play.Games.Utils.AutoFactory;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    internal class SetDefaultAccountRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsGameSessionInterop _gdsGameSessionInterop;

        private readonly string _accountId;

        [AutoFactory]
        private SetDefaultAccountRequestSender(
            [Injected] IGdsGameSessionInterop gdsGameSessionInterop,
            string accountId
        )
        {
            _gdsGameSessionInterop = Require.NotNull(gdsGameSessionInterop);
            _accountId = accountId;
        }

        public object Send(Action<bool> onSuccess, OnErrorCallback onError)
        {
            // The success callback has no parameters, so the reported value is always true.
            OnSuccessCallback callback = () => onSuccess(true);
            _gdsGameSessionInterop.SetDefaultAccount(_accountId, callback, onError);

            return callback;
        }

        public class Factory
        {
            private readonly IGdsGameSessionInterop _gdsGameSessionInterop;

            public Factory(IGdsGameSessionInterop gdsGameSessionInterop)
            {
                _gdsGameSessionInterop = gdsGameSessionInterop;
            }

            public SetDefaultAccountRequestSender Create(string accountId)
            {
                return new SetDefaultAccountRequestSender(_gdsGameSessionInterop, accountId);
            }
        }
    }
}
