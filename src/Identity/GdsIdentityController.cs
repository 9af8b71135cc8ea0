/*
 * Runs the three identity operations as dispatcher requests. Each call builds a sender from the
 * matching factory, then a dispatcher with a new GUID request id, a 30-second timeout and
 * OnIdentityException as its error factory, and returns the dispatcher's task. The methods are
 * implemented explicitly, so they can be reached only through IGdsIdentityController, which is how
 * GdsServices exposes this class.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    /// <summary>
    /// Builds one dispatcher per call with a fresh request id and a 30-second timeout; errors
    /// surface as identity exceptions with the service's code and message.
    /// </summary>
    public sealed class GdsIdentityController : IGdsIdentityController
    {
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly ListAccountsRequestSender.Factory _listAccountsRequestSenderFactory;
        private readonly GetAccessTokenRequestSender.Factory _getAccessTokenRequestSenderFactory;
        private readonly RemoveAccountRequestSender.Factory _removeAccountRequestSenderFactory;

        public GdsIdentityController(IIdentityInterop identityInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory)
        {
            _gdsRequestDispatcherFactory =
                Require.NotNull(gdsRequestDispatcherFactory);

            // All three factories share the same interop, and each Create gives a sender for one
            // request.
            _listAccountsRequestSenderFactory = new ListAccountsRequestSender.Factory(identityInterop);
            _getAccessTokenRequestSenderFactory = new GetAccessTokenRequestSender.Factory(identityInterop);
            _removeAccountRequestSenderFactory = new RemoveAccountRequestSender.Factory(identityInterop);
        }

        Task<List<IdentityAccount>> IGdsIdentityController.ListAccountsAsync(CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            // The fourth argument is null and the fifth turns an error code and message into the
            // exception the task fails with. The billing and core controllers call the shorter
            // overload, which does not pass these.
            var requestDispatcher = _gdsRequestDispatcherFactory.Create(_listAccountsRequestSenderFactory.Create(),
                TimeSpan.FromSeconds(30), requestId, null, OnIdentityException);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        /// <summary>
        /// The scopes go to the sender as given. The example host passes every word after the
        /// account id, so the array may be empty.
        /// </summary>
        Task<string> IGdsIdentityController.GetAccessTokenAsync(string accountId, string[] scopes,
            CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            GetAccessTokenRequestSender requestSender = _getAccessTokenRequestSenderFactory
                .Create(accountId, scopes);
            var requestDispatcher = _gdsRequestDispatcherFactory.Create(requestSender, TimeSpan.FromSeconds(30),
                requestId, null, OnIdentityException);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        /// <summary>
        /// The task carries no value, so a removal either completes or fails with the mapped
        /// exception.
        /// </summary>
        Task IGdsIdentityController.RemoveAccountAsync(string accountId, CancellationToken cancellationToken)
        {
            string requestId = Guid.NewGuid().ToString();
            RemoveAccountRequestSender requestSender = _removeAccountRequestSenderFactory
                .Create(accountId);
            var requestDispatcher = _gdsRequestDispatcherFactory.Create(requestSender, TimeSpan.FromSeconds(30),
                requestId, null, OnIdentityException);
            return requestDispatcher.SendRequestAsync(cancellationToken);
        }

        /// <summary>
        /// Static, so one method group serves every dispatcher. The daemon's code and message are
        /// copied unchanged into IdentityException, which the example host prints as "error code:
        /// message".
        /// </summary>
        private static IdentityException OnIdentityException(int errorCode, string errorMessage)
        {
            return new IdentityException(errorCode, errorMessage);
        }
    }
}
