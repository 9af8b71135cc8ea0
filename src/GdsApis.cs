/*
 * Declares the shared GDS call machinery: native-callable callback delegates, the sender and
 * dispatcher abstractions, and IGdsInterop, the flat surface with one method per daemon operation.
 * A request flows from an IGdsRequestSender<T>, which makes one interop call and adapts its
 * callbacks to Action<T>, to an IGdsRequestDispatcher<T>, which exposes the outcome as a Task.
 * Delegates marked UnmanagedFunctionPointer(StdCall) can be marshalled to native function
 * pointers. Interop methods take paired success and error callbacks rather than returning results.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa
{
    /************************************
     *  FRAMEWORK
     ************************************/

    public interface IGdsDebugWindowModule : Hpe.Scoping.IModule<Hpe.Scoping.BssStages.Visible>
    {
        void Show();
    }

    /// <summary>
    /// The message is marshalled as a UTF-8 string. Wrappers in this code pass
    /// GdsInterop.GdsInteropFailure as the code when the interop call itself throws.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void OnErrorCallback(
        int code,
        [MarshalAs(UnmanagedType.LPUTF8Str)] string message);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void OnSuccessCallback();

    /// <summary>
    /// Has no unmanaged attribute, so it is meant for managed-side use, mapping a GDS error code
    /// and message to an Exception.
    /// </summary>
    public delegate Exception CreateExceptionDelegate(int gdsErrorCode, string gdsErrorMessage);

    public delegate void FinishRequestCallback(string requestId);

    /// <summary>
    /// Send performs one call. In the shown implementations, the returned object is the
    /// success-callback delegate passed to the interop.
    /// </summary>
    public interface IGdsRequestSender<TResponse>
    {
        object Send(
            Action<TResponse> onSuccess,
            OnErrorCallback onError);
    }

    /// <summary>
    /// Wraps a sender so its result can be awaited; the token lets callers abandon the wait.
    /// </summary>
    public interface IGdsRequestDispatcher<TResponse>
    {
        Task<TResponse> SendRequestAsync(CancellationToken cancellationToken);
    }

    public interface IGdsInterop
    {
        /// <summary>
        /// Switches which thread pool the IPC layer uses; IIpcConfigInterop exposes the same
        /// switch.
        /// </summary>
        void UseBasicThreadPoolForIpc(bool useBasicThreadPool);

        /************************************
         *  IDENTITY
         ************************************/

        IntPtr LaunchSignInFlow(
            LaunchSignInFlowCallback launchSignInFlowCallback,
            OnErrorCallback onErrorCallback);

        /// <summary>
        /// scopesCount is passed separately from the array, so the caller must keep it equal to
        /// scopes.Length.
        /// </summary>
        IntPtr GetAccessToken(
            String accountId,
            String[] scopes,
            int scopesCount,
            GetAccessTokenCallback getAccessTokenCallback,
            OnErrorCallback onErrorCallback);

        IntPtr BootstrapExternalAccountManager(
            String clientId,
            String deviceId,
            String accountId,
            BootstrapExternalAccountManagerCallback bootstrapExternalAccountManagerCallback,
            OnErrorCallback onErrorCallback);

        /// <summary>
        /// Returns bool, while the other identity calls return IntPtr.
        /// </summary>
        bool RemoveAccount(
            String accountId,
            RemoveAccountCallback removeAccountCallback,
            OnErrorCallback onErrorCallback);

        IntPtr ListAccounts(
            ListAccountsCallback listAccountCallback,
            OnErrorCallback onErrorCallback);

        IntPtr AddExternalAccount(
            String refreshToken,
            AddExternalAccountCallback addExternalAccountCallback,
            OnErrorCallback onErrorCallback);

        /************************************
         *  CORE
         ************************************/

        IntPtr Health(
            String healthCheckRequestId,
            HealthCallback healthCallback,
            OnErrorCallback onErrorCallback);

        /// <summary>
        /// Success carries no data; AcceptGpgPoliciesCallback is parameterless.
        /// </summary>
        IntPtr AcceptGpgPolicies(
            AcceptGpgPoliciesCallback acceptGpgPoliciesCallback,
            OnErrorCallback onErrorCallback);

        /************************************
         *  PC ID
         ************************************/
        IntPtr GetDeviceId(
            GetPcIdCallback getPcIdCallback,
            OnErrorCallback errorCallback);

        /// <summary>
        /// androidId is unsigned 64-bit; IGdsPcIdInterop uses the same UInt64 type.
        /// </summary>
        void SetEmulatorId(string accountId, ulong androidId, OnSuccessCallback successCallback, OnErrorCallback errorCallback);

        /************************************
         *  GAME SESSION
         ************************************/
        void PrepareLaunch(
            string accountId,
            string packageName,
            PrepareLaunchCallback prepareLaunchCallback,
            OnErrorCallback errorCallback);

        /// <summary>
        /// Unlike PrepareLaunch, its callback also receives an int status alongside the session
        /// token.
        /// </summary>
        void PrepareLaunchV2(
            string accountId,
            string packageName,
            string installationRootPath,
            string wpkManifestPath,
            string wpkManifestSignaturePath,
            PrepareLaunchV2Callback prepareLaunchV2Callback,
            OnErrorCallback errorCallback);

        void SetDefaultAccount(
            string accountId,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback);

        /************************************
         *  PACKAGE MANAGER
         ************************************/

        void RecordInstall(
            string packageName,
            string installReferrer,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback);

        void RecordUninstall(
            string packageName,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback);

        /// <summary>
        /// The parameter order differs from IGdsBillingInterop.LaunchPurchase: accountId comes
        /// first, and the window options come before isPointsSpendOffer as a raw IntPtr.
        /// LaunchPurchaseWindowOptions declares a sequential native layout with the same two
        /// fields.
        /// </summary>
        void LaunchPurchase(
            string accountId,
            string itemId,
            int itemType,
            string offerId,
            IntPtr launchPurchaseWindowOptions,
            bool isPointsSpendOffer,
            string googlePlayInstallReferrer,
            string androidDeviceId,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback);

        /// <summary>
        /// Same callback shape as IGdsBillingInterop.PreparePurchase, so a billing wrapper can
        /// forward the arguments unchanged.
        /// </summary>
        void PreparePurchase(
            Int32 sourcePid,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback);
    }
}
