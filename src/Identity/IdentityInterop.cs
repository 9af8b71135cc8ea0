/*
 * Adapts IGdsInterop for account operations: adding an external account by refresh token, listing
 * accounts, removing one and fetching an access token. Each method forwards its arguments and
 * delegates unchanged. Any synchronous exception is caught and reported through onErrorCallback
 * with GdsInterop.GdsInteropFailure and the exception text, instead of propagating.
 */
using Google.Play.Games.Logging;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    public sealed class IdentityInterop : IIdentityInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public IdentityInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        public void AddExternalAccount(string refreshToken, AddExternalAccountCallback addExternalAccountCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.AddExternalAccount(refreshToken, addExternalAccountCallback,
                    onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void ListAccounts(ListAccountsCallback listAccountCallback, OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.ListAccounts(listAccountCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void RemoveAccount(string accountId, RemoveAccountCallback removeAccountCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.RemoveAccount(accountId, removeAccountCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void GetAccessToken(string accountId, string[] scopes, GetAccessTokenCallback getAccessTokenCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                // IGdsInterop takes the scope count separately, read from scopes.Length; for two
                // scopes it receives 2. The read happens inside the try, so a null scopes array
                // ends up as a GdsInteropFailure error callback instead of a thrown exception.
                _gdsInterop.GetAccessToken(accountId, scopes, scopes.Length, getAccessTokenCallback, onErrorCallback);
            }
            catch (System.Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
