/*
 * Checks the billing controller of a fresh test host: preparing a purchase for a process
 * completes, while launching one is expected to fail with a GdsException (code 4) whose message
 * names the caller's process and window.
 */
using System.Threading.Tasks;
using Google.Hpe.Service.V1;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class BillingTests
    {
        private readonly GdsServices _services = new TestHost().Services;

        [Fact]
        public async Task PreparePurchaseCompletesForAProcess()
        {
            await _services.BillingController.PreparePurchaseAsync(4321);
        }

        [Fact]
        public async Task PurchaseReachesTheDaemonWithItsWindowOptionsAndStaysUnpaid()
        {
            var request = new LaunchPurchaseRequest
            {
                ItemId = "gems",
                ItemType = 1,
                OfferId = "offer",
                SourcePid = 4321,
                SourceWindowHandle = 0x1_0000_0005,
            };

            var error = await Assert.ThrowsAsync<GdsException>(() =>
                _services.BillingController.LaunchPurchaseAsync(request, "a1", "referrer"));

            Assert.Equal(4, error.ErrorCode);
            // 0x1_0000_0005 is 2^32 + 5 = 4294967301, so the message must show the full 64-bit
            // handle in decimal, not only its low 32 bits (which would read 5).
            Assert.Contains("(pid 4321, window 4294967301)", error.ErrorMessage);
        }
    }
}
