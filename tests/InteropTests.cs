/*
 * Checks that the daemon interop answers the sign-in flow and the account manager bootstrap each
 * with a non-zero handle, and with error code 5 through each error callback.
 */
using System;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class InteropTests
    {
        [Fact]
        public void SignInFlowAndAccountManagerBootstrapAreAnsweredByTheDaemon()
        {
            IGdsInterop interop = new GdsInterop();
            var codes = new int[2];

            var signIn = interop.LaunchSignInFlow(_ => { }, (code, message) => codes[0] = code);
            var bootstrap = interop.BootstrapExternalAccountManager("client", "device", "a1", _ => { },
                (code, message) => codes[1] = code);

            Assert.NotEqual(IntPtr.Zero, signIn);
            Assert.NotEqual(IntPtr.Zero, bootstrap);
            Assert.Equal(new[] { 5, 5 }, codes);
        }
    }
}
