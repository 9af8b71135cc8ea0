/*
 * Declares the awaitable game-session operations and the value types they use.
 * PrepareLaunchV2Result pairs a launch status with a session token, and PmiPackageParameters
 * groups three file paths.
 */
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Service.Identity.Api;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    public interface IGdsGameSessionController
    {
        Task SetDefaultAccountAsync(string accountId, CancellationToken cancellationToken);

        Task<string> PrepareLaunchAsync(string accountId, string packageName, CancellationToken cancellationToken);

        Task<PrepareLaunchV2Result> PrepareLaunchV2Async(
            string accountId, 
            string packageName,
            PmiPackageParameters? pmiPackageParameters, 
            CancellationToken cancellationToken);
    }

    public readonly record struct PrepareLaunchV2Result(
        PrepareLaunchStatus Status,
        string SessionToken);

    /// <summary>
    /// Unlike the result type, this record struct is not readonly, so its properties can be
    /// reassigned after construction.
    /// </summary>
    public record struct PmiPackageParameters(
        string InstallationRootPath,
        string WpkManifestPath,
        string WpkManifestSignaturePath);
}
