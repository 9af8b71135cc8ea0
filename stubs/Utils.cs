// Stand-in for the host service's utility library (Google.Hpe.Utils and Google.Hpe.Utils.Timing).
// Only what this project calls.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Hpe.Utils
{
    public static class Require
    {
        public static T NotNull<T>(T value, [CallerArgumentExpression("value")] string name = null)
            where T : class
        {
            return value ?? throw new ArgumentNullException(name);
        }
    }

    /// <summary>
    /// A boolean that is changed atomically; the default value is false.
    /// </summary>
    public struct AtomicBoolean
    {
        private int _value;

        public bool CompareAndSet(bool expected, bool update)
        {
            var expectedValue = expected ? 1 : 0;
            return Interlocked.CompareExchange(ref _value, update ? 1 : 0, expectedValue) == expectedValue;
        }
    }

    /// <summary>
    /// Holds the monitor of an object until disposed.
    /// </summary>
    public readonly struct Lock : IDisposable
    {
        private readonly object _target;

        private Lock(object target)
        {
            _target = target;
            Monitor.Enter(target);
        }

        public static Lock On(object target) => new Lock(target);

        public void Dispose() => Monitor.Exit(_target);
    }

    public static class TaskCompletionSourceExtensions
    {
        /// <summary>
        /// Waits for the source as its owner: when the token fires, the source itself is cancelled.
        /// </summary>
        public static async Task<T> WaitAsOwnerAsync<T>(
            this TaskCompletionSource<T> source, CancellationToken cancellationToken)
        {
            using (cancellationToken.Register(() => source.TrySetCanceled(cancellationToken)))
            {
                return await source.Task;
            }
        }
    }
}

namespace Google.Hpe.Utils.Timing
{
    public interface IDelayer
    {
        Task Delay(TimeSpan delay, CancellationToken cancellationToken);
    }

    public sealed class Delayer : IDelayer
    {
        public Task Delay(TimeSpan delay, CancellationToken cancellationToken) =>
            Task.Delay(delay, cancellationToken);
    }
}
