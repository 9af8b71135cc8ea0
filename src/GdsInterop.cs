/*
 * Exposes the exports of gds_fp.dll to managed code through IGdsInterop. Each public method passes
 * its arguments unchanged to a matching P/Invoke declaration in the nested NativeMethods class,
 * and returns whatever the native side returns. Results and failures come back through the
 * supplied delegates rather than as exceptions. The exception is a missing DLL or entry point,
 * which surfaces as the usual loader exception on the first call that needs it. The class holds no
 * instance state; its one shared member is the GdsInteropFailure error code that wrappers such as
 * GdsPcIdInterop report when a call into this class throws.
 */
using System;
using System.Runtime.InteropServices;

namespace Google.Play.Games.Service.MibeRa
{
    /// <summary>
    /// Instances have no fields, so separate instances behave alike. The callback delegates passed
    /// in are not stored here, so a caller must keep them reachable for as long as native code may
    /// still invoke the function pointers made from them.
    /// </summary>
    public class GdsInterop : IGdsInterop
    {
        /// <summary>
        /// The flag uses default bool marshaling, which sends a four-byte Win32 BOOL, unlike the
        /// one-byte bool that RemoveAccount returns.
        /// </summary>
        public void UseBasicThreadPoolForIpc(bool useBasicThreadPool)
        {
            NativeMethods.UseBasicThreadPoolForIpc(useBasicThreadPool);
        }

        /// <summary>
        /// The native pointer is returned untouched; this class never reads or frees it, so its
        /// lifetime is left to the caller and the native side.
        /// </summary>
        public IntPtr LaunchSignInFlow(
            LaunchSignInFlowCallback launchSignInFlowCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.LaunchSignInFlow(launchSignInFlowCallback, onErrorCallback);
        }

        /// <summary>
        /// scopesCount is passed alongside the array, and the declaration's SizeParamIndex names it
        /// as the array size. For example, two scopes with scopesCount 2 reach the native side as
        /// an array of two ANSI string pointers.
        /// </summary>
        public IntPtr GetAccessToken(
            string accountId,
            string[] scopes,
            int scopesCount,
            GetAccessTokenCallback getAccessTokenCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.GetAccessToken(accountId, scopes, scopesCount, getAccessTokenCallback,
                onErrorCallback);
        }

        /// <summary>
        /// All three identifiers are sent as ANSI C strings, and the returned pointer is handed
        /// back as is.
        /// </summary>
        public IntPtr BootstrapExternalAccountManager(
            string clientId,
            string deviceId,
            string accountId,
            BootstrapExternalAccountManagerCallback bootstrapExternalAccountManagerCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.BootstrapExternalAccountManager(clientId, deviceId, accountId,
                bootstrapExternalAccountManagerCallback, onErrorCallback);
        }

        /// <summary>
        /// This is the only wrapper that returns a bool instead of a pointer or nothing. The
        /// declaration reads it as a single byte, so any nonzero byte becomes true.
        /// </summary>
        public bool RemoveAccount(
            string accountId,
            RemoveAccountCallback removeAccountCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.RemoveAccount(accountId, removeAccountCallback, onErrorCallback);
        }

        /// <summary>
        /// Takes no input; the account list is delivered only through listAccountCallback, and the
        /// pointer return is passed through.
        /// </summary>
        public IntPtr ListAccounts(
            ListAccountsCallback listAccountCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.ListAccounts(listAccountCallback, onErrorCallback);
        }

        /// <summary>
        /// The refresh token is copied into a temporary ANSI buffer that the marshaler frees when
        /// the call returns. Nothing in this class keeps or logs it.
        /// </summary>
        public IntPtr AddExternalAccount(
            string refreshToken,
            AddExternalAccountCallback addExternalAccountCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.AddExternalAccount(refreshToken, addExternalAccountCallback, onErrorCallback);
        }

        /// <summary>
        /// healthCheckRequestId goes out as an ANSI string. A null string is marshaled as a null
        /// pointer.
        /// </summary>
        public IntPtr Health(
            string healthCheckRequestId,
            HealthCallback healthCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.Health(healthCheckRequestId, healthCallback, onErrorCallback);
        }

        /// <summary>
        /// Takes only the two callbacks and returns the native pointer unchanged.
        /// </summary>
        public IntPtr AcceptGpgPolicies(
            AcceptGpgPoliciesCallback acceptGpgPoliciesCallback,
            OnErrorCallback onErrorCallback)
        {
            return NativeMethods.AcceptGpgPolicies(acceptGpgPoliciesCallback, onErrorCallback);
        }

        /// <summary>
        /// GdsPcIdInterop.GetPcId reaches the native side through this method, and the id arrives
        /// through the GetPcIdCallback.
        /// </summary>
        public IntPtr GetDeviceId(
            GetPcIdCallback getPcIdCallback,
            OnErrorCallback errorCallback)
        {
            return NativeMethods.GetDeviceId(getPcIdCallback, errorCallback);
        }

        /// <summary>
        /// androidId crosses as an unsigned 64-bit value with no conversion. This and the later
        /// void methods return nothing, so callers learn the outcome only from the callbacks.
        /// </summary>
        public void SetEmulatorId(
            string accountId,
            ulong androidId,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.SetEmulatorId(accountId, androidId, successCallback, errorCallback);
        }

        /// <summary>
        /// Both strings go out as ANSI, and any launch data comes back only through
        /// prepareLaunchCallback.
        /// </summary>
        public void PrepareLaunch(
            string accountId,
            string packageName,
            PrepareLaunchCallback prepareLaunchCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.PrepareLaunch(accountId, packageName, prepareLaunchCallback, errorCallback);
        }

        /// <summary>
        /// Adds three path strings to the PrepareLaunch arguments. As LPStr values they are
        /// converted to the system ANSI code page, so path characters outside that code page do not
        /// reach the native side unchanged.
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
            NativeMethods.PrepareLaunchV2(accountId, packageName, installationRootPath,
                wpkManifestPath, wpkManifestSignaturePath, prepareLaunchV2Callback, errorCallback);
        }

        /// <summary>
        /// The account id is sent as an ANSI string; the outcome is reported only through the two
        /// callbacks.
        /// </summary>
        public void SetDefaultAccount(
            string accountId,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.SetDefaultAccount(accountId, successCallback, errorCallback);
        }

        /// <summary>
        /// Both the package name and the referrer are ANSI strings. A null referrer is sent as a
        /// null pointer.
        /// </summary>
        public void RecordInstall(
            string packageName,
            string installReferrer,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.RecordInstall(packageName, installReferrer, successCallback, errorCallback);
        }

        /// <summary>
        /// Takes only the package name; the result is signalled through the callbacks.
        /// </summary>
        public void RecordUninstall(
            string packageName,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.RecordUninstall(packageName, successCallback, errorCallback);
        }

        /// <summary>
        /// launchPurchaseWindowOptions is already a native pointer and is passed without
        /// marshaling, so what it points to must stay valid at least for the call.
        /// isPointsSpendOffer uses the default four-byte BOOL, and itemType is a plain 32-bit int.
        /// </summary>
        public void LaunchPurchase(
            string accountId,
            string itemId,
            int itemType,
            string offerId,
            IntPtr launchPurchaseWindowOptions,
            bool isPointsSpendOffer,
            string googlePlayInstallReferrer,
            string androidDeviceId,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.LaunchPurchase(accountId, itemId, itemType, offerId, launchPurchaseWindowOptions,
                isPointsSpendOffer, googlePlayInstallReferrer,
                androidDeviceId, successCallback, errorCallback);
        }

        /// <summary>
        /// sourcePid is passed as a plain 32-bit int without any check.
        /// </summary>
        public void PreparePurchase(
            int sourcePid,
            OnSuccessCallback successCallback,
            OnErrorCallback errorCallback)
        {
            NativeMethods.PreparePurchase(sourcePid, successCallback, errorCallback);
        }

        /// <summary>
        /// The gds_fp.dll has its APIs marked as cdecl.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Every declaration in this class uses cdecl with SetLastError = false. Because of
            /// that, Marshal.GetLastWin32Error holds nothing meaningful after these calls.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "UseBasicThreadPoolForIpc")]
            public static extern void UseBasicThreadPoolForIpc(
                bool useBasicThreadPool);

            /// <summary>
            /// Delegate parameters are marshaled as native function pointers. How the native side
            /// calls them is set by the delegate types' own declarations.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "LaunchSignInFlow")]
            public static extern IntPtr LaunchSignInFlow(LaunchSignInFlowCallback launchSignInFlowCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// LPArray of LPStr turns each managed string into its own ANSI buffer. The native side
            /// receives a pointer to an array of those pointers, and all of them are released after
            /// the call returns.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "GetAccessToken")]
            public static extern IntPtr GetAccessToken(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPStr,
                    SizeParamIndex = 2)] string[] scopes,
                int scopesCount,
                GetAccessTokenCallback getAccessTokenCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// Three ANSI strings followed by the typed callback and the shared error callback.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "BootstrapExternalAccountManager")] 
            public static extern IntPtr BootstrapExternalAccountManager(
                [MarshalAs(UnmanagedType.LPStr)] string clientId,
                [MarshalAs(UnmanagedType.LPStr)] string deviceId,
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                BootstrapExternalAccountManagerCallback bootstrapExternalAccountManagerCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// U1 makes the marshaler read a one-byte C/C++ bool instead of the default four-byte
            /// BOOL.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "RemoveAccount")]
            [return:MarshalAs(UnmanagedType.U1)]
            public static extern bool RemoveAccount([MarshalAs(UnmanagedType.LPStr)] string accountId, 
                RemoveAccountCallback removeAccountCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// Callbacks only; the returned pointer is not interpreted on the managed side.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "ListAccounts")]
            public static extern IntPtr ListAccounts(ListAccountsCallback listAccountCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// The token is marshaled as LPStr, the same way as the other string inputs.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "AddExternalAccount")]
            public static extern IntPtr AddExternalAccount(
                [MarshalAs(UnmanagedType.LPStr)] string refreshToken,
                AddExternalAccountCallback addExternalAccountCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// Same shape as the other pointer-returning calls: one string, one typed callback, one
            /// error callback.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "Health")]
            public static extern IntPtr Health(
                [MarshalAs(UnmanagedType.LPStr)] string healthCheckRequestId,
                HealthCallback healthCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// No input besides the callbacks.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "AcceptGpgPolicies")]
            public static extern IntPtr AcceptGpgPolicies(
                AcceptGpgPoliciesCallback acceptGpgPoliciesCallback,
                OnErrorCallback onErrorCallback);

            /// <summary>
            /// Returns a pointer like the account calls, even though the id itself comes back
            /// through the callback.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "GetDeviceId")]
            public static extern IntPtr GetDeviceId(
                GetPcIdCallback getPcIdCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// ulong maps to a 64-bit unsigned native integer.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "SetEmulatorId")]
            public static extern void SetEmulatorId(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                ulong androidId,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Two ANSI strings, then the typed callback and the error callback.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "PrepareLaunch")]
            public static extern void PrepareLaunch(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                [MarshalAs(UnmanagedType.LPStr)] string packageName,
                PrepareLaunchCallback prepareLaunchCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Five ANSI strings; the argument order must match the native export exactly, because
            /// cdecl passes arguments by position.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "PrepareLaunchV2")]
            public static extern void PrepareLaunchV2(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                [MarshalAs(UnmanagedType.LPStr)] string packageName,
                [MarshalAs(UnmanagedType.LPStr)] string installationRootPath,
                [MarshalAs(UnmanagedType.LPStr)] string wpkManifestPath,
                [MarshalAs(UnmanagedType.LPStr)] string wpkManifestSignaturePath,
                PrepareLaunchV2Callback prepareLaunchV2Callback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Void return, so success and failure are visible only through the callbacks.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "SetDefaultAccount")]
            public static extern void SetDefaultAccount(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Both strings use LPStr; null values are sent as null pointers.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "RecordInstall")]
            public static extern void RecordInstall(
                [MarshalAs(UnmanagedType.LPStr)] string packageName,
                [MarshalAs(UnmanagedType.LPStr)] string installReferrer,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Single string input with the success and error callbacks.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "RecordUninstall")]
            public static extern void RecordUninstall(
                [MarshalAs(UnmanagedType.LPStr)] string packageName,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Wrapper around the native LaunchPurchase flow. 
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "LaunchPurchase")]
            public static extern void LaunchPurchase(
                [MarshalAs(UnmanagedType.LPStr)] string accountId,
                [MarshalAs(UnmanagedType.LPStr)] string itemId,
                int itemType,
                [MarshalAs(UnmanagedType.LPStr)] string offerId,
                IntPtr launchPurchaseWindowOptions,
                bool isPointsSpendOffer,
                [MarshalAs(UnmanagedType.LPStr)] string googlePlayInstallReferrer,
                [MarshalAs(UnmanagedType.LPStr)] string androidDeviceId,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);

            /// <summary>
            /// Wrapper around the native PreparePurchase flow.
            /// </summary>
            [DllImport("gds_fp.dll", CallingConvention = CallingConvention.Cdecl,
                SetLastError = false,
                EntryPoint = "PreparePurchase")]
            public static extern void PreparePurchase(
                int sourcePid,
                OnSuccessCallback successCallback,
                OnErrorCallback errorCallback);
        }
        // -----------------------------------------------------------------------------------------

        public static int GdsInteropFailure = 65535;
    }
}
