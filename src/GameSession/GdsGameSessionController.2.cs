/*
 * Declares the game-session interop calls and the status values for launch preparation. Calls
 * report results only through callbacks. PrepareLaunchV2 adds the installation root and
 * manifest-signature paths to the account and package.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    public interface IGdsGameSessionInterop
    {
        void SetDefaultAccount(
            string accountId,
            OnSuccessCallback successCallback,
            OnErrorCallback onErrorCallback);

        void PrepareLaunch(
            string accountId,
            string packageName,
            PrepareLaunchCallback prepareLaunchCallback,
            OnErrorCallback errorCallback);

        void PrepareLaunchV2(
            string accountId,
            string packageName,
            string installationRootPath,
            string wpkManifestPath,
            string wpkManifestSignaturePath,
            PrepareLaunchV2Callback prepareLaunchV2Callback,
            OnErrorCallback errorCallback);
    }

    /// <summary>
    /// Unknown is 0, so an uninitialized value reads as Unknown rather than Success.
    /// </summary>
    public enum PrepareLaunchStatus
    {
        Unknown = 0,
        Success = 1,
        NetworkIssues = 2,
        NoEntitlement = 3,
    }
}
