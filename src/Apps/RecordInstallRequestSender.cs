/*
 * Issues one record-install request for a fixed package name and referrer. The Factory captures
 * the interop once, and Create binds the per-request values. Send adapts the parameterless native
 * success callback to the Action<bool> that IGdsRequestSender<bool> expects.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;
using System;

namespace Google.Play.Games.Service.MibeRa.Apps
{
    /// <summary>
    /// Performs an IPC request via GDS.
    /// </summary>
    internal class RecordInstallRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsPackageManagerInterop _packageManagerInterop;
        private readonly string _packageName;
        /// <summary>
        /// May be null; GdsPackageManagerInterop replaces null with an empty string.
        /// </summary>
        private readonly string _installReferrer;

        [AutoFactory]
        private RecordInstallRequestSender(
            [Injected] IGdsPackageManagerInterop packageManagerInterop,
            String packageName,
            String installReferrer)
        {
            _packageManagerInterop = Require.NotNull(packageManagerInterop);
            _packageName = packageName;
            _installReferrer = installReferrer;
        }

        /// <summary>
        /// Factory for <see cref="RecordInstallRequestSender"/>.
        /// </summary>
        public class Factory
        {
            private readonly IGdsPackageManagerInterop _packageManagerInterop;

            /// <summary>
            /// Stores the interop without a check; the sender constructor rejects null through
            /// Require.NotNull.
            /// </summary>
            public Factory(IGdsPackageManagerInterop packageManagerInterop)
            {
                _packageManagerInterop = packageManagerInterop;
            }

            /// <summary>
            /// Create a new instance of this class.
            /// </summary>
            /// <param name="packageName">The app package name.</param>
            public RecordInstallRequestSender Create(string packageName, string installReferrer)
            {
                return new RecordInstallRequestSender(_packageManagerInterop, packageName, installReferrer);
            }
        }

        /// <summary>
        /// Success is always reported as true, because the native callback carries no value. The
        /// wrapper delegate is returned so the caller holds a reference to the exact callback
        /// object given to the interop, which can keep it from being garbage collected while a
        /// native call is pending. onError is passed through unwrapped.
        /// </summary>
        public object Send(
            Action<bool> onSuccess,
            OnErrorCallback onError)
        {
            OnSuccessCallback onSuccessCallback = delegate { onSuccess(true); };
            _packageManagerInterop.RecordInstall(_packageName, _installReferrer, onSuccessCallback, onError);
            return onSuccessCallback;
        }
    }
}
