/*
 * Records an install and then an uninstall of one package. A second uninstall, of a package no
 * longer installed, is expected to fail with GdsException code 3.
 */
using System.Threading.Tasks;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class PackageManagerTests
    {
        [Fact]
        public async Task InstallIsRecordedAndUninstallOfAPackageNotInstalledFails()
        {
            var controller = new TestHost().Services.PackageManagerController;

            await controller.RecordInstallAsync("com.example.apps", "referrer");
            await controller.RecordUninstallAsync("com.example.apps");

            var error = await Assert.ThrowsAsync<GdsException>(() =>
                controller.RecordUninstallAsync("com.example.apps"));
            Assert.Equal(3, error.ErrorCode);
        }
    }
}
