// Stand-in for the host service's observables library (Google.Play.Games.Observables): a state
// that is committed and whose changes observers read as (previous, current) pairs.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Google.Play.Games.Observables
{
    public interface IAsyncObservable<T>
    {
        /// <summary>
        /// The projection of the current state, then of each later state that projects to
        /// something else, each paired with the one before it (default on the first).
        /// </summary>
        IAsyncEnumerable<(TProjection Previous, TProjection Current)> LatestChangesOfAsync<TProjection>(
            Func<T, TProjection> projection, CancellationToken cancellationToken);
    }

    public sealed class MutableProtoObservable<T> : IAsyncObservable<T>
    {
        private readonly object _gate = new object();
        private readonly bool _mayNotify;
        private T _state;
        private TaskCompletionSource _changed = NewChangeSignal();

        public MutableProtoObservable(T initial, bool mayNotify)
        {
            _state = initial;
            _mayNotify = mayNotify;
        }

        public T GetCurrentState()
        {
            lock (_gate)
            {
                return _state;
            }
        }

        public void Commit(T state)
        {
            TaskCompletionSource changed;
            lock (_gate)
            {
                _state = state;
                if (!_mayNotify)
                {
                    return;
                }
                changed = _changed;
                _changed = NewChangeSignal();
            }
            changed.TrySetResult();
        }

        public async IAsyncEnumerable<(TProjection Previous, TProjection Current)> LatestChangesOfAsync<TProjection>(
            Func<T, TProjection> projection,
            [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            var previous = default(TProjection);
            var first = true;
            while (true)
            {
                Task changed;
                T state;
                lock (_gate)
                {
                    changed = _changed.Task;
                    state = _state;
                }
                var current = projection(state);
                if (first || !EqualityComparer<TProjection>.Default.Equals(previous, current))
                {
                    yield return (previous, current);
                    previous = current;
                    first = false;
                }
                await changed.WaitAsync(cancellationToken);
            }
        }

        private static TaskCompletionSource NewChangeSignal() =>
            new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}
