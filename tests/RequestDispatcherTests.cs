/*
 * Tests for the request dispatcher that the factory builds. A fake sender captures the success and
 * error callbacks, and each test invokes them by hand to act as the remote side. The tests check
 * several behaviours. Concurrent callers share one send and one outcome. Errors reach callers as
 * GdsException or as the exception from a supplied factory. A silent sender ends in cancellation
 * at the timeout. No send happens until the IPC configured scope is activated.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.Identity.Api;
using Xunit;

namespace Google.Play.Games.Service.MibeRa.Tests
{
    public class RequestDispatcherTests
    {
        /// <summary>
        /// Keeps the callbacks of its one request so that the test answers it.
        /// </summary>
        private sealed class Sender : IGdsRequestSender<int>
        {
            /// <summary>
            /// Incremented atomically because in the last test the send runs asynchronously after
            /// IPC is configured, while the test thread reads the count.
            /// </summary>
            public int SendCount;
            public Action<int> OnSuccess;
            public OnErrorCallback OnError;

            public object Send(Action<int> onSuccess, OnErrorCallback onError)
            {
                Interlocked.Increment(ref SendCount);
                OnSuccess = onSuccess;
                OnError = onError;
                return this;
            }
        }

        [Fact]
        public async Task OneResultReachesEveryCallerAndLaterOutcomesAreIgnored()
        {
            var sender = new Sender();
            var finished = 0;
            // The last argument is a completion callback; the test counts its calls and expects
            // exactly one.
            var dispatcher = TestHost.ConfiguredDispatcherFactory()
                .Create(sender, TimeSpan.FromSeconds(30), "r1", _ => finished++);

            var first = dispatcher.SendRequestAsync(CancellationToken.None);
            // The second call arrives before any answer and joins the first request, so SendCount
            // stays 1 and both tasks get 42.
            var second = dispatcher.SendRequestAsync(CancellationToken.None);
            sender.OnSuccess(42);
            // Both this error and the later success of 43 come after the first success, and
            // neither changes either result or the completion count.
            sender.OnError(7, "late");
            sender.OnSuccess(43);

            Assert.Equal(42, await first);
            Assert.Equal(42, await second);
            Assert.Equal(1, sender.SendCount);
            Assert.Equal(1, finished);

            // An error that arrives while the success is still completing loses.
            var racing = new Sender();
            var racingFinished = 0;
            var racingDispatcher = TestHost.ConfiguredDispatcherFactory().Create(
                racing, TimeSpan.FromSeconds(30), "r2",
                _ => { if (++racingFinished == 1) racing.OnError(7, "same moment"); });
            var racingRequest = racingDispatcher.SendRequestAsync(CancellationToken.None);
            racing.OnSuccess(42);

            Assert.Equal(42, await racingRequest);
            Assert.Equal(1, racingFinished);
        }

        [Fact]
        public async Task ErrorReachesEveryCallerAsTheExceptionOfTheDelegate()
        {
            var sender = new Sender();
            // This overload passes no id and no completion callback.
            var dispatcher = TestHost.ConfiguredDispatcherFactory().Create(sender, TimeSpan.FromSeconds(30));
            var first = dispatcher.SendRequestAsync(CancellationToken.None);
            var second = dispatcher.SendRequestAsync(CancellationToken.None);
            sender.OnError(12, "broken");

            var error = await Assert.ThrowsAsync<GdsException>(() => first);
            Assert.Equal((12, "broken"), (error.ErrorCode, error.ErrorMessage));
            // Both callers get the very same exception instance, not two equal ones.
            Assert.Same(error, await Assert.ThrowsAsync<GdsException>(() => second));

            var identitySender = new Sender();
            var identityDispatcher = TestHost.ConfiguredDispatcherFactory().Create(
                identitySender, TimeSpan.FromSeconds(30), null, null,
                (code, message) => new IdentityException(code, message));
            var identityRequest = identityDispatcher.SendRequestAsync(CancellationToken.None);
            identitySender.OnError(1000, "empty");
            Assert.Equal(1000, (await Assert.ThrowsAsync<IdentityException>(() => identityRequest)).ErrorCode);
        }

        [Fact]
        public async Task NoAnswerBeforeTheTimeoutIsCancellation()
        {
            // The sender never answers, so the 50 ms timeout elapses; ThrowsAnyAsync also accepts
            // subclasses such as TaskCanceledException.
            var dispatcher = TestHost.ConfiguredDispatcherFactory().Create(new Sender(), TimeSpan.FromMilliseconds(50));

            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => dispatcher.SendRequestAsync(CancellationToken.None));
        }

        [Fact]
        public async Task NothingIsSentBeforeIpcIsConfigured()
        {
            var ipcConfigModule = new IpcConfigModule();
            var sender = new Sender();
            // Built from an unactivated IpcConfigModule instead of ConfiguredDispatcherFactory, so
            // the scope starts inactive.
            var dispatcher = new GdsRequestDispatcherFactory(new Delayer(), ipcConfigModule)
                .Create(sender, TimeSpan.FromSeconds(30));

            var request = dispatcher.SendRequestAsync(CancellationToken.None);
            // The 50 ms pause gives the dispatcher a chance to send; a SendCount of 0 shows that
            // it waits.
            await Task.Delay(50);
            Assert.Equal(0, sender.SendCount);

            ipcConfigModule.Configured.Activate(true);
            // The send happens asynchronously after activation, so the loop polls until the
            // callbacks are captured before answering.
            while (sender.OnSuccess == null)
            {
                await Task.Delay(5);
            }
            sender.OnSuccess(5);
            Assert.Equal(5, await request);
            Assert.Equal(1, sender.SendCount);
        }
    }
}
