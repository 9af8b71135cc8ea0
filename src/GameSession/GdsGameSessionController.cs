/*
 * Turns each game-session operation into an awaitable task. Each call builds a sender for its
 * arguments and wraps it in a dispatcher from GdsRequestDispatcherFactory, with a 30-second
 * timeout and a fresh GUID request ID. It then returns the dispatcher's SendRequestAsync task. The
 * three sender factories are built once in the constructor around the same IGdsGameSessionInterop
 * and reused for every call. Each call gets its own sender and dispatcher, and the controller
 * keeps no per-request state. The methods are explicit interface implementations, so they can be
 * reached only through IGdsGameSessionController.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    public sealed class GdsGameSessionController : IGdsGameSessionController
    {
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly SetDefaultAccountRequestSender.Factory _setDefaultAccountRequestSenderFactory;
        private readonly PrepareLaunchRequestSender.Factory _prepareLaunchRequestSenderFactory;
        private readonly PrepareLaunchV2RequestSender.Factory _prepareLaunchV2RequestSenderFactory;

        public GdsGameSessionController(IGdsGameSessionInterop gameSessionInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            // Only the dispatcher factory is null-checked here. gameSessionInterop goes through
            // Require.NotNull in each sender's constructor, when a factory's Create runs.
            _gdsRequestDispatcherFactory =
                Require.NotNull(gdsRequestDispatcherFactory);

            _setDefaultAccountRequestSenderFactory = new SetDefaultAccountRequestSender.Factory(gameSessionInterop);
            _prepareLaunchRequestSenderFactory = new PrepareLaunchRequestSender.Factory(gameSessionInterop);
            _prepareLaunchV2RequestSenderFactory = new PrepareLaunchV2RequestSender.Factory(gameSessionInterop);
        }

        Task IGdsGameSessionController.SetDefaultAccountAsync(string accountId, CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            SetDefaultAccountRequestSender requestSender = _setDefaultAccountRequestSenderFactory
                .Create(accountId);
            // Only this operation passes the two extra arguments, null and OnIdentityException.
            // OnIdentityException turns an error code and message into an IdentityException.
            var requestDispatcher = _gdsRequestDispatcherFactory.Create(requestSender, TimeSpan.FromSeconds(30),
                requestId, null, OnIdentityException);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        Task<string> IGdsGameSessionController.PrepareLaunchAsync(string accountId, string packageName,
            CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            PrepareLaunchRequestSender requestSender = _prepareLaunchRequestSenderFactory
                .Create(accountId, packageName);
            var requestDispatcher = _gdsRequestDispatcherFactory.Create(requestSender, TimeSpan.FromSeconds(30),
                requestId);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        Task<PrepareLaunchV2Result> IGdsGameSessionController.PrepareLaunchV2Async(string accountId,
            string packageName,
            PmiPackageParameters? pmiPackageParameters, CancellationToken cancellationToken)
        {
            // A null pmiPackageParameters becomes three empty strings. For example, a call with
            // null sends "", "", "" as the installation root, manifest and signature paths. A
            // supplied value passes its three properties through unchanged.
            PrepareLaunchV2RequestSender requestSender = _prepareLaunchV2RequestSenderFactory
                .Create(
                    accountId,
                    packageName,
                    pmiPackageParameters.HasValue ? pmiPackageParameters.Value.InstallationRootPath : string.Empty,
                    pmiPackageParameters.HasValue ? pmiPackageParameters.Value.WpkManifestPath : string.Empty,
                    pmiPackageParameters.HasValue ? pmiPackageParameters.Value.WpkManifestSignaturePath : string.Empty);
            string requestId = Guid.NewGuid().ToString();
            IGdsRequestDispatcher<PrepareLaunchV2Result> requestDispatcher =
                _gdsRequestDispatcherFactory.Create(requestSender, TimeSpan.FromSeconds(30), requestId);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        /// <summary>
        /// Keeps the error code and message exactly as received, with no translation.
        /// </summary>
        private static IdentityException OnIdentityException(int errorCode, string errorMessage)
        {
            return new IdentityException(errorCode, errorMessage);
        }
    }
}
