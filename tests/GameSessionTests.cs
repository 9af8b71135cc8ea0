/*
 * Exercises the game session controller in two ways. First, through a full test host, it checks
 * default accounts, per-launch session tokens, and PrepareLaunchV2 gated on an installed package.
 * Second, directly over a scripted interop, it checks which package paths are forwarded and how
 * numeric statuses are mapped to PrepareLaunchStatus values.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;
using Google.Play.Games.Service.MibeRa.GameSession;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class GameSessionTests
    {
        private readonly GdsServices _services = new TestHost().Services;

        [Fact]
        public async Task DefaultAccountIsSetForAKnownAccountAndAnErrorIsAnIdentityException()
        {
            // a1 is an account the host is expected to know. An unknown id should fail as an
            // IdentityException with code 2, not as a GdsException.
            await _services.GameSessionController.SetDefaultAccountAsync("a1", CancellationToken.None);

            var error = await Assert.ThrowsAsync<IdentityException>(() =>
                _services.GameSessionController.SetDefaultAccountAsync("nobody", CancellationToken.None));
            Assert.Equal(2, error.ErrorCode);
        }

        [Fact]
        public async Task PrepareLaunchGivesANewSessionTokenForEachLaunch()
        {
            var controller = _services.GameSessionController;

            var first = await controller.PrepareLaunchAsync("a1", "com.example.game", CancellationToken.None);
            var second = await controller.PrepareLaunchAsync("a1", "com.example.game", CancellationToken.None);

            // Tokens carry the "session-" prefix and differ between two launches of the same
            // package. An empty package name is expected to fail with GdsException code 1.
            Assert.StartsWith("session-", first);
            Assert.NotEqual(first, second);
            var error = await Assert.ThrowsAsync<GdsException>(() =>
                controller.PrepareLaunchAsync("a1", "", CancellationToken.None));
            Assert.Equal(1, error.ErrorCode);
        }

        [Fact]
        public async Task PrepareLaunchV2SucceedsOnlyForAnInstalledPackage()
        {
            var controller = _services.GameSessionController;
            // Recording the install first is what makes com.example.v2 count as installed.
            // com.example.none is never installed and is passed null paths.
            await _services.PackageManagerController.RecordInstallAsync("com.example.v2", null);
            var paths = new PmiPackageParameters("/games/v2", "/games/v2/m.wpk", "/games/v2/m.sig");

            var installed = await controller.PrepareLaunchV2Async("a1", "com.example.v2", paths,
                CancellationToken.None);
            var other = await controller.PrepareLaunchV2Async("a1", "com.example.none", null,
                CancellationToken.None);

            Assert.Equal(PrepareLaunchStatus.Success, installed.Status);
            Assert.StartsWith("session-", installed.SessionToken);
            // Compared by value: the uninstalled package should give NoEntitlement with an empty
            // token rather than an exception.
            Assert.Equal(new PrepareLaunchV2Result(PrepareLaunchStatus.NoEntitlement, ""), other);
        }

        /// <summary>
        /// Records the paths of each launch and answers with the next status.
        /// </summary>
        private sealed class GameSessionInterop(Queue<int> statuses) : IGdsGameSessionInterop
        {
            /// <summary>
            /// Holds one (root, manifest, signature) triple per PrepareLaunchV2 call, in call
            /// order.
            /// </summary>
            public readonly List<(string, string, string)> Paths = new List<(string, string, string)>();

            public void SetDefaultAccount(string accountId, OnSuccessCallback successCallback,
                OnErrorCallback onErrorCallback) => successCallback();

            public void PrepareLaunch(string accountId, string packageName,
                PrepareLaunchCallback prepareLaunchCallback, OnErrorCallback errorCallback) =>
                prepareLaunchCallback("token");

            public void PrepareLaunchV2(string accountId, string packageName, string installationRootPath,
                string wpkManifestPath, string wpkManifestSignaturePath,
                PrepareLaunchV2Callback prepareLaunchV2Callback, OnErrorCallback errorCallback)
            {
                Paths.Add((installationRootPath, wpkManifestPath, wpkManifestSignaturePath));
                // Each call takes the next queued status, so the queue fixes the answers in order.
                // A call beyond the queue would make Dequeue throw InvalidOperationException.
                prepareLaunchV2Callback(statuses.Dequeue(), "token");
            }
        }

        [Fact]
        public async Task PrepareLaunchV2PassesThePackagePathsAndMapsTheStatus()
        {
            // Statuses 2 then 7 are asserted to map to NetworkIssues and NoEntitlement
            // respectively.
            var interop = new GameSessionInterop(new Queue<int>(new[] { 2, 7 }));
            IGdsGameSessionController controller =
                new GdsGameSessionController(interop, TestHost.ConfiguredDispatcherFactory());

            var withPaths = await controller.PrepareLaunchV2Async("a1", "p",
                new PmiPackageParameters("root", "manifest", "signature"), CancellationToken.None);
            var withoutPaths = await controller.PrepareLaunchV2Async("a1", "p", null, CancellationToken.None);

            // Null package parameters are expected to reach the interop as three empty strings,
            // not as nulls.
            Assert.Equal(new[] { ("root", "manifest", "signature"), ("", "", "") }, interop.Paths);
            Assert.Equal(PrepareLaunchStatus.NetworkIssues, withPaths.Status);
            Assert.Equal(PrepareLaunchStatus.NoEntitlement, withoutPaths.Status);
        }
    }
}
