// Stand-in for the host service's Android users module (Google.Play.Games.Service.AndroidUsers.API):
// the host commits the state of the emulator's Android users.
using System.Collections.Generic;
using Google.Play.Games.Observables;

namespace Google.Play.Games.Service.AndroidUsers.API
{
    public interface IAndroidUsersModule
    {
        IAsyncObservable<AndroidUsersState> ObservableAndroidUsersState { get; }
    }

    public sealed class AndroidUsersState
    {
        /// <summary>
        /// Android users by their token.
        /// </summary>
        public IReadOnlyDictionary<string, AndroidUser> AndroidUsers { get; init; } =
            new Dictionary<string, AndroidUser>();
    }

    public sealed class AndroidUser
    {
        public ulong DeviceId { get; init; }

        public string Email { get; init; }
    }

    public sealed class AndroidUsersModule : IAndroidUsersModule
    {
        private readonly MutableProtoObservable<AndroidUsersState> _state =
            new MutableProtoObservable<AndroidUsersState>(new AndroidUsersState(), mayNotify: true);

        public IAsyncObservable<AndroidUsersState> ObservableAndroidUsersState => _state;

        public AndroidUsersState GetCurrentState() => _state.GetCurrentState();

        public void Commit(AndroidUsersState state) => _state.Commit(state);
    }
}
