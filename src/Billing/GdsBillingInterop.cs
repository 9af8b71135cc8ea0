using System;
using System.Runtime.InteropServices;
using Google.Hpe.Utils;

namespace Google.Play.Games.Service.MibeRa.Billing
{
    /// <summary>
    /// Interop for MibeRa (GDS) Billing. Every call is guarded so that a thrown exception reaches
    /// the caller through the error callback with the failure code.
    /// </summary>
    public sealed class GdsBillingInterop : IGdsBillingInterop
    {
        private readonly IGdsInterop _gdsInterop;

        public GdsBillingInterop(IGdsInterop gdsInterop)
        {
            _gdsInterop = Require.NotNull(gdsInterop);
        }

        /// <summary>
        /// The window options are copied into unmanaged memory for the native call and freed once
        /// it has returned.
        /// </summary>
        public void LaunchPurchase(string itemId, int itemType, string offerId, string accountId,
            bool isPointsSpendOffer, PurchaseWindowOptions windowOptions, string googlePlayInstallReferrer,
            string androidDeviceId, OnSuccessCallback onSuccessCallback, OnErrorCallback onErrorCallback)
        {
            var launchPurchaseWindowOptions = IntPtr.Zero;
            try
            {
                launchPurchaseWindowOptions = Marshal.AllocHGlobal(Marshal.SizeOf<LaunchPurchaseWindowOptions>());
                Marshal.StructureToPtr(
                    new LaunchPurchaseWindowOptions
                    {
                        SourcePid = windowOptions.SourcePid,
                        SourceWindowHandle = windowOptions.SourceWindowHandle,
                    },
                    launchPurchaseWindowOptions,
                    false);
                _gdsInterop.LaunchPurchase(accountId, itemId, itemType, offerId, launchPurchaseWindowOptions,
                    isPointsSpendOffer, googlePlayInstallReferrer, androidDeviceId, onSuccessCallback,
                    onErrorCallback);
            }
            catch (Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
            finally
            {
                Marshal.FreeHGlobal(launchPurchaseWindowOptions);
            }
        }

        public void PreparePurchase(int sourcePid, OnSuccessCallback onSuccessCallback,
            OnErrorCallback onErrorCallback)
        {
            try
            {
                _gdsInterop.PreparePurchase(sourcePid, onSuccessCallback, onErrorCallback);
            }
            catch (Exception e)
            {
                onErrorCallback(GdsInterop.GdsInteropFailure, e.ToString());
            }
        }
    }
}
