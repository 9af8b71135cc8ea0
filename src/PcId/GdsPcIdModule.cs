/*
 * Keeps a PC ID up to date and registers Android device IDs with GDS, through two async calls
 * registered in the constructor with the phenotype flags controller. One is a loop that fetches
 * the PC ID with a fresh request sender and dispatcher on each pass. It commits changed values to
 * the state exposed as ObservablePcIdState, then waits a flag-driven delay that grows after
 * failures. The other, gated by a flag, watches Android user snapshots and picks users that newly
 * gained a nonzero device ID. For those it queues background work that resolves each user's
 * account ID and sends a set-emulator-ID request through the same dispatcher factory and interop.
 */
using Google.Hpe.Scoping;
using Google.Hpe.Service.Accounts;
using Google.Hpe.Utils;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.AndroidUsers.API;
using Google.Play.Games.Observables;
using Google.Play.Games.Logging;
using Google.Play.Games.Metrics;
using Google.Play.Games.Service.Phenotype;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Service.MibeRa.PcId
{
    public sealed class GdsPcIdModule : Module<BssStages.Runnable>, IGdsPcIdModule
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        public IAsyncObservable<PcIdState> ObservablePcIdState => _stateObservable;

        private readonly IDelayer _delayer;
        private readonly GdsRequestDispatcherFactory _gdsRequestDispatcherFactory;
        private readonly GetPcIdRequestSender.Factory _getPcIdRequestSenderFactory;
        private readonly SetEmulatorIdRequestSender.Factory _setEmulatorIdRequestSenderFactory;
        private readonly AndroidUsers.API.IAndroidUsersModule _androidUsersModule;
        private readonly IAccountsModule _accountsModule;
        /// <summary>
        /// Holds the latest PcIdState; only the retrieval loop commits to it, and subscribers read
        /// it through ObservablePcIdState.
        /// </summary>
        private readonly MutableProtoObservable<PcIdState> _stateObservable;
        private readonly IRecorderLogger _recorderLogger;

        // Exponential Backoff Multiplier
        private static readonly int _exponentialBackoffFactor = 2;

        public GdsPcIdModule(
            IPhenotypeModule phenotypeModule,
            Recorder.API.IRecorderModule recorderModule,
            IDelayer delayer,
            IGdsPcIdInterop gdsPcIdInterop,
            GdsRequestDispatcherFactory gdsRequestDispatcherFactory,
            AndroidUsers.API.IAndroidUsersModule androidUsersModule,
            IAccountsModule accountsModule)
        {
            // Both modules are only checked and read here, not stored: the flags controller
            // reaches the loops as a callback argument, and only the global recorder logger is
            // kept.
            Require.NotNull(phenotypeModule);
            Require.NotNull(recorderModule);
            _delayer = Require.NotNull(delayer);
            _gdsRequestDispatcherFactory = Require.NotNull(gdsRequestDispatcherFactory);
            _androidUsersModule = Require.NotNull(androidUsersModule);
            _accountsModule = Require.NotNull(accountsModule);
            // Each factory holds the interop, and each Create call yields a new sender, so
            // concurrent fetches and set requests never share a sender instance.
            _getPcIdRequestSenderFactory = new GetPcIdRequestSender.Factory(gdsPcIdInterop);
            _setEmulatorIdRequestSenderFactory = new SetEmulatorIdRequestSender.Factory(gdsPcIdInterop);
            _stateObservable = new MutableProtoObservable<PcIdState>(new PcIdState(), mayNotify: true);
            _recorderLogger = recorderModule.GlobalRecorderLogger;

            // The retrieval loop and the Android user observation are registered separately, so
            // the retrieval loop does not depend on the observation or its flag.
            WhenActive(phenotypeModule.FlagsController)
                .AsyncCall(RunPcIdRetrievalLoopAsync);

            WhenActive(phenotypeModule.FlagsController)
                .AsyncCall(ObserveAndroidUsersAsync);
        }

        private async Task RunPcIdRetrievalLoopAsync(IPhenotypeFlagsController phenotypeFlagsController,
            CancellationToken cancellationToken)
        {
            // Zero means no delay has been used yet, which CalculateBackoff reads as the start of
            // a failure streak.
            var previousBackoffDelay = TimeSpan.Zero;

            while (!cancellationToken.IsCancellationRequested)
            {
                var isPcIdFetchSuccessful = false;

                // A null or empty result counts as a failed fetch (DoPcIdFetchAsync returns null
                // on GdsException) and leads to a backoff delay.
                var retrievedPcId = await DoPcIdFetchAsync(cancellationToken);
                if (!string.IsNullOrEmpty(retrievedPcId))
                {
                    // Comparing with the current state keeps an unchanged ID from being committed
                    // again on every successful poll.
                    if (retrievedPcId != _stateObservable.GetCurrentState().PcId)
                    {
                        // PcId changed, update the state observable.
                        _stateObservable.Commit(new PcIdState { PcId = retrievedPcId });
                    }
                    isPcIdFetchSuccessful = true;
                }

                // The delay chosen here becomes previousBackoffDelay on the next pass, which is
                // what makes consecutive failure delays double.
                var currentBackoffDelay = CalculateBackoff(phenotypeFlagsController, previousBackoffDelay, isPcIdFetchSuccessful);      

                await _delayer.Delay(currentBackoffDelay, cancellationToken);

                previousBackoffDelay = currentBackoffDelay;
            }
        }

        /// <summary>
        /// Picks the next wait: the full retry interval after a success, otherwise a doubling delay
        /// capped at that interval. With an initial delay of 1 s and an interval of 60 s, failures
        /// give 1, 2, 4, 8, 16, 32, then 60 (64 capped). A success gives 60, and a failure right
        /// after it gives min(120, 60) = 60, because the previous delay is no longer zero.
        /// </summary>
        private static TimeSpan CalculateBackoff(IPhenotypeFlagsController phenotypeFlagsController, TimeSpan previousBackoffDelay, bool isPcIdFetchSuccessful)
        {
            if (isPcIdFetchSuccessful)
            {
                return TimeSpan.FromSeconds(phenotypeFlagsController.Flags.MibeRaFeature.PcIdRetrievalRetryIntervalSeconds);
            }
            
            // The initial delay is capped as well, so an initial delay flag larger than the
            // interval still waits only the interval.
            if (previousBackoffDelay == TimeSpan.Zero)
            {
                //use seconds so we get the subsecond precision
                return TimeSpan.FromSeconds(Math.Min(phenotypeFlagsController.Flags.MibeRaFeature.PcIdRetrievalExponentialBackoffInitialDelaySeconds, phenotypeFlagsController.Flags.MibeRaFeature.PcIdRetrievalRetryIntervalSeconds));
            }
            // TotalSeconds is a double, so fractional delays such as 0.5 s double to 1 s without
            // rounding.
            return TimeSpan.FromSeconds(Math.Min(previousBackoffDelay.TotalSeconds * _exponentialBackoffFactor, phenotypeFlagsController.Flags.MibeRaFeature.PcIdRetrievalRetryIntervalSeconds));
        }

        /// <summary>
        /// Explicit interface entry for a single fetch outside the loop; its cancellation is tied
        /// to module shutdown, and it returns null on GdsException just as the loop's calls do.
        /// </summary>
        Task<string> IGdsPcIdModule.DoPcIdFetchAsync()
        {
            return DoPcIdFetchAsync(ModuleShutdownToken);
        }

        /// <summary>
        /// Runs one GetPcId request with a 60-second dispatcher timeout and returns the ID, or null
        /// when the dispatcher throws GdsException; any other exception propagates to the caller.
        /// </summary>
        private async Task<string> DoPcIdFetchAsync(CancellationToken cancellationToken)
        {
            // Generate an execution ID for this request.
            var executionId = Guid.NewGuid().ToString();
            try
            {
                // Start, success and failure events go to the global recorder; the failure event
                // carries the GDS error code as its descriptor.
                _recorderLogger.LogInstantEvent(BattlestarEventCode.EvtGdsPcIdFetchStarted);
                _log.Debug($"Fetching...");
                /* Use new instances of the request sender and dispatcher to ensure thread safety.
                 * The request sender in Emu does not support concurrent requests. */
                var requestSender = _getPcIdRequestSenderFactory.Create();
                var requestDispatcher = _gdsRequestDispatcherFactory.Create<string>(
                    requestSender,
                    TimeSpan.FromSeconds(60),
                    executionId);
                var pcId = await requestDispatcher.SendRequestAsync(cancellationToken);
                _recorderLogger.LogInstantEvent(BattlestarEventCode.EvtGdsPcIdFetchSuccess);
                _log.Debug($"PC ID: {{{pcId}}}");
                return pcId;
            }
            catch (GdsException e)
            {
                _recorderLogger.LogInstantEventWithDescriptor(BattlestarEventCode.EvtGdsPcIdFetchFailed, (long)e.ErrorCode);
                _log.Info($"An exception has occurred while trying to fetch the pcId {e:full}");
                return null;
            }
        }

        /// <summary>
        /// Returns at once unless EnableSetEmulatorId is on; otherwise it consumes Android user
        /// state changes until cancellation and spawns registration work for each change that adds
        /// devices.
        /// </summary>
        private async Task ObserveAndroidUsersAsync(
            IPhenotypeFlagsController phenotypeFlagsController,
            CancellationToken cancellationToken)
        {
            if (!phenotypeFlagsController.Flags.MibeRaFeature.EnableSetEmulatorId)
            {
                return;
            }

            _log.Info($"Starting Android Users observation for Emulator ID registration...");

            // The first tuple element is treated as the earlier snapshot and may be null; the
            // projection keeps the whole state rather than a part of it.
            await foreach (
                var (currentState, androidUsersState)
                in _androidUsersModule.ObservableAndroidUsersState.LatestChangesOfAsync(
                    projection: state => state,
                    cancellationToken: cancellationToken))
            {
                var newDevices = new List<(ulong deviceId, string email)>();

                // A user counts as new when it has a nonzero DeviceId now and the earlier snapshot
                // had no entry for its token or held DeviceId 0 there. Example: token A moves from
                // DeviceId 0 to 42, so (42, email) is added; if A already had 42, it is skipped.
                foreach (var (token, user) in androidUsersState.AndroidUsers)
                {
                    if (user.DeviceId == 0) continue;

                    var isAlreadyProcessed = currentState != null &&
                                           currentState.AndroidUsers.TryGetValue(token, out var previousUser) &&
                                           previousUser.DeviceId != 0;

                    if (!isAlreadyProcessed)
                    {
                        newDevices.Add((user.DeviceId, user.Email));
                    }
                }

                if (newDevices.Count > 0)
                {
                    // The work is not awaited here, so slow account lookups or GDS calls do not
                    // hold up handling of later state changes.
                    BackgroundOperations.Add(
                        "ProcessNewDeviceIds",
                        ProcessNewDeviceIdsAsync(newDevices, cancellationToken));
                }
            }
        }

        /// <summary>
        /// Handles devices one at a time; each failure is logged and the loop moves on, so one
        /// failing account does not stop the rest.
        /// </summary>
        private async Task ProcessNewDeviceIdsAsync(
            List<(ulong deviceId, string email)> newDevices,
            CancellationToken cancellationToken)
        {
            foreach (var (deviceId, email) in newDevices)
            {
                try
                {
                    // Resolves the account scope by email, blocks to obtain its authenticated
                    // scope, then runs the request inside that scope with the cancellation token
                    // AsyncCall supplies.
                    var accountScope = _accountsModule.GetAccountScope(email);
                    var authAccountScope = WhenActive(accountScope)
                        .BlockingProvideFrom(account => account.GetAuthenticatedScope());

                    await WhenActive(authAccountScope).AsyncCall(
                        async (authController, ct) =>
                        {
                            // The inner catch logs failures of the account ID lookup or the
                            // request; the outer catch covers failures while obtaining the scopes
                            // or in AsyncCall itself.
                            try
                            {
                                var id = await authController.AccountId;
                                await SetEmulatorIdAsync(id, deviceId, ct);
                            }
                            catch (Exception ex)
                            {
                                _log.Warn($"Failed to set emulator ID {deviceId}: {ex:full}");
                            }
                        });
                }
                catch (Exception ex)
                {
                    _log.Warn($"Failed to register emulator ID {deviceId}: {ex:full}");
                }
            }
        }

        /// <summary>
        /// Sends one set-emulator-ID request with a 5-second dispatcher timeout and discards the
        /// boolean result; a GdsException is logged and rethrown, so the caller's handler logs it
        /// too.
        /// </summary>
        private async Task SetEmulatorIdAsync(string accountId, ulong androidId, CancellationToken cancellationToken)
        {
            var executionId = Guid.NewGuid().ToString();
            try
            {
                _log.Info($"Setting emulator ID {androidId} for account {accountId}...");

                var requestSender = _setEmulatorIdRequestSenderFactory.Create(accountId, androidId);
                var requestDispatcher = _gdsRequestDispatcherFactory.Create<bool>(
                    requestSender,
                    TimeSpan.FromSeconds(5),
                    executionId);

                await requestDispatcher.SendRequestAsync(cancellationToken);
                _log.Info($"Successfully set emulator ID in GDS.");
            }
            catch (GdsException ex)
            {
                _log.Warn($"An exception has occurred while trying to set the emulator ID {ex:full}");
                throw;
            }
        }

    }
}
