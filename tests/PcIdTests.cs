/*
 * Tests the PC id module: an on-demand fetch, the id its background loop publishes through the
 * observable state, the backoff between retrieval attempts, and emulator id registration as
 * Android users gain device ids. Scripted interops and a recording delayer stand in for the daemon
 * and the clock. NewModule sets a 3-second retry interval before activating the flags the module
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.AndroidUsers.API;
using Google.Play.Games.Service.MibeRa.PcId;
using Google.Play.Games.Service.Recorder.API;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class PcIdTests
    {
        [Fact]
        public async Task PcIdIsFetchedOnDemandAndPublishedByTheBackgroundLoop()
        {
            var pcIdModule = new TestHost().Services.PcIdModule;

            var fetched = await pcIdModule.DoPcIdFetchAsync();

            Assert.False(string.IsNullOrEmpty(fetched));
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // The first item is the current state, whose id may still be empty. Empty ids are
            // skipped, and the first non-empty one must equal the fetched id. If none arrives, the
            // 10-second token ends the wait with an OperationCanceledException.
            await foreach (var (_, pcId) in pcIdModule.ObservablePcIdState.LatestChangesOfAsync(
                state => state.PcId, timeout.Token))
            {
                if (pcId != "")
                {
                    Assert.Equal(fetched, pcId);
                    return;
                }
            }
        }

        /// <summary>
        /// Fails the first fetches, then answers; records emulator ids that reach the daemon.
        /// </summary>
        private sealed class PcIdInterop(IGdsPcIdInterop daemon, int failures) : IGdsPcIdInterop
        {
            public readonly List<(string, ulong)> Registered = new List<(string, ulong)>();

            public void GetPcId(GetPcIdCallback getPcIdCallback, OnErrorCallback onErrorCallback)
            {
                // The comparison happens before the decrement. With failures 4, calls one to four
                // get error 9 and the fifth gets pc-1.
                if (failures-- > 0)
                {
                    onErrorCallback(9, "not yet");
                    return;
                }
                getPcIdCallback("pc-1");
            }

            public void SetEmulatorId(string accountId, ulong androidId, OnSuccessCallback onSuccessCallback,
                OnErrorCallback onErrorCallback)
            {
                // Forwards to the wrapped interop and records a pair only in its success callback,
                // so Registered lists just the ids that interop accepted.
                daemon.SetEmulatorId(accountId, androidId, () =>
                {
                    lock (Registered)
                    {
                        Registered.Add((accountId, androidId));
                    }
                    onSuccessCallback();
                }, onErrorCallback);
            }
        }

        /// <summary>
        /// Records each wait of the retrieval loop; the first ones end at once, the rest never.
        /// </summary>
        private sealed class RecordingDelayer(int immediate) : IDelayer
        {
            public readonly List<double> Seconds = new List<double>();

            public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
            {
                lock (Seconds)
                {
                    Seconds.Add(delay.TotalSeconds);
                    // With immediate 4, the first four waits finish at once, so retries cost no
                    // real time. The fifth and later waits stay pending until the token is
                    // cancelled, which parks the loop.
                    return Seconds.Count <= immediate
                        ? Task.CompletedTask
                        : Task.Delay(Timeout.Infinite, cancellationToken);
                }
            }
        }

        private static (GdsPcIdModule, TestHost) NewModule(IDelayer delayer, IGdsPcIdInterop pcIdInterop)
        {
            var host = new TestHost(activateFlags: false);
            // Set before Activate so the module reads 3 s. This value is the cap the backoff test
            // expects.
            host.Phenotype.Flags.MibeRaFeature.PcIdRetrievalRetryIntervalSeconds = 3;
            var module = new GdsPcIdModule(host.Phenotype, new RecorderModule(), delayer, pcIdInterop,
                TestHost.ConfiguredDispatcherFactory(), host.AndroidUsers, host.Accounts);
            host.Phenotype.Activate();
            return (module, host);
        }

        [Fact]
        public async Task RetrievalBacksOffExponentiallyUpToTheRetryIntervalUntilAFetchSucceeds()
        {
            var delayer = new RecordingDelayer(immediate: 4);
            // Four failed fetches line up with the four immediate waits, so only the wait after
            // the successful fifth fetch blocks.
            var (module, _) = NewModule(delayer, new PcIdInterop(null, failures: 4));

            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            await foreach (var (_, pcId) in ((IGdsPcIdModule)module).ObservablePcIdState.LatestChangesOfAsync(
                state => state.PcId, timeout.Token))
            {
                if (pcId == "pc-1")
                {
                    break;
                }
            }
            // The fifth Delay call follows the successful fetch, so the test polls every 10 ms
            // until it has been recorded.
            while (delayer.Seconds.Count < 5)
            {
                await Task.Delay(10, timeout.Token);
            }

            // The expected waits start at 0.5 s and double after each failure (0.5, 1, 2), then
            // the next doubling (4) is capped to the 3 s retry interval. After the fifth fetch
            // succeeds, the wait is 3 s again.
            Assert.Equal(new[] { 0.5, 1, 2, 3, 3 }, delayer.Seconds);
        }

        [Fact]
        public async Task EmulatorIdIsRegisteredOnceForEachAndroidUserThatGetsADeviceId()
        {
            // No failures, and SetEmulatorId goes through the wrapped GdsPcIdInterop, so
            // registrations pass through the daemon interop.
            var pcIdInterop = new PcIdInterop(new GdsPcIdInterop(new GdsInterop()), failures: 0);
            var (_, host) = NewModule(new Delayer(), pcIdInterop);
            // Maps each user's email to an account, so u1 becomes a1 and u2 becomes a2.
            host.Accounts.Register("u1@example.com", "a1");
            host.Accounts.Register("u2@example.com", "a2");
            var noDevice = new AndroidUser { Email = "u1@example.com" };
            var first = new AndroidUser { Email = "u1@example.com", DeviceId = 11 };
            var second = new AndroidUser { Email = "u2@example.com", DeviceId = 22 };

            // Three successive states: one user without a device id, the same user with device 11,
            // then that user again alongside a second user with device 22. Only one registration
            // per user with a device id is expected, so committing the first user again must not
            // repeat it.
            foreach (var users in new[]
            {
                new Dictionary<string, AndroidUser> { ["t1"] = noDevice },
                new Dictionary<string, AndroidUser> { ["t1"] = first },
                new Dictionary<string, AndroidUser> { ["t1"] = first, ["t2"] = second },
            })
            {
                // Pausing before each commit lets the module see every state separately, rather
                // than only the last.
                await Task.Delay(100);
                host.AndroidUsers.Commit(new AndroidUsersState { AndroidUsers = users });
            }
            // Polls for up to 100 × 100 ms = 10 s until two registrations arrive. The extra 100 ms
            // afterwards lets a duplicate registration show up before the exact comparison.
            for (var wait = 0; wait < 100 && pcIdInterop.Registered.Count < 2; wait++)
            {
                await Task.Delay(100);
            }
            await Task.Delay(100);

            // The order a1 then a2 follows the order in which the two device ids appeared.
            Assert.Equal(new[] { ("a1", 11UL), ("a2", 22UL) }, pcIdInterop.Registered);
        }
    }
}
