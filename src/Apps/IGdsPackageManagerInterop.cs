/*
 * Callback-based contract for package calls. Results come back only through the supplied
 * callbacks.
 */
namespace Google.Play.Games.Service.MibeRa.Apps
{
    public interface IGdsPackageManagerInterop
    {
        void RecordInstall(string packageName, string installReferrer, OnSuccessCallback successCallback, OnErrorCallback errorCallback);

        void RecordUninstall(string packageName, OnSuccessCallback successCallback, OnErrorCallback errorCallback);
    }
}
