/*
 * Adapts IGdsInterop for the game-session operations, forwarding account, package and path
 * arguments and both delegates without change. Each method wraps the forwarded call in a try
 * block. A synchronous exception reaches the caller as an errorCallback invocation with
 * GdsInterop.GdsInteropFailure and the exception's full text, instead of propagating. The same
 * errorCallback is also handed to IGdsInterop, so both kinds of failure arrive through one
 * delegate.
 */
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.GameSession
{
    public sealed class GdsGameSessionInterop : IGdsGameSessionInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public GdsGameSessionInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        public void SetDefaultAccount(string accountId, OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            try
            {
                _gdsInterop.SetDefaultAccount(accountId, successCallback, errorCallback);
            }
            catch (System.Exception e)
            {
                errorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void PrepareLaunch(string accountId, string packageName,
            PrepareLaunchCallback prepareLaunchCallback, OnErrorCallback errorCallback)
        {
            try
            {
                _gdsInterop.PrepareLaunch(accountId, packageName, prepareLaunchCallback, errorCallback);
            }
            catch (System.Exception e)
            {
                errorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        /// <summary>
        /// The three path arguments are empty strings when the controller received no package
        /// parameters; they are passed on as received.
        /// </summary>
        public void PrepareLaunchV2(
            string accountId,
            string packageName,
            string installationRootPath,
            string wpkManifestPath,
            string wpkManifestSignaturePath,
            PrepareLaunchV2Callback prepareLaunchV2Callback,
            OnErrorCallback errorCallback)
        {
            try
            {
                _gdsInterop.PrepareLaunchV2(
                    accountId,
                    packageName,
                    installationRootPath, 
                    wpkManifestPath,
                    wpkManifestSignaturePath,
                    prepareLaunchV2Callback,
                    errorCallback);
            }
            catch (System.Exception e)
            {
                errorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
