/*
 * Requests an access token for one account and a set of scopes. Send logs the account ID and wraps
 * onSuccess in a GetAccessTokenCallback that forwards the token string. It passes that callback
 * with the scopes and error delegate to IIdentityInterop, then returns the callback. The account
 * ID and scopes go through Require.NotNull at construction, like the interop.
 */
using Google.Play.Games.Logging;
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    internal class GetAccessTokenRequestSender : IGdsRequestSender<string>
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IIdentityInterop _identityInterop;

        private readonly string _accountId;

        /// <summary>
        /// The array reference is stored, not copied. Changes the caller makes to its elements
        /// before Send runs are therefore seen by the request.
        /// </summary>
        private readonly string[] _scopes;

        [AutoFactory]
        private GetAccessTokenRequestSender(
            [Injected] IIdentityInterop identityInterop,
            string accountId,
            string[] scopes
        )
        {
            _identityInterop = Require.NotNull(identityInterop);
            _accountId = Require.NotNull(accountId);
            _scopes = Require.NotNull(scopes);
        }

        public object Send(System.Action<string> onSuccess, OnErrorCallback onError)
        {
            _log.Info($"Sending GetAccessToken request to GDS for account {_accountId}");

            var callback = new GetAccessTokenCallback(response => onSuccess(response));

            _identityInterop.GetAccessToken(_accountId, _scopes, callback, onError);

            return callback;
        }

        public class Factory
        {
            private readonly IIdentityInterop _identityInterop;

            public Factory(IIdentityInterop identityInterop)
            {
                _identityInterop = identityInterop;
            }

            public GetAccessTokenRequestSender Create(string accountId, string[] scopes)
            {
                return new GetAccessTokenRequestSender(_identityInterop, accountId, scopes);
            }
        }
    }
}
