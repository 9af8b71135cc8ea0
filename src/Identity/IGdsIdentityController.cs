/*
 * Identity operations that the host calls: list accounts, get an access token for one account and
 * its scopes, and remove an account, each taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    public interface IGdsIdentityController
    {
        Task<List<IdentityAccount>> ListAccountsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// The scopes are passed through to the daemon unchanged.
        /// </summary>
        Task<string> GetAccessTokenAsync(string accountId, string[] scopes, CancellationToken cancellationToken);

        Task RemoveAccountAsync(string accountId, CancellationToken cancellationToken);
    }
}
