/*
 * Sends one launch-preparation request for one account and package. Send wraps the success action
 * in a PrepareLaunchCallback, hands it with the error delegate to IGdsGameSessionInterop, and
 * returns that callback. The string response reaches onSuccess unchanged. The nested Factory keeps
 * the interop and supplies it along with the per-request arguments.
 */
using Google.Hpe.Utils;
using Google.Play.Games.Utils.AutoFactory;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    internal class PrepareLaunchRequestSender : IGdsRequestSender<string>
    {
        private readonly IGdsGameSessionInterop _gameSessionInterop;

        private readonly string _accountId;
        private readonly string _packageName;

        [AutoFactory]
        private PrepareLaunchRequestSender(
            [Injected] IGdsGameSessionInterop gameSessionInterop,
            string accountId,
            string packageName
        )
        {
            _gameSessionInterop = Require.NotNull(gameSessionInterop);
            // Account and package are stored without a null check; only the interop goes through
            // Require.NotNull.
            _accountId = accountId;
            _packageName = packageName;
        }

        public object Send(System.Action<string> onSuccess, OnErrorCallback onError)
        {
            PrepareLaunchCallback callback = response => onSuccess(response);
            _gameSessionInterop.PrepareLaunch(_accountId, _packageName, callback, onError);

            return callback;
        }

        public class Factory
        {
            private readonly IGdsGameSessionInterop _gameSessionInterop;

            public Factory(IGdsGameSessionInterop gameSessionInterop)
            {
                _gameSessionInterop = gameSessionInterop;
            }

            public PrepareLaunchRequestSender Create(string accountId, string packageName)
            {
                return new PrepareLaunchRequestSender(_gameSessionInterop, accountId, packageName);
            }
        }
    }
}
