// Stand-in for the service that hosts the GDS layer: it builds the host's modules from stubs/,
// creates the layer through GdsServices, prints each PC id that the layer publishes, and runs one
// command a line from standard input, printing one result a line, until the input ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Hpe.Service.Accounts;
using Google.Hpe.Service.V1;
using Google.Hpe.Utils.Timing;
using Google.Play.Games.Service.AndroidUsers.API;
using Google.Play.Games.Service.Identity.Api;
using Google.Play.Games.Service.MibeRa;
using Google.Play.Games.Service.MibeRa.GameSession;
using Google.Play.Games.Service.Phenotype;
using Google.Play.Games.Service.Recorder.API;

// The flags are set before Activate because GdsIpcConfigModule reads UseBasicThreadPoolForIpc from
// them when the flags controller becomes active.
var phenotypeModule = new PhenotypeModule();
var mibeRaFeature = phenotypeModule.Flags.MibeRaFeature;
mibeRaFeature.PcIdRetrievalRetryIntervalSeconds = 600;
mibeRaFeature.PcIdRetrievalExponentialBackoffInitialDelaySeconds = 0.5;
mibeRaFeature.EnableSetEmulatorId = true;
mibeRaFeature.UseBasicThreadPoolForIpc = true;
phenotypeModule.Activate();
// Kept as the concrete stub types because the android-user command calls Register, GetCurrentState
// and Commit, and none of these is on the interfaces that GdsServices takes.
var androidUsersModule = new AndroidUsersModule();
var accountsModule = new AccountsModule();

var services = new GdsServices(new Delayer(), phenotypeModule, new RecorderModule(), androidUsersModule,
    accountsModule);
// Started without being awaited, so PC id changes print while the loop below reads commands.
_ = PrintPcIdChangesAsync();

string line;
// ReadLine returns null at the end of input, which ends the loop.
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so repeated spaces add no empty arguments: "launch  a b" gives
    // launch, a and b. A blank line gives no words and is skipped.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length > 0)
    {
        // Each command is awaited before the next line is read, so commands run one at a time.
        Console.WriteLine(await RunAsync(words[0], words.Skip(1).ToArray()));
    }
}
// Work that the last commands started in the background, such as an emulator id registration,
// gets a moment to finish and log its outcome before the host stops.
await Task.Delay(TimeSpan.FromSeconds(1));

async Task PrintPcIdChangesAsync()
{
    // Each item is a pair whose second element is the selected PcId. The first element is ignored.
    await foreach (var (_, pcId) in services.PcIdModule.ObservablePcIdState.LatestChangesOfAsync(
        state => state.PcId, CancellationToken.None))
    {
        // An empty or null id is not printed.
        if (!string.IsNullOrEmpty(pcId))
        {
            Console.WriteLine($"pc id: {pcId}");
        }
    }
}

async Task<string> RunAsync(string command, string[] args)
{
    // None of the calls can be canceled from here, so an OperationCanceledException caught below
    // is printed as a timeout.
    var none = CancellationToken.None;
    try
    {
        switch (command)
        {
            case "health":
                // The first await gets the monitor from its scope, and the second runs the check.
                await (await services.CoreModule.HealthMonitor.GetValueAsync()).DoHealthCheckAsync();
                return "ok";
            case "accept-policies":
                await services.CoreModule.AcceptGpgPoliciesAsync(none);
                return "ok";
            case "pcid":
                // A null id becomes "no pc id".
                return await services.PcIdModule.DoPcIdFetchAsync() ?? "no pc id";
            case "default-account":
                await services.GameSessionController.SetDefaultAccountAsync(args[0], none);
                return "ok";
            case "launch":
                return await services.GameSessionController.PrepareLaunchAsync(args[0], args[1], none);
            case "launch-v2":
                // The package parameters are built only when more than two arguments are given,
                // and then three are needed. "launch-v2 a b c" has three arguments, so reading
                // args[3] throws and the result is a usage error.
                var result = await services.GameSessionController.PrepareLaunchV2Async(args[0], args[1],
                    args.Length > 2 ? new PmiPackageParameters(args[2], args[3], args[4]) : null, none);
                return $"{result.Status} {result.SessionToken}";
            case "install":
                // ElementAtOrDefault makes the second argument optional, giving null when it is
                // missing.
                await services.PackageManagerController.RecordInstallAsync(args[0], args.ElementAtOrDefault(1));
                return "ok";
            case "uninstall":
                await services.PackageManagerController.RecordUninstallAsync(args[0]);
                return "ok";
            case "prepare-purchase":
                await services.BillingController.PreparePurchaseAsync(int.Parse(args[0]), none);
                return "ok";
            case "purchase":
                var request = new LaunchPurchaseRequest
                {
                    ItemId = args[1],
                    ItemType = int.Parse(args[2]),
                    OfferId = args[3],
                    SourcePid = int.Parse(args[4]),
                    SourceWindowHandle = long.Parse(args[5]),
                };
                // args[0] is the account id, and the referrer is always null. A value that does
                // not parse becomes a usage error.
                return (await services.BillingController.LaunchPurchaseAsync(request, args[0], null, none)).ToString();
            case "accounts":
                var accounts = await services.IdentityController.ListAccountsAsync(none);
                // Prints space-separated id=email pairs, or an empty line when there are no
                // accounts.
                return string.Join(" ", accounts.Select(account => $"{account.AccountId}={account.Email}"));
            case "add-account":
                // Turns the interop's callback pair into an awaitable task. The Try methods keep a
                // second callback from throwing, and a failure becomes an IdentityException that
                // is caught below.
                var added = new TaskCompletionSource<string>();
                services.IdentityInterop.AddExternalAccount(args[0], id => added.TrySetResult(id),
                    (code, message) => added.TrySetException(new IdentityException(code, message)));
                return await added.Task;
            case "remove-account":
                await services.IdentityController.RemoveAccountAsync(args[0], none);
                return "ok";
            case "token":
                // Every word after the account id is a scope, and with none the array is empty.
                return await services.IdentityController.GetAccessTokenAsync(args[0], args[1..], none);
            case "android-user":
                // The arguments are the e-mail, the account id and the device id, in that order.
                // Registering activates that e-mail's account scope.
                accountsModule.Register(args[0], args[1]);
                // Copies the current users and adds or replaces the entry keyed by the e-mail,
                // since the indexer in the initializer overwrites an existing key.
                var users = new Dictionary<string, AndroidUser>(androidUsersModule.GetCurrentState().AndroidUsers)
                {
                    [args[0]] = new AndroidUser { Email = args[0], DeviceId = ulong.Parse(args[2]) },
                };
                // Commits a whole new state rather than changing the read-only current one.
                androidUsersModule.Commit(new AndroidUsersState { AndroidUsers = users });
                return "ok";
            default:
                return $"unknown command: {command}";
        }
    }
    catch (GdsException e)
    {
        return $"error {e.ErrorCode}: {e.ErrorMessage}";
    }
    catch (IdentityException e)
    {
        return $"error {e.ErrorCode}: {e.ErrorMessage}";
    }
    catch (OperationCanceledException)
    {
        return "timeout";
    }
    catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is OverflowException)
    {
        // Only index and parse errors become usage errors. Any other exception propagates out of
        // RunAsync and the await in the read loop.
        return $"usage error: {e.Message}";
    }
}
