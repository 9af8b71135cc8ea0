// Stand-in for the host service's metrics recorder (Google.Play.Games.Metrics and
// Google.Play.Games.Service.Recorder.API): the recorder module logs each event it is given.
using Google.Play.Games.Logging;
using Google.Play.Games.Metrics;

namespace Google.Play.Games.Metrics
{
    public enum BattlestarEventCode
    {
        EvtGdsPcIdFetchStarted = 1,
        EvtGdsPcIdFetchSuccess = 2,
        EvtGdsPcIdFetchFailed = 3,
    }

    public interface IRecorderLogger
    {
        void LogInstantEvent(BattlestarEventCode eventCode);

        void LogInstantEventWithDescriptor(BattlestarEventCode eventCode, long descriptor);
    }
}

namespace Google.Play.Games.Service.Recorder.API
{
    public interface IRecorderModule
    {
        IRecorderLogger GlobalRecorderLogger { get; }
    }

    public sealed class RecorderModule : IRecorderModule, IRecorderLogger
    {
        private static readonly Logger _log = Logger.ForEnclosingType();

        public IRecorderLogger GlobalRecorderLogger => this;

        public void LogInstantEvent(BattlestarEventCode eventCode) => _log.Info($"event {eventCode}");

        public void LogInstantEventWithDescriptor(BattlestarEventCode eventCode, long descriptor) =>
            _log.Info($"event {eventCode} ({descriptor})");
    }
}
