/*
 * Opens the debug window: Show passes the core module's health monitor through WhenActive and
 * BlockingCall to a method that builds the window. That method adds the PcId module and session
 * controller and makes sure the window is created on the main dispatcher's thread.
 */
using System.Windows.Threading;

namespace Google.Play.Games.Service.MibeRa;

using Core;
using GameSession;
using Hpe.Scoping;
using Hpe.Scoping.BssStages;
using PcId;

public class GdsDebugWindowModule(
    IGdsCoreModule gdsCoreModule,
    IGdsPcIdModule gdsPcIdModule,
    IGdsGameSessionController gameSessionController,
    Dispatcher mainDispatcher)
    : Module<Visible>(nameSuffix: null),
        IGdsDebugWindowModule
{
    private readonly IGdsCoreModule _gdsCoreModule = gdsCoreModule;
    private readonly IGdsPcIdModule _gdsPcIdModule = gdsPcIdModule;
    private readonly IGdsGameSessionController _gameSessionController = gameSessionController;
    private readonly Dispatcher _mainDispatcher = mainDispatcher;

    public void Show()
    {
        WhenActive(_gdsCoreModule.HealthMonitor)
            .BlockingCall(ShowDebugWindowImpl);
    }

    private void ShowDebugWindowImpl(GdsHealthMonitor healthMonitor)
    {
        // WPF windows must be created on their dispatcher's thread; from any other thread the call
        // is queued there with InvokeAsync and re-enters this method, where CheckAccess then
        // passes.
        if (!_mainDispatcher.CheckAccess())
        {
            _mainDispatcher.InvokeAsync(() => ShowDebugWindowImpl(healthMonitor));
            return;
        }

        var window = new GdsDebugWindow(healthMonitor, _gdsPcIdModule, _gameSessionController);
        window.Show();
    }
}
