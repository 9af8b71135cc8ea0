/*
 * Lists the accounts known to the service as IdentityAccount objects. Send logs the request and
 * installs a ListAccountsCallback that converts the received entries. It hands that callback with
 * the error delegate to IIdentityInterop and returns it. Only AccountId and Email are copied from
 * each AccountDetails, and a new list is built for every response.
 */
using System.Collections.Generic;
using Google.Play.Games.Logging;
using Google.Play.Games.Service.Identity.Api;
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Identity
{
    internal class ListAccountsRequestSender : IGdsRequestSender<List<IdentityAccount>>
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly IIdentityInterop _identityInterop;

        [AutoFactory]
        private ListAccountsRequestSender([Injected] IIdentityInterop identityInterop)
        {
            _identityInterop = Require.NotNull(identityInterop);
        }

        public object Send(System.Action<List<IdentityAccount>> onSuccess, OnErrorCallback onError)
        {
            _log.Info($"Sending request to ListAccounts to GDS");
            ListAccountsCallback callback = (count, accounts) =>
            {
                _log.Debug($"Accounts retrieved from GDS");
                List<IdentityAccount> identityAccounts = new List<IdentityAccount>();
                // The loop is bounded by count, not by the collection's own length. For example,
                // count 2 reads accounts[0] and accounts[1]. Count 0 yields an empty list, which
                // is still delivered to onSuccess.
                for (int i = 0; i < count; i++)
                {
                    AccountDetails accountDetails = accounts[i];
                    identityAccounts.Add(new IdentityAccount
                    {
                        AccountId = accountDetails.AccountId,
                        Email = accountDetails.Email,
                    });
                }

                // onSuccess runs once per callback, only after the whole list is built.
                onSuccess(identityAccounts);
            };
            _identityInterop.ListAccounts(callback, onError);
            return callback;
        }

        public class Factory
        {
            private readonly IIdentityInterop _identityInterop;

            public Factory(IIdentityInterop identityInterop)
            {
                _identityInterop = identityInterop;
            }

            public ListAccountsRequestSender Create()
            {
                return new ListAccountsRequestSender(_identityInterop);
            }
        }
    }
}
