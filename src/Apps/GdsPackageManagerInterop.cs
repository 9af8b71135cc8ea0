/*
 * Forwards package-management calls to IGdsInterop and reports every failure through the error
 * callback. Any exception the call throws is turned into an errorCallback invocation carrying the
 * GdsInteropFailure code and the exception text.
 */
using Google.Hpe.Utils;
using System;

namespace Google.Play.Games.Service.MibeRa.Apps
{
    /// <summary>
    /// Interop for MibeRa (GDS) Package Management.
    /// </summary>
    public sealed class GdsPackageManagerInterop : IGdsPackageManagerInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public GdsPackageManagerInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        public void RecordInstall(string packageName, string installReferrer, OnSuccessCallback successCallback, OnErrorCallback errorCallback)
        {
            try
            {
                // A null referrer becomes an empty string before it crosses to GDS; packageName is
                // passed unchanged.
                _gdsInterop.RecordInstall(packageName, installReferrer ?? "", successCallback, errorCallback);
            }
            catch (Exception e)
            {
                errorCallback((int)GdsInterop.GdsInteropFailure, e.ToString());
            }
        }

        public void RecordUninstall(string packageName, OnSuccessCallback successCallback, OnErrorCallback errorCallback)
        {
            try
            {
                _gdsInterop.RecordUninstall(packageName, successCallback, errorCallback);
            }
            catch (Exception e)
            {
                errorCallback((int)GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
