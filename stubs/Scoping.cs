// Stand-in for the host service's scoping library (Google.Hpe.Scoping): scopes that become active
// with a value, and modules that run calls once a scope is active. Only what this project calls.
using System;
using System.Threading;
using System.Threading.Tasks;
using Google.Play.Games.Logging;

namespace Google.Hpe.Scoping
{
    public interface IScope
    {
        Task WaitForActivationAsync();
    }

    /// <summary>
    /// A scope that holds a value once it is active.
    /// </summary>
    public sealed class Scoped<T> : IScope
    {
        private readonly TaskCompletionSource<T> _value =
            new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task WaitForActivationAsync() => _value.Task;

        public Task<T> GetValueAsync() => _value.Task;

        public void Activate(T value) => _value.TrySetResult(value);
    }

    public interface IModule<TStage>
    {
    }

    public abstract class Module<TStage> : IModule<TStage>
    {
        private readonly CancellationTokenSource _shutdown = new CancellationTokenSource();

        protected Module(string nameSuffix = null)
        {
            BackgroundOperations = new BackgroundOperations(GetType().Name + nameSuffix);
        }

        protected CancellationToken ModuleShutdownToken => _shutdown.Token;

        protected BackgroundOperations BackgroundOperations { get; }

        protected ActiveScopeCalls<T> WhenActive<T>(Scoped<T> scope) =>
            new ActiveScopeCalls<T>(scope, ModuleShutdownToken);
    }

    /// <summary>
    /// Calls that run with a scope's value once the scope is active.
    /// </summary>
    public sealed class ActiveScopeCalls<T>
    {
        private readonly Scoped<T> _scope;
        private readonly CancellationToken _cancellationToken;

        internal ActiveScopeCalls(Scoped<T> scope, CancellationToken cancellationToken)
        {
            _scope = scope;
            _cancellationToken = cancellationToken;
        }

        public async Task AsyncCall(Func<T, CancellationToken, Task> call)
        {
            await Task.Yield();
            var value = await _scope.GetValueAsync().WaitAsync(_cancellationToken);
            await call(value, _cancellationToken);
        }

        public void BlockingCall(Action<T> call) => call(WaitForValue());

        public Scoped<TProvided> BlockingProvideFrom<TProvided>(Func<T, Scoped<TProvided>> provide) =>
            provide(WaitForValue());

        private T WaitForValue()
        {
            _scope.GetValueAsync().Wait(_cancellationToken);
            return _scope.GetValueAsync().Result;
        }
    }

    /// <summary>
    /// Logs the failures of a module's background work.
    /// </summary>
    public sealed class BackgroundOperations
    {
        private static readonly Logger _log = Logger.ForEnclosingType();
        private readonly string _owner;

        internal BackgroundOperations(string owner)
        {
            _owner = owner;
        }

        public void Add(string name, Task operation)
        {
            operation.ContinueWith(
                t => _log.Error($"{_owner}.{name} failed: {t.Exception}"),
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}

namespace Google.Hpe.Scoping.BssStages
{
    public sealed class Runnable
    {
    }

    public sealed class Visible
    {
    }
}
