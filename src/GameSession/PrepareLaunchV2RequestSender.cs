/*
 * Sends the second version of launch preparation, which carries three extra path arguments and
 * answers with a numeric status plus a session token. Send builds a callback that converts the
 * status through ToPrepareLaunchStatus and packs both values into a PrepareLaunchV2Result for
 * onSuccess. It then forwards all stored fields and the error delegate to IGdsGameSessionInterop
 * and returns the callback. Fields are fixed at construction, so one sender describes exactly one
 * request.
 */
using Google.Hpe.Utils;
using Google.Play.Games.Utils.AutoFactory;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    internal class PrepareLaunchV2RequestSender : IGdsRequestSender<PrepareLaunchV2Result>
    {
        private readonly IGdsGameSessionInterop _gameSessionInterop;

        private readonly string _accountId;
        private readonly string _packageName;
        private readonly string _installationRootPath;
        private readonly string _wpkManifestPath;
        private readonly string _wpkManifestSignaturePath;

        [AutoFactory]
        private PrepareLaunchV2RequestSender(
            [Injected] IGdsGameSessionInterop gameSessionInterop,
            string accountId,
            string packageName,
            string installationRootPath,
            string wpkManifestPath,
            string wpkManifestSignaturePath
        )
        {
            _gameSessionInterop = Require.NotNull(gameSessionInterop);
            _accountId = accountId;
            _packageName = packageName;
            _installationRootPath = installationRootPath;
            _wpkManifestPath = wpkManifestPath;
            _wpkManifestSignaturePath = wpkManifestSignaturePath;
        }

        /// <summary>
        /// Only 0, 1 and 2 have their own cases. Every other value, for example 3 or -1, falls to
        /// the discard arm and is reported as NoEntitlement rather than causing an error.
        /// </summary>
        private static PrepareLaunchStatus ToPrepareLaunchStatus(int status) => status switch
        {
            0 => PrepareLaunchStatus.Unknown,
            1 => PrepareLaunchStatus.Success,
            2 => PrepareLaunchStatus.NetworkIssues,
            _ => PrepareLaunchStatus.NoEntitlement,
        };

        public object Send(System.Action<PrepareLaunchV2Result> onSuccess, OnErrorCallback onError)
        {
            // Only the status is converted; the session token passes through as received. For
            // example, (1, token) becomes Success with that same token.
            PrepareLaunchV2Callback callback = (status, sessionToken) =>
                onSuccess(new PrepareLaunchV2Result(ToPrepareLaunchStatus(status), sessionToken));
            _gameSessionInterop.PrepareLaunchV2(
                _accountId,
                _packageName,
                _installationRootPath,
                _wpkManifestPath,
                _wpkManifestSignaturePath,
                callback,
                onError);

            return callback;
        }

        public class Factory
        {
            private readonly IGdsGameSessionInterop _gameSessionInterop;

            public Factory(IGdsGameSessionInterop gameSessionInterop)
            {
                _gameSessionInterop = gameSessionInterop;
            }

            /// <summary>
            /// Arguments go to the constructor in the same order. The three path strings are
            /// positional and share one type, so reordering them here would mismatch them without a
            /// compile error.
            /// </summary>
            public PrepareLaunchV2RequestSender Create(
                string accountId,
                string packageName,
                string installationRootPath,
                string wpkManifestPath,
                string wpkManifestSignaturePath)
            {
                return new PrepareLaunchV2RequestSender(
                    _gameSessionInterop,
                    accountId,
                    packageName,
                    installationRootPath,
                    wpkManifestPath,
                    wpkManifestSignaturePath);
            }
        }
    }
}
