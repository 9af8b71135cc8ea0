/*
 * Task-based contract for recording game installs and uninstalls with GDS.
 */
using System;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa.Apps
{
    public interface IGdsPackageManagerController
    {
        Task RecordInstallAsync(String packageName, String installReferrer);

        Task RecordUninstallAsync(String packageName);
    }
}
