/*
 * A WPF window for sending debug IPC calls by hand and reporting each outcome and its timing in
 * one status text block. Each click handler checks its inputs, then starts an async method without
 * awaiting it. That method disables its button, times the call with a stopwatch, writes success or
 * the exception text to the status block, and enables the button again. The batch path builds a
 * list of IPC kinds from the check boxes and launches count calls of each kind at once. Each call
 * is mapped to a latency, with -1 meaning failure, and the results are grouped by kind to report
 * success and failure counts, the average and interpolated percentiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Google.Play.Games.Service.MibeRa;

using Google.Hpe.Utils;
using GameSession;
using Core;
using PcId;

public partial class GdsDebugWindow : Window
{
    private readonly GdsHealthMonitor _gdsHealthMonitor;
    private readonly IGdsPcIdModule _gdsPcIdModule;
    private readonly IGdsGameSessionController _gdsGameSessionController;


    /// <summary>
    /// All three collaborators are kept for the window's lifetime and shared by every single-call
    /// and batch handler.
    /// </summary>
    public GdsDebugWindow(
        GdsHealthMonitor gdsHealthMonitor,
        IGdsPcIdModule gdsPcIdModule,
        IGdsGameSessionController gdsGameSessionController)
    {
        InitializeComponent();

        _gdsHealthMonitor = Require.NotNull(gdsHealthMonitor);
        _gdsPcIdModule = Require.NotNull(gdsPcIdModule);
        _gdsGameSessionController = Require.NotNull(gdsGameSessionController);
    }

    private void SendHealthIpc(object sender, RoutedEventArgs e)
    {
        if (_gdsHealthMonitor is null)
        {
            StatusText.Text = "Health checks are not enabled. Please enable the phenotype flag.";
            return;
        }

        // The returned task is not awaited, so the click returns at once and the async method
        // reports its own result through StatusText.
        SendHealthIpcAsync();
    }

    private void SendPcIdIpc(object sender, RoutedEventArgs e)
    {
        if (_gdsPcIdModule == null)
        {
            StatusText.Text = "PcId retrieval is not enabled. Please enable the phenotype flag.";
            return;
        }

        SendPcIdIpcAsync();
    }

    private async Task SendHealthIpcAsync()
    {
        var sw = Stopwatch.StartNew();
        StatusText.Text = "Communicating...";
        // The button stays disabled until finally runs, so this call cannot be started again while
        // one is in flight; the other buttons stay enabled.
        SendHealthButton.IsEnabled = false;
        try
        {
            await _gdsHealthMonitor.DoHealthCheckAsync();
            StatusText.Text = $"Success. Duration: {sw.Elapsed}";
        }
        catch (Exception ex)
        {
            // Stopping here fixes the reported duration at the moment of failure; on success the
            // elapsed time is read while the stopwatch is still running, at the same instant.
            sw.Stop();
            StatusText.Text = $"Failure. Duration {sw.Elapsed}, {ex:full}";
        }
        finally
        {
            SendHealthButton.IsEnabled = true;
        }
    }

    private async Task SendPcIdIpcAsync()
    {
        var sw = Stopwatch.StartNew();
        StatusText.Text = "Communicating...";
        SendPcIdButton.IsEnabled = false;
        try
        {
            await _gdsPcIdModule.DoPcIdFetchAsync();
            StatusText.Text = $"Success. Duration: {sw.Elapsed}";
        }
        catch (Exception ex)
        {
            sw.Stop();
            StatusText.Text = $"Failure. Duration {sw.Elapsed}, {ex:full}";
        }
        finally
        {
            SendPcIdButton.IsEnabled = true;
        }
    }

    private void SetDefaultAccount(object sender, RoutedEventArgs e)
    {
        // The account id is read from the text box at click time and passed as a value, so later
        // edits do not affect this call.
        _ = SetDefaultAccountAsync(AccountIdTextBox.Text);
    }

    private async Task SetDefaultAccountAsync(string accountId)
    {
        var sw = Stopwatch.StartNew();
        StatusText.Text = "Communicating...";
        SetDefaultAccountButton.IsEnabled = false;
        try
        {
            await _gdsGameSessionController.SetDefaultAccountAsync(accountId, CancellationToken.None);
            StatusText.Text = $"Success. Duration: {sw.Elapsed}";
        }
        catch (Exception ex)
        {
            sw.Stop();
            StatusText.Text = $"Failure. Duration {sw.Elapsed}, {ex}";
        }
        // This runs after either branch, because the catch takes every exception.
        SetDefaultAccountButton.IsEnabled = true;
    }

    private void PrepareLaunch(object sender, RoutedEventArgs e)
    {
        _ = PrepareLaunchAsync(AccountIdTextBox.Text, PackageNameTextBox.Text);
    }

    private async Task PrepareLaunchAsync(string accountId, string packageName)
    {
        var sw = Stopwatch.StartNew();
        StatusText.Text = "Communicating...";
        PrepareLaunchButton.IsEnabled = false;
        try
        {
            var launchToken = await _gdsGameSessionController.PrepareLaunchAsync(
                accountId, packageName, CancellationToken.None);
            // The token returned by the session controller is shown in the status text.
            StatusText.Text = $"Success. Duration: {sw.Elapsed}. sessionToken {launchToken}";
        }
        catch (Exception ex)
        {
            sw.Stop();
            StatusText.Text = $"Failure. Duration {sw.Elapsed}, {ex}";
        }
        PrepareLaunchButton.IsEnabled = true;
    }

    private void SendMultipleIpcs(object sender, RoutedEventArgs e)
    {
        // Rejects text that is not a number, as well as zero and negatives; for example "0" or
        // "abc" stops here with a message.
        if (!int.TryParse(NumberOfIpcsTextBox.Text, out var count) || count <= 0)
        {
            StatusText.Text = "Please enter a valid positive number for IPC count.";
            return;
        }

        // Kinds are added in a fixed order, which also sets the order of the per-kind lines in the
        // report.
        var selectedIpcs = new List<IpcType>();
        if (HealthCheckCheckBox.IsChecked == true)
            selectedIpcs.Add(IpcType.HealthCheck);
        if (PcIdFetchCheckBox.IsChecked == true)
            selectedIpcs.Add(IpcType.PcIdFetch);
        if (SetDefaultAccountCheckBox.IsChecked == true)
            selectedIpcs.Add(IpcType.SetDefaultAccount);
        if (PrepareLaunchCheckBox.IsChecked == true)
            selectedIpcs.Add(IpcType.PrepareLaunch);

        if (!selectedIpcs.Any())
        {
            StatusText.Text = "Please select at least one IPC type.";
            return;
        }

        foreach (var ipcType in selectedIpcs)
        {
            // Only the two kinds tied to a possibly null collaborator are checked; the first
            // missing one stops the whole batch before any call is sent.
            if (ipcType == IpcType.HealthCheck && _gdsHealthMonitor is null)
            {
                StatusText.Text = "Health checks are not enabled. Please enable the phenotype flag.";
                return;
            }
            if (ipcType == IpcType.PcIdFetch && _gdsPcIdModule == null)
            {
                StatusText.Text = "PcId retrieval is not enabled. Please enable the phenotype flag.";
                return;
            }
        }

        _ = SendMultipleIpcsAsync(count, selectedIpcs);
    }

    private async Task SendMultipleIpcsAsync(int count, List<IpcType> ipcTypes)
    {
        var sb = new StringBuilder();
        SendMultipleIpcsButton.IsEnabled = false;

        // One task per call: with 2 kinds checked and count 5 this list holds 10 tasks, 5 of each
        // kind, each started as it is added.
        var allTasks = new List<Task<(IpcType Type, long LatencyMs)>>();
        foreach (var ipcType in ipcTypes)
        {
            for (var i = 0; i < count; ++i)
            {
                allTasks.Add(RunIpcAndGetLatencyAsyncWrapper(ipcType));
            }
        }

        sb.AppendLine($"Sending {allTasks.Count} IPCs concurrently...");
        StatusText.Text = sb.ToString();
        // The stopwatch starts only after every call has been launched, so the total covers the
        // wait for all of them to finish.
        var sw = Stopwatch.StartNew();

        (IpcType Type, long LatencyMs)[] results;
        try
        {
            results = await Task.WhenAll(allTasks);
        }
        catch (Exception ex)
        {
            sb.AppendLine($"Failure during multiple IPCs. Duration {sw.Elapsed}, {ex:full}");
            StatusText.Text = sb.ToString();
            SendMultipleIpcsButton.IsEnabled = true;
            return;
        }
        sw.Stop();

        foreach (var ipcType in ipcTypes)
        {
            // Failed calls come back as -1 and are dropped here, so successCount counts only
            // non-negative latencies and failureCount is count minus that; for example count 5
            // with one -1 gives 4 successes and 1 failure.
            var latencies = results.Where(r => r.Type == ipcType).Select(r => r.LatencyMs).ToArray()
                .Where(l => l >= 0).ToArray();
            var successCount = latencies.Length;
            var failureCount = count - successCount;

            if (successCount > 0)
            {
                // Percentile needs ascending input, and the same sorted array is printed in the
                // report.
                Array.Sort(latencies);
                var average = latencies.Average();
                var p50 = Percentile(latencies, 0.5);
                var p90 = Percentile(latencies, 0.9);
                var p99 = Percentile(latencies, 0.99);
                sb.AppendLine($"{ipcType}: {successCount} successes and {failureCount} failures." +
                              $" Latencies (ms): avg={average:F2}, p50={p50:F2}, p90={p90:F2}, p99={p99:F2}" +
                              $"\n{ipcType} latencies array: [{string.Join(",", latencies)}]");
            }
            else
            {
                sb.AppendLine($"{ipcType}: {successCount} successes and {failureCount} failures.");
            }
        }
        sb.AppendLine($"Total duration for {allTasks.Count} IPCs: {sw.Elapsed}");
        StatusText.Text = sb.ToString();
        SendMultipleIpcsButton.IsEnabled = true;
    }

    /// <summary>
    /// Pairs each latency with its kind so the results of one mixed WhenAll can be split back out
    /// per kind.
    /// </summary>
    private async Task<(IpcType Type, long LatencyMs)> RunIpcAndGetLatencyAsyncWrapper(IpcType ipcType)
    {
        var latencyMs = await RunIpcAndGetLatencyAsync(ipcType);
        return (ipcType, latencyMs);
    }

    private enum IpcType
    {
        HealthCheck,
        PcIdFetch,
        SetDefaultAccount,
        PrepareLaunch,
    }

    /// <summary>
    /// Times one call. The text boxes are read when the call starts, so every call in a batch uses
    /// the values current at launch. Any exception becomes -1 instead of propagating, so one failed
    /// call does not fault Task.WhenAll or hide the other results.
    /// </summary>
    private async Task<long> RunIpcAndGetLatencyAsync(IpcType ipcType)
    {
        var individualSw = Stopwatch.StartNew();
        try
        {
            switch (ipcType)
            {
                case IpcType.HealthCheck:
                    await _gdsHealthMonitor.DoHealthCheckAsync();
                    break;
                case IpcType.PcIdFetch:
                    await _gdsPcIdModule.DoPcIdFetchAsync();
                    break;
                case IpcType.SetDefaultAccount:
                    await _gdsGameSessionController.SetDefaultAccountAsync(AccountIdTextBox.Text, CancellationToken.None);
                    break;
                case IpcType.PrepareLaunch:
                    await _gdsGameSessionController.PrepareLaunchAsync(AccountIdTextBox.Text, PackageNameTextBox.Text, CancellationToken.None);
                    break;
            }
            individualSw.Stop();
            return individualSw.ElapsedMilliseconds;
        }
        catch
        {
            return -1;
        }
    }

    /// <summary>
    /// Linear interpolation between the two nearest ranks: for [10,20,30,40,50] and 0.9 the index
    /// is 3.6, so the result is 40 + 0.6 × (50 − 40) = 46; 0.5 gives index 2 and exactly 30.
    /// </summary>
    private double Percentile(long[] sortedValues, double percentile)
    {
        var arrayLength = sortedValues.Length;
        if (arrayLength == 0) return 0d;
        var index = percentile * (arrayLength - 1);
        var wholeIndex = (int)index;
        var fractionalPart = index - wholeIndex;
        // At the last element, as with a single value or percentile 1.0, there is no right
        // neighbour, so that element is returned as is.
        if (wholeIndex + 1 < arrayLength)
        {
            return sortedValues[wholeIndex] + fractionalPart * (sortedValues[wholeIndex + 1] - sortedValues[wholeIndex]);
        }
        return sortedValues[wholeIndex];
    }
}
