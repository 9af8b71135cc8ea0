/*
 * Issues one record-uninstall request for a fixed package name. It follows the same
 * Factory/Create/Send pattern as the install sender, without a referrer. Send converts the
 * interop's parameterless success callback into onSuccess(true) and forwards onError unchanged.
 */
using Google.Play.Games.Utils.AutoFactory;
using Google.Hpe.Utils;
using System;

namespace Google.Play.Games.Service.MibeRa.Apps
{
    /// <summary>
    /// Performs an IPC request via GDS.
    /// </summary>
    internal class RecordUninstallRequestSender : IGdsRequestSender<bool>
    {
        private readonly IGdsPackageManagerInterop _packageManagerInterop;
        private readonly string _packageName;

        [AutoFactory]
        private RecordUninstallRequestSender(
            [Injected] IGdsPackageManagerInterop packageManagerInterop,
            String packageName)
        {
            _packageManagerInterop = Require.NotNull(packageManagerInterop);
            // Not null-checked; whatever value the caller gives is sent to the interop as is.
            _packageName = packageName;
        }

        /// <summary>
        /// Factory for <see cref="RecordUninstallRequestSender"/>.
        /// </summary>
        public class Factory
        {
            private readonly IGdsPackageManagerInterop _packageManagerInterop;

            public Factory(IGdsPackageManagerInterop packageManagerInterop)
            {
                // No null check here; a null interop is rejected when Create runs the private
                // constructor.
                _packageManagerInterop = packageManagerInterop;
            }

            /// <summary>
            /// Create a new instance of this class.
            /// </summary>
            /// <param name="packageName">The app package name.</param>
            public RecordUninstallRequestSender Create(string packageName)
            {
                return new RecordUninstallRequestSender(_packageManagerInterop, packageName);
            }
        }

        public object Send(
            Action<bool> onSuccess,
            OnErrorCallback onError)
        {
            // The returned object is this wrapper delegate, giving the caller a reference to the
            // callback object passed to the interop.
            OnSuccessCallback onSuccessCallback = delegate { onSuccess(true); };
            _packageManagerInterop.RecordUninstall(_packageName, onSuccessCallback, onError);
            return onSuccessCallback;
        }
    }
}
