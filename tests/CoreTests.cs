/*
 * Tests how the core module waits for IPC configuration. Health checks, policy acceptance and a
 * dispatched request should all stay pending until the phenotype flags are activated. The IPC
 * thread-pool flag should reach its interop before the first send. A daemon error on a health
 * check should surface as a GdsException carrying the daemon's code and message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.MibeRa.Core;
using Google.Play.Games.Service.MibeRa.IpcConfig;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class CoreTests
    {
        [Fact]
        public async Task HealthAndPoliciesWaitForIpcConfigurationThenReachTheDaemon()
        {
            // With activateFlags false the flags stay unactivated, so both calls below should
            // remain pending until Phenotype.Activate is called.
            var host = new TestHost(activateFlags: false);
            var healthMonitor = await host.Services.CoreModule.HealthMonitor.GetValueAsync();

            var health = healthMonitor.DoHealthCheckAsync();
            var policies = host.Services.CoreModule.AcceptGpgPoliciesAsync(CancellationToken.None);
            // The pause gives both calls time to finish if they did not wait, so this checks the
            // waiting only by timing.
            await Task.Delay(100);
            Assert.False(health.IsCompleted || policies.IsCompleted);

            host.Phenotype.Activate();
            await health;
            await policies;
        }

        /// <summary>
        /// Both recorders write to one shared log, so the test can check the order of the flag call
        /// against the send.
        /// </summary>
        private sealed class RecordingIpcConfigInterop(List<string> log) : IIpcConfigInterop
        {
            public void UseBasicThreadPoolForIpc(bool useBasicThreadPoolForIpc) =>
                log.Add($"basic thread pool {useBasicThreadPoolForIpc}");
        }

        private sealed class RecordingSender(List<string> log) : IGdsRequestSender<bool>
        {
            /// <summary>
            /// Answers success synchronously with true, which becomes the request's result.
            /// </summary>
            public object Send(Action<bool> onSuccess, OnErrorCallback onError)
            {
                log.Add("send");
                onSuccess(true);
                return this;
            }
        }

        [Fact]
        public async Task IpcFlagIsAppliedBeforeARequestMadeEarlierIsSent()
        {
            var log = new List<string>();
            var phenotype = TestHost.NewPhenotype();
            var ipcConfigModule = new GdsIpcConfigModule(phenotype, new RecordingIpcConfigInterop(log));
            var request = new GdsRequestDispatcherFactory(new Delayer(), ipcConfigModule)
                .Create(new RecordingSender(log), TimeSpan.FromSeconds(30))
                .SendRequestAsync(CancellationToken.None);

            await Task.Delay(50);
            // Nothing may be logged before activation: neither the flag nor the send.
            Assert.Empty(log);
            phenotype.Activate();

            Assert.True(await request);
            // The flag entry must come before the send, even though the request was created before
            // activation.
            Assert.Equal(new[] { "basic thread pool True", "send" }, log);
        }

        /// <summary>
        /// Records the request id and answers every health check with error 14. AcceptGpgPolicies
        /// throws because this test never calls it.
        /// </summary>
        private sealed class FailingCoreInterop : IGdsCoreInterop
        {
            public string HealthCheckRequestId;

            public void CheckHealth(string healthCheckRequestId, HealthCallback healthCallback,
                OnErrorCallback onErrorCallback)
            {
                HealthCheckRequestId = healthCheckRequestId;
                onErrorCallback(14, "daemon is down");
            }

            public void AcceptGpgPolicies(AcceptGpgPoliciesCallback acceptGpgPoliciesCallback,
                OnErrorCallback onErrorCallback) => throw new NotSupportedException();
        }

        [Fact]
        public async Task FailingHealthAnswerArrivesAsGdsException()
        {
            var coreInterop = new FailingCoreInterop();
            var healthMonitor = new GdsHealthMonitor(coreInterop, TestHost.ConfiguredDispatcherFactory());

            var error = await Assert.ThrowsAsync<GdsException>(() => healthMonitor.DoHealthCheckAsync());

            Assert.Equal((14, "daemon is down"), (error.ErrorCode, error.ErrorMessage));
            // The health monitor is expected to pass a request id that parses as a GUID.
            Assert.True(Guid.TryParse(coreInterop.HealthCheckRequestId, out _));
        }
    }
}
