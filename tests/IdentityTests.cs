/*
 * Tests account handling from two sides over the accounts a fresh test host sets up. One side is
 * the callback-based identity interop, whose answers are turned into tasks with
 * TaskCompletionSource. The other is the async identity controller. Errors for an unknown account
 * and for an empty refresh token are checked by their codes.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;
using Google.Play.Games.Service.MibeRa.Identity;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class IdentityTests
    {
        private readonly GdsServices _services = new TestHost().Services;

        [Fact]
        public async Task AccountsOfTheSettingComeBackThroughTheInterop()
        {
            var listed = new TaskCompletionSource<AccountDetails[]>();

            // The error callback turns a failure into a GdsException, so a failing call throws at
            // the await instead of leaving the task pending forever. The count argument is
            // ignored.
            _services.IdentityInterop.ListAccounts((count, accounts) => listed.SetResult(accounts),
                (code, message) => listed.SetException(new GdsException(code, message)));

            // Only (id, email) pairs are compared, so other account fields may differ.
            var accounts = (await listed.Task).Select(account => (account.AccountId, account.Email)).ToList();
            Assert.Contains(("a1", "a1@example.com"), accounts);
            Assert.Contains(("a2", "a2@example.com"), accounts);
        }

        [Fact]
        public async Task ControllerListsAccountsAndGivesAccessTokens()
        {
            var controller = _services.IdentityController;

            var accounts = await controller.ListAccountsAsync(CancellationToken.None);
            var token = await controller.GetAccessTokenAsync("a2", new[] { "games", "profile" },
                CancellationToken.None);
            // The same account with a different scope list is expected to get a different token.
            var otherToken = await controller.GetAccessTokenAsync("a2", new[] { "games" }, CancellationToken.None);

            Assert.Contains(accounts, account => account.AccountId == "a2" && account.Email == "a2@example.com");
            Assert.StartsWith("token-", token);
            Assert.NotEqual(token, otherToken);
        }

        [Fact]
        public async Task AccountIsRemovedAndAnUnknownOneIsAnIdentityException()
        {
            var controller = _services.IdentityController;

            // "gone" is expected to exist exactly once. The first removal succeeds, and the second
            // fails with IdentityException code 2.
            await controller.RemoveAccountAsync("gone", CancellationToken.None);

            var error = await Assert.ThrowsAsync<IdentityException>(() =>
                controller.RemoveAccountAsync("gone", CancellationToken.None));
            Assert.Equal(2, error.ErrorCode);
        }

        [Fact]
        public async Task ExternalAccountIsAddedAndAnEmptyRefreshTokenIsRefused()
        {
            var added = new TaskCompletionSource<string>();
            var refused = new TaskCompletionSource<int>();

            _services.IdentityInterop.AddExternalAccount("refresh", id => added.SetResult(id),
                (code, message) => added.SetException(new GdsException(code, message)));
            // Both callbacks complete refused: success with 0, an error with its code. An
            // unexpected success therefore gives 0 and fails the equality below, rather than
            // hanging.
            _services.IdentityInterop.AddExternalAccount("", id => refused.SetResult(0),
                (code, message) => refused.SetResult(code));

            var accounts = await _services.IdentityController.ListAccountsAsync(CancellationToken.None);
            // Result blocks until the add completes. If the add failed, it throws an
            // AggregateException wrapping the GdsException.
            Assert.Contains(accounts, account => account.AccountId == added.Task.Result);
            Assert.Equal((int)BssIdentityErrorCode.EmptyRefreshToken, await refused.Task);
        }
    }
}
