// Stand-in for the host service's accounts module (Google.Hpe.Service.Accounts): the host registers
// an e-mail's account id, and the account's scope becomes active with an authenticated scope.
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Google.Hpe.Scoping;

namespace Google.Hpe.Service.Accounts
{
    public interface IAccountsModule
    {
        Scoped<IAccount> GetAccountScope(string email);
    }

    public interface IAccount
    {
        Scoped<IAuthController> GetAuthenticatedScope();
    }

    public interface IAuthController
    {
        Task<string> AccountId { get; }
    }

    public sealed class AccountsModule : IAccountsModule
    {
        private readonly ConcurrentDictionary<string, Scoped<IAccount>> _accounts =
            new ConcurrentDictionary<string, Scoped<IAccount>>();

        public Scoped<IAccount> GetAccountScope(string email) =>
            _accounts.GetOrAdd(email, _ => new Scoped<IAccount>());

        public void Register(string email, string accountId) =>
            GetAccountScope(email).Activate(new Account(accountId));

        private sealed class Account : IAccount, IAuthController
        {
            private readonly Scoped<IAuthController> _authenticated = new Scoped<IAuthController>();

            public Account(string accountId)
            {
                AccountId = Task.FromResult(accountId);
                _authenticated.Activate(this);
            }

            public Task<string> AccountId { get; }

            public Scoped<IAuthController> GetAuthenticatedScope() => _authenticated;
        }
    }
}
