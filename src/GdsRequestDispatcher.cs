/*
 * Coalesces concurrent requests for one native operation. Each SendRequestAsync caller waits for
 * IPC configuration, registers its own completion source and calls TrySendRequest, which sends the
 * request at most once under a lock and starts a timeout timer. The native success callback, the
 * native error callback or the timer then races to claim the outcome through an atomic flag. The
 * winner frees the GCHandle, stops the timer, runs the finish callback and completes every
 * registered awaiter with the same result or exception. The nested Factory and
 * GdsRequestDispatcherFactory only pass the injected dependencies through to the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Scoping;
using Google.Hpe.Utils;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Logging;
using Google.Play.Games.Service.MibeRa.IpcConfig;
using Google.Play.Games.Utils.AutoFactory;

namespace Google.Play.Games.Service.MibeRa
{
    /// <summary>
    /// Sends one native request at most once and fans its single outcome (result, error or timeout)
    /// out to every caller of SendRequestAsync. The first outcome claims the request, so later
    /// outcomes are ignored; adding is then closed.
    /// </summary>
    public sealed class GdsRequestDispatcher<TResponse> : IGdsRequestDispatcher<TResponse>, IDisposable
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        private readonly string _requestId;
        /// <summary>
        /// Measured from just before Send is called, so time spent inside Send counts toward the
        /// timeout.
        /// </summary>
        private readonly TimeSpan _timeoutSpan;
        private readonly IDelayer _delayer;
        
        private readonly FinishRequestCallback _finishRequestCallback;
        private readonly CreateExceptionDelegate _exceptionProvider;
        private readonly IScope _ipcConfigured;
        private readonly IGdsRequestSender<TResponse> _requestSender;
        private readonly OnErrorCallback _onErrorCallback;
        private readonly Action<TResponse> _onSuccessCallback;
        /// <summary>
        /// Holds one completion source per caller. CompleteAdding marks the outcome as delivered;
        /// after that, Add throws InvalidOperationException for any late caller.
        /// </summary>
        private readonly BlockingCollection<TaskCompletionSource<TResponse>> _awaiters
            = new BlockingCollection<TaskCompletionSource<TResponse>>();

        /// <summary>
        /// Makes CleanupHandle run its body once, whichever of the outcome paths or Dispose reaches
        /// it first.
        /// </summary>
        private AtomicBoolean _isHandleReleased;
        /// <summary>
        /// Claimed by the first of success, error or timeout, so only one outcome completes the
        /// awaiters and runs the finish callback, even when they fire on different threads.
        /// </summary>
        private AtomicBoolean _isOutcomeClaimed;
        /// <summary>
        /// Read and written only under _sendRequestLock.
        /// </summary>
        private bool _requestSent;

        /// <summary>
        /// A normal, unpinned handle. It keeps the holder array reachable until cleanup, and
        /// through it the error delegate and the IPC cancellation handle.
        /// </summary>
        private GCHandle? _callbackHandle;
        private readonly CancellationTokenSource _cancellationTokenSource 
            = new CancellationTokenSource();
        
        private readonly object _sendRequestLock = new object();

        // -----------------------------------------------------------------------------------------

        [AutoFactory]
        public GdsRequestDispatcher(
            [Injected] IDelayer delayer,
            [Injected] IGdsIpcConfigModule ipcConfigModule,
            IGdsRequestSender<TResponse> requestSender,
            TimeSpan timeoutSpan,
            string requestId = null,
            FinishRequestCallback finishRequestCallback = null,
            CreateExceptionDelegate createExceptionDelegate = null)
        {
            _delayer = Require.NotNull(delayer);
            _ipcConfigured = Require.NotNull(ipcConfigModule).IpcConfigured;
            _requestSender = Require.NotNull(requestSender);
            _timeoutSpan = timeoutSpan;
            _onErrorCallback = OnRequestError;
            _onSuccessCallback = OnRequestCompleted;
            _requestId = requestId;
            // A null finish callback becomes a no-op, so the outcome paths can call it
            // unconditionally.
            _finishRequestCallback = finishRequestCallback ?? (_ => { });
            // Without a custom delegate, native errors surface as GdsException carrying the code
            // and message.
            _exceptionProvider = createExceptionDelegate ?? ((errorCode, message) =>
                new GdsException(errorCode, message));
        }
        // -----------------------------------------------------------------------------------------

        private void TrySendRequest()
        {
            // The lock ensures that concurrent first callers produce one send; later callers see
            // _requestSent and only wait.
            using var l = Lock.On(_sendRequestLock);

            if (_requestSent) 
            {
                return;
            }

            // Allocate callback handle.
            var callbackHolder = new object[] { null, _onErrorCallback };
            _callbackHandle = GCHandle.Alloc(callbackHolder);
            
            // Not awaited: the timer runs on its own and swallows its own cancellation exceptions,
            // so TrySendRequest continues straight to Send.
            StartTimeoutTimerAsync();

            // Send receives the delegate fields rather than new lambdas, so the native side holds
            // the same delegate objects that this dispatcher keeps alive.
            var ipcCancellationHandle = _requestSender.Send(_onSuccessCallback, _onErrorCallback);

            // The request may already have completed while it was being sent.
            //
            if (_awaiters.IsAddingCompleted)
            {
                // If the outcome already arrived, CleanupHandle has already freed the holder, so
                // the returned handle is not stored. Setting the flag still prevents any resend.
                _requestSent = true;

                return;
            }
            
            // Keep the returned handle alive together with the callbacks until cleanup.
            // 
            callbackHolder[0] = ipcCancellationHandle;
            _requestSent = true;
        }
        
        // -----------------------------------------------------------------------------------------

        private async Task StartTimeoutTimerAsync()
        {
            try
            {
                // Uses the token that CleanupHandle cancels. With a 30-second span, a response
                // arriving at 31 seconds finds the outcome already claimed by OnRequestTimeout and
                // is dropped.
                await _delayer.Delay(_timeoutSpan, _cancellationTokenSource.Token);

                OnRequestTimeout();
            }
            catch (OperationCanceledException) {} // Not a real error. Delay can be cancelled when
                                                  // the request is complete.
            catch (ObjectDisposedException) {} // Not a real error. Cancellation token source is
                                               // disposed after the request is complete.
        }

        // -----------------------------------------------------------------------------------------

        public async Task<TResponse> SendRequestAsync(CancellationToken cancellationToken)
        {
            // Ensure IpcConfig steps are completed before sending the request to GDS.
            await _ipcConfigured.WaitForActivationAsync().WaitAsync(cancellationToken);

            // RunContinuationsAsynchronously stops awaiting code from running inline on the thread
            // that completes the source, which can be a native callback thread.
            var request = new TaskCompletionSource<TResponse>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            // If an outcome was already delivered, this Add throws InvalidOperationException
            // because adding was completed.
            _awaiters.Add(request);
            // Only the first call sends; every other caller just registers here and shares the
            // single outcome.
            TrySendRequest();
            return await request.WaitAsOwnerAsync(cancellationToken);
        }

        // -----------------------------------------------------------------------------------------

        private void OnRequestError(int errorCode, string message)
        {
            // Losing the claim means a result, error or timeout already completed the awaiters, so
            // this error is dropped after no logging.
            if (!_isOutcomeClaimed.CompareAndSet(false, true))
            {
                return;
            }
            
            _log.Warn($"Can't complete GDS request. Error code {errorCode}: {message}");
            RespondAwaitersWithException(_exceptionProvider(errorCode, message));
        }
        
        /// <summary>
        /// Runs only when the delay finished without being cancelled. It fails every awaiter with
        /// OperationCanceledException instead of the exception built by _exceptionProvider.
        /// </summary>
        private void OnRequestTimeout()
        {
            if (!_isOutcomeClaimed.CompareAndSet(false, true))
            {
                return;
            }
            
            _log.Warn($"Can't complete GDS request before timeout");
            
            RespondAwaitersWithException(
                new OperationCanceledException("Timeout waiting for GDS to respond"));
        }
        
        /// <summary>
        /// Follows the same steps as RespondAwaitersWithException, but every awaiter receives the
        /// same TResponse instance.
        /// </summary>
        private void OnRequestCompleted(TResponse result)
        {
            if (!_isOutcomeClaimed.CompareAndSet(false, true))
            {
                return;
            }

            CleanupHandle();
            _finishRequestCallback(_requestId);
            // Completing adding before draining makes GetConsumingEnumerable stop at an empty
            // queue instead of blocking, and makes any later Add throw instead of leaving an
            // awaiter waiting forever.
            _awaiters.CompleteAdding();
            foreach (var awaiter in _awaiters.GetConsumingEnumerable())
            {
                awaiter.TrySetResult(result);
            }
        }

        /// <summary>
        /// Called by the error and timeout paths only after they have claimed the outcome. One
        /// exception instance is set on every awaiter.
        /// </summary>
        private void RespondAwaitersWithException(Exception exception)
        {            
            CleanupHandle();
            _finishRequestCallback(_requestId);
            _awaiters.CompleteAdding();
            foreach (var awaiter in _awaiters.GetConsumingEnumerable())
            {
                awaiter.TrySetException(exception);
            }
        }

        private void CleanupHandle()
        {
            if (!_isHandleReleased.CompareAndSet(false, true))
            {
                // Only the first lambda to reach this call should continue freeing the handle.
                //
                return;
            }
            
            // The handle is still null if no request was ever sent, for example when Dispose runs
            // first.
            if (_callbackHandle?.IsAllocated ?? false)
            {
                _callbackHandle.Value.Free();
            }
                
            // Cancel wait for timeout timer. Importantly, this is done exactly one time, in the
            // Cleanup method - which will be either called either by the timeout handler or by the
            // result handler.
            //
            _cancellationTokenSource.Cancel();
            // After this, StartTimeoutTimerAsync may see ObjectDisposedException instead of
            // cancellation when it reads the token; it swallows that exception.
            _cancellationTokenSource.Dispose();
        }

        // -----------------------------------------------------------------------------------------

        public void Dispose()
        {            
            // Adding stays open only while no outcome has been delivered, so this check catches
            // disposal of a request that is still in flight or was never sent.
            if (!_awaiters.IsAddingCompleted)
            {
                _log.Error($"Dispatcher was disposed without responding awaiters. Expect a crash.");
            }

            // Call CleanupHandle to release memory. Safe: calling multiple times.
            CleanupHandle();            
        }

        // -----------------------------------------------------------------------------------------

        public class Factory
        {
            private readonly IDelayer _delayer;
            private readonly IGdsIpcConfigModule _ipcConfigModule;

            /// <summary>
            /// No null checks here; null dependencies are rejected by the dispatcher constructor
            /// when Create runs.
            /// </summary>
            public Factory(IDelayer delayer, IGdsIpcConfigModule ipcConfigModule)
            {
                _delayer = delayer;
                _ipcConfigModule = ipcConfigModule;
            }

            public GdsRequestDispatcher<TResponse> Create(
                IGdsRequestSender<TResponse> requestSender,
                TimeSpan timeoutSpan,
                string requestId = null,
                FinishRequestCallback finishRequestCallback = null,
                CreateExceptionDelegate createExceptionDelegate = null)
            {
                return new GdsRequestDispatcher<TResponse>(
                    _delayer,
                    _ipcConfigModule,
                    requestSender,
                    timeoutSpan,
                    requestId,
                    finishRequestCallback,
                    createExceptionDelegate);
            }
        }
        // -----------------------------------------------------------------------------------------
    }

    /// <summary>
    /// A non-generic entry point. It validates its dependencies once, then builds a new nested
    /// Factory on each call, so one instance can create dispatchers for any response type.
    /// </summary>
    public sealed class GdsRequestDispatcherFactory
    {
        private readonly IDelayer _delayer;
        private readonly IGdsIpcConfigModule _ipcConfigModule;

        public GdsRequestDispatcherFactory(IDelayer delayer, IGdsIpcConfigModule ipcConfigModule)
        {
            _delayer = Require.NotNull(delayer);
            _ipcConfigModule = Require.NotNull(ipcConfigModule);
        }

        public GdsRequestDispatcher<TResponse> Create<TResponse>(
            IGdsRequestSender<TResponse> requestSender,
            TimeSpan timeoutSpan,
            string requestId = null,
            FinishRequestCallback finishRequestCallback = null,
            CreateExceptionDelegate createExceptionDelegate = null)
        {
            return new GdsRequestDispatcher<TResponse>.Factory(_delayer, _ipcConfigModule).Create(
                requestSender,
                timeoutSpan,
                requestId,
                finishRequestCallback,
                createExceptionDelegate);
        }
    }
}
