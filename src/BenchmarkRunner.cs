/*
 * Runs hardware benchmarks for CPU integer, float and hash work, RAM, disk, and GPU graphics and
 * compute, all behind a MahApps progress dialog. Each score and log message is kept in a private
 * field and read through a public getter. RunBenchmarksAsync runs the whole suite in order and
 * checks for cancellation between stages, then builds a Result from this runner, opens it as a new
 * selected tab and stores it in the view model's data store. RunBenchmarkAsync<T> runs only the
 * category picked by T and shows a score dialog instead. Both begin with PrepareAsync, which
 * creates the progress controller that UpdateProgress, the cancellation checks and
 * CloseProgressAsync all use afterwards.
 */
using MahApps.Metro.Controls.Dialogs;
using Renvato.Model;
using Renvato.Windows;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Holds the outcome of one run at a time. A new run replaces the run id but overwrites only the
/// scores its own tests produce, so values from earlier runs stay readable for categories that were
/// not rerun.
/// </summary>
public sealed class BenchmarkRunner
{
    /// <summary>
    /// New GUID string for each run, set by PrepareAsync and passed to every test constructor.
    /// </summary>
    private string _RunId;
    /// <summary>
    /// The integer and float scores may end up as a scaled single-thread result rather than the
    /// multi-thread one; see the checks in the run methods.
    /// </summary>
    private ulong _IntegerScore;
    private ulong _FloatScore;
    private ulong _HashScore;
    private ulong _Hash2Score;
    private ulong _MemoryScore;
    private ulong _GraphicsScore;
    /// <summary>
    /// The log fields are written only by RunBenchmarksAsync. RunBenchmarkAsync&lt;T&gt; leaves
    /// them as they were.
    /// </summary>
    private string _WriteLog;
    private string _IntegerLog;
    private string _FloatLog;
    private string _HashLog;
    private string _Hash2Log;
    private string _GraphicsLog;
    private string _MemoryLog;

    private readonly MainWindowViewModel _MainWindowViewModel;
    private readonly IDialogCoordinator _DialogCoordinator;

    /// <summary>
    /// Null until the first PrepareAsync. UpdateProgress, the IsCanceled checks and
    /// CloseProgressAsync all dereference it, so they must only run after ShowProgressDialogAsync.
    /// </summary>
    private ProgressDialogController _progressDialogController;

    /// <summary>
    /// Maps each test class to a case number in RunBenchmarkAsync&lt;T&gt;. A type missing from it
    /// makes the indexer throw KeyNotFoundException, which that method's catch reports.
    /// </summary>
    private readonly Dictionary<Type, int> _Types;
    /// <summary>
    /// Last ProbeResult, overwritten by every test. Its value and message must be copied out before
    /// the next test starts.
    /// </summary>
    private ProbeResult _TestResult;

    public BenchmarkRunner(MainWindowViewModel main_window_view, IDialogCoordinator dialog_coordinator)
    {
        _MainWindowViewModel = main_window_view;
        _DialogCoordinator = dialog_coordinator;
        _Types = new Dictionary<Type, int>
        {
            {
                typeof(CpuTests),
                0
            },
            {
                typeof(RamTests),
                1
            },
            {
                typeof(GpuTests),
                2
            },
            {
                typeof(DiskTests),
                3
            }
        };
    }

    public string GetRunId()
    {
        return _RunId;
    }

    private void SetRunId(string value)
    {
        _RunId = value;
    }

    public ulong GetIntegerScore()
    {
        return _IntegerScore;
    }

    private void SetIntegerScore(ulong value)
    {
        _IntegerScore = value;
    }

    public ulong GetFloatScore()
    {
        return _FloatScore;
    }

    private void SetFloatScore(ulong value)
    {
        _FloatScore = value;
    }

    public ulong GetHashScore()
    {
        return _HashScore;
    }

    private void SetHashScore(ulong value)
    {
        _HashScore = value;
    }

    public ulong GetHash2Score()
    {
        return _Hash2Score;
    }

    private void SetHash2Score(ulong value)
    {
        _Hash2Score = value;
    }

    public ulong GetMemoryScore()
    {
        return _MemoryScore;
    }

    private void SetMemoryScore(ulong value)
    {
        _MemoryScore = value;
    }

    public ulong GetGraphicsScore()
    {
        return _GraphicsScore;
    }

    private void SetGraphicsScore(ulong value)
    {
        _GraphicsScore = value;
    }

    /// <summary>
    /// Set only by the GPU compute test; the quick suite sets it to zero.
    /// </summary>
    public ulong ComputeResult { get; private set; }

    /// <summary>
    /// WriteResult and ReadResult come from the disk test's value and readValue respectively.
    /// </summary>
    public ulong WriteResult { get; private set; }

    public ulong ReadResult { get; private set; }

    public string GetWriteLog()
    {
        return _WriteLog;
    }

    private void SetWriteLog(string value)
    {
        _WriteLog = value;
    }

    public string GetIntegerLog()
    {
        return _IntegerLog;
    }

    private void SetIntegerLog(string value)
    {
        _IntegerLog = value;
    }

    public string GetFloatLog()
    {
        return _FloatLog;
    }

    private void SetFloatLog(string value)
    {
        _FloatLog = value;
    }

    public string GetHashLog()
    {
        return _HashLog;
    }

    private void SetHashLog(string value)
    {
        _HashLog = value;
    }

    public string GetHash2Log()
    {
        return _Hash2Log;
    }

    private void SetHash2Log(string value)
    {
        _Hash2Log = value;
    }

    public string GetGraphicsLog()
    {
        return _GraphicsLog;
    }

    private void SetGraphicsLog(string value)
    {
        _GraphicsLog = value;
    }

    public string GetMemoryLog()
    {
        return _MemoryLog;
    }

    private void SetMemoryLog(string value)
    {
        _MemoryLog = value;
    }

    #region asyncTasks
    /// <summary>
    /// is_full adds the two GPU stages at the end. PrepareAsync sits outside the try, so any
    /// exception it throws reaches the caller instead of the message box.
    /// </summary>
    public async Task RunBenchmarksAsync(bool is_full)
    {
        await PrepareAsync(true);

        // Only a warning: a busy CPU shows a dialog, but the run continues either way.
        await CheckCpuUsageAsync();

        try
        {
            int steps;
            int seconds;

            // seconds is the time estimate shown at the first stage, and later stages subtract
            // fixed offsets. A full run shows 105, 85, 75, 60 and 45, then a fixed 5 for compute.
            // A quick run shows 65, 45, 35 and 20. Integer and float both report step 1.
            if (is_full)
            {
                steps = 6;
                seconds = 105;
            }
            else
            {
                steps = 4;
                seconds = 65;
            }

            var integer_test = new CpuTests.IntegerTest(GetRunId(), SystemInfo.GetProcessorCount());
            UpdateProgress(integer_test.headerText, CpuTests.titleText, seconds, 1, steps);
            _TestResult = await integer_test.RunAsync();
            SetIntegerScore(_TestResult.value);
            SetIntegerLog(_TestResult.message);

            // Reruns the test on one thread. If the multi-thread score per processor is below 80%
            // of the single-thread score, the scaled single-thread result replaces it. Example: 8
            // processors and a multi score of 4000 give 500 per core; a single-thread score of
            // 1000 gives a threshold of 800, so the score becomes 8000 and its log is replaced.
            _TestResult = await new CpuTests.IntegerTest(GetRunId(), 1).RunAsync();
            if ((double)GetIntegerScore() / SystemInfo.GetProcessorCount() < _TestResult.value * 0.8)
            {
                SetIntegerScore(_TestResult.value * (ulong)SystemInfo.GetProcessorCount());
                SetIntegerLog(_TestResult.message);
            }

            // Cancellation is checked only between stages, so a test that is already running
            // finishes first. CloseProgressAsync(true) shows the cancel message and restores
            // AirspaceShow before the early return.
            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            var float_test = new CpuTests.FloatTest(GetRunId(), SystemInfo.GetProcessorCount());
            UpdateProgress(float_test.headerText, CpuTests.titleText, seconds, 1, steps);
            _TestResult = await float_test.RunAsync();
            SetFloatScore(_TestResult.value);
            SetFloatLog(_TestResult.message);

            _TestResult = await new CpuTests.FloatTest(GetRunId(), 1).RunAsync();
            if ((double)GetFloatScore() / SystemInfo.GetProcessorCount() < _TestResult.value * 0.8)
            {
                SetFloatScore(_TestResult.value * (ulong)SystemInfo.GetProcessorCount());
                SetFloatLog(_TestResult.message);
            }

            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            var hash_test = new CpuTests.HashTest(GetRunId());
            UpdateProgress(hash_test.headerText, CpuTests.titleText, seconds - 20, 2, steps);
            _TestResult = await hash_test.RunAsync();
            SetHashScore(_TestResult.value);
            SetHashLog(_TestResult.message);

            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            var hash2_test = new CpuTests.Hash2Test(GetRunId());
            UpdateProgress(hash2_test.headerText, CpuTests.titleText, seconds - 20, 2, steps);
            _TestResult = await hash2_test.RunAsync();
            SetHash2Score(_TestResult.value);
            SetHash2Log(_TestResult.message);

            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            var memory_test = new RamTests.MemoryTest(GetRunId());
            UpdateProgress(memory_test.headerText, RamTests.titleText, seconds - 30, 3, steps);
            _TestResult = await memory_test.RunAsync();
            SetMemoryScore(_TestResult.value);
            SetMemoryLog(_TestResult.message);

            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            // Here the run id is passed as the disk test's argument, while RunBenchmarkAsync<T>
            // passes the caller's argument.
            var disk_test = new DiskTests.DiskTest(GetRunId());
            UpdateProgress(disk_test.headerText, DiskTests.titleText, seconds - 45, 4, steps);
            _TestResult = await disk_test.RunAsync(GetRunId());
            WriteResult = _TestResult.value;
            ReadResult = _TestResult.readValue;
            SetWriteLog(_TestResult.message);

            if (_progressDialogController.IsCanceled)
            {
                await CloseProgressAsync(true);
                return;
            }

            // No cancellation check separates the graphics and compute stages. The quick suite
            // sets both GPU values to zero so the Result does not pick up numbers from an earlier
            // GPU run.
            if (is_full)
            {
                var graphics_test = new GpuTests.GraphicsTest(GetRunId());
                UpdateProgress(graphics_test.headerText, GpuTests.titleText, seconds - 60, 5, steps);
                _TestResult = await graphics_test.RunAsync();
                SetGraphicsScore(_TestResult.value);
                SetGraphicsLog(_TestResult.message);

                var compute_test = new GpuTests.ComputeTest(GetRunId());
                UpdateProgress(compute_test.headerText, GpuTests.titleText, 5, 6, steps);
                _TestResult = await compute_test.RunAsync();
                ComputeResult = _TestResult.value;
            }
            else
            {
                SetGraphicsScore(0);
                ComputeResult = 0;
            }

            // The dialog closes before the Result is built. Result is given this runner only after
            // every score, log and result above has been set.
            await CloseProgressAsync(false);

            Result result = new Result(this);

            var resultItem = new ResultItem()
            {
                Header = result.Name,
                Result = result,
                ResultHTML = result.HTML()
            };

            // The new tab is added and selected, then the result is inserted or updated in the
            // data store.
            this._MainWindowViewModel.Tabs.Add(resultItem);
            this._MainWindowViewModel.SelectedTabItem = resultItem;

            this._MainWindowViewModel.DataStore.InsertOrUpdateResult(result);
        }
        catch (Exception e)
        {
            // An exception from any test or from building the result closes the dialog and shows
            // the message together with the inner exception. In that case nothing is added to the
            // tabs or the store.
            await CloseProgressAsync(false);
            MessageBox.Show(StringDecoder.GetString(1563749124) + e.Message + StringDecoder.GetString(1563739876) + e.InnerException);
        }

        // Reached after success or error. The cancel paths return earlier and rely on
        // CloseProgressAsync(true) to do this instead.
        _MainWindowViewModel.AirspaceShow = true;
    }

    /// <summary>
    /// T selects the category, and only the disk case uses argument. That argument's first two
    /// characters are taken as the volume name. The dialog cannot be cancelled, no log fields are
    /// updated, and the result goes to a message dialog instead of a tab.
    /// </summary>
    public async Task RunBenchmarkAsync<T>(object argument)
    {
        await PrepareAsync(false);

        try
        {
            // An unmapped T throws here, inside the try, so it is reported through the catch
            // below.
            switch (_Types[typeof(T)])
            {
                case 0:
                    var integer_test = new CpuTests.IntegerTest(GetRunId(), SystemInfo.GetProcessorCount());
                    UpdateProgress(integer_test.headerText, CpuTests.titleText, 30, 1, 2);
                    _TestResult = await integer_test.RunAsync();
                    SetIntegerScore(_TestResult.value);

                    // Same rule as the full suite: when the multi-thread score per processor falls
                    // below 80% of the single-thread score, the single-thread score is scaled up
                    // by the processor count.
                    _TestResult = await new CpuTests.IntegerTest(GetRunId(), 1).RunAsync();
                    if ((double)GetIntegerScore() / SystemInfo.GetProcessorCount() < _TestResult.value * 0.8)
                    {
                        SetIntegerScore(_TestResult.value * (ulong)SystemInfo.GetProcessorCount());
                    }

                    var float_test = new CpuTests.FloatTest(GetRunId(), SystemInfo.GetProcessorCount());
                    UpdateProgress(float_test.headerText, CpuTests.titleText, 30, 1, 2);
                    _TestResult = await float_test.RunAsync();
                    SetFloatScore(_TestResult.value);

                    _TestResult = await new CpuTests.FloatTest(GetRunId(), 1).RunAsync();
                    if ((double)GetFloatScore() / SystemInfo.GetProcessorCount() < _TestResult.value * 0.8)
                    {
                        SetFloatScore(_TestResult.value * (ulong)SystemInfo.GetProcessorCount());
                    }

                    var hash_test = new CpuTests.HashTest(GetRunId());
                    UpdateProgress(hash_test.headerText, CpuTests.titleText, 10, 2, 2);
                    _TestResult = await hash_test.RunAsync();
                    SetHashScore(_TestResult.value);

                    await CloseProgressAsync(false);

                    // The three CPU scores are combined into one score by ValueLookup.CpuScore,
                    // and the CPU name is shown with it.
                    await ShowResultAsync(CpuTests.titleText, ValueLookup.CpuScore(GetIntegerScore(), GetFloatScore(), GetHashScore()), SystemInfo.CpuName);
                    break;
                case 1:
                    var memory_test = new RamTests.MemoryTest(GetRunId());
                    UpdateProgress(memory_test.headerText, RamTests.titleText, 30, 1, 1);
                    _TestResult = await memory_test.RunAsync();
                    SetMemoryScore(_TestResult.value);

                    await CloseProgressAsync(false);

                    await ShowResultAsync(RamTests.titleText, ValueLookup.RamScore(GetMemoryScore(), SystemInfo.RamSize), string.Format(StringDecoder.GetString(1563749270), GetMemoryScore(), SystemInfo.GetRamDisplay()));
                    break;
                case 2:
                    var graphics_test = new GpuTests.GraphicsTest(GetRunId());
                    UpdateProgress(graphics_test.headerText, GpuTests.titleText, 30, 1, 2);
                    _TestResult = await graphics_test.RunAsync();
                    SetGraphicsScore(_TestResult.value);

                    var compute_test = new GpuTests.ComputeTest(GetRunId());
                    UpdateProgress(compute_test.headerText, GpuTests.titleText, 5, 2, 2);
                    _TestResult = await compute_test.RunAsync();
                    ComputeResult = _TestResult.value;

                    await CloseProgressAsync(false);

                    await ShowResultAsync(GpuTests.titleText, ValueLookup.GpuScore(GetGraphicsScore(), ComputeResult), string.Format(StringDecoder.GetString(1563749251), GetGraphicsScore(), ComputeResult, SystemInfo.GetGpuName()));
                    break;
                case 3:
                    var disk_test = new DiskTests.DiskTest(GetRunId());
                    UpdateProgress(disk_test.headerText, DiskTests.titleText, 15, 1, 1);
                    // When argument is null, the test receives null.
                    _TestResult = await disk_test.RunAsync(argument?.ToString());
                    WriteResult = _TestResult.value;
                    ReadResult = _TestResult.readValue;

                    await CloseProgressAsync(false);

                    // This runs after the dialog has closed, so an exception here, such as from a
                    // string shorter than two characters, leads the catch to call
                    // CloseProgressAsync a second time. The try around CloseAsync absorbs any
                    // failure from that second close.
                    string drive_name = SystemInfo.GetDiskDriveForVolume(argument?.ToString().Substring(0, 2))[StringDecoder.GetString(1563752980)].ToString().Trim();

                    await ShowResultAsync(DiskTests.titleText, ValueLookup.DiskScore(WriteResult, ReadResult), string.Format(StringDecoder.GetString(1563749325), drive_name, WriteResult, ReadResult));
                    break;
            }
        }
        catch (Exception e)
        {
            await CloseProgressAsync(false);
            MessageBox.Show(StringDecoder.GetString(1563749124) + e.Message + StringDecoder.GetString(1563739876) + e.InnerException);
        }

        _MainWindowViewModel.AirspaceShow = true;
    }

    /// <summary>
    /// Hides the airspace content while the dialog is up. The cancelable form passes settings
    /// carrying the negative button text from resources; the other form passes no settings. The
    /// tests report no fraction, so progress stays indeterminate.
    /// </summary>
    private async Task ShowProgressDialogAsync(bool is_cancelable)
    {
        var negative_button = (string)Application.Current.FindResource(StringDecoder.GetString(1563749481));

        var settings = new MetroDialogSettings
        {
            NegativeButtonText = negative_button,
        };

        _MainWindowViewModel.AirspaceShow = false;

        if (is_cancelable)
        {
            _progressDialogController = await _DialogCoordinator.ShowProgressAsync(_MainWindowViewModel, string.Empty, string.Empty, true, settings);
        }
        else
        {
            _progressDialogController = await _DialogCoordinator.ShowProgressAsync(_MainWindowViewModel, string.Empty, string.Empty, false, null);
        }

        _progressDialogController.SetIndeterminate();
    }

    /// <summary>
    /// Gives each run a fresh id and sets the taskbar to indeterminate before the dialog opens.
    /// </summary>
    private async Task PrepareAsync(bool is_cancelable)
    {
        SetRunId(Guid.NewGuid().ToString());
        _MainWindowViewModel.MainWindow.TaskBarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

        await ShowProgressDialogAsync(is_cancelable);
    }

    /// <summary>
    /// Resets the taskbar, then closes the dialog, logging any failure to the console instead of
    /// rethrowing it. With show_message true, used on cancel, it shows a message and restores
    /// AirspaceShow. With false, restoring AirspaceShow is left to the caller.
    /// </summary>
    private async Task CloseProgressAsync(bool show_message)
    {
        _MainWindowViewModel.MainWindow.TaskBarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;

        try
        {
            await _progressDialogController.CloseAsync();
        }
        catch
        {
            Console.WriteLine(StringDecoder.GetString(1563749005));
        }

        if (show_message)
        {
            await _MainWindowViewModel.DialogCoordinator.ShowMessageAsync(_MainWindowViewModel, (string)Application.Current.FindResource(StringDecoder.GetString(1563749099)), string.Empty, MessageDialogStyle.Affirmative, null);
            _MainWindowViewModel.AirspaceShow = true;
        }
    }

    /// <summary>
    /// Below 60, seconds is shown as is with the default unit resource. From 60 up it is converted
    /// to whole minutes, rounded down, with separate unit resources for exactly one and for more.
    /// Example: 105 gives 1 with the singular unit, 125 gives 2 with the plural unit, and 45 stays
    /// 45.
    /// </summary>
    private void UpdateProgress(string benchmark_name, string category, int seconds, int step, int steps)
    {
        int remaining = seconds;
        string unit = (string)Application.Current.FindResource(StringDecoder.GetString(1563749464));

        if (seconds >= 60)
        {
            remaining = (int)Math.Floor(seconds / 60d);

            if (remaining == 1)
            {
                unit = (string)Application.Current.FindResource(StringDecoder.GetString(1563749450));
            }
            else
            {
                unit = (string)Application.Current.FindResource(StringDecoder.GetString(1563749563));
            }
        }

        // The title combines a resource prefix, the test's header text and the category name.
        _progressDialogController.SetTitle(string.Format(StringDecoder.GetString(1563749541), (string)Application.Current.FindResource(StringDecoder.GetString(1563749521)), benchmark_name, category));

        string step_text = string.Format(StringDecoder.GetString(1563749507), (string)Application.Current.FindResource(StringDecoder.GetString(1563749608)), step, steps);
        string time_text = string.Format((string)Application.Current.FindResource(StringDecoder.GetString(1563749603)), remaining, unit);

        // The message joins the step counter, such as step 1 of 6, with the time estimate.
        _progressDialogController.SetMessage(string.Format(StringDecoder.GetString(1563749583), step_text, time_text));
    }

    /// <summary>
    /// The score goes into the dialog heading next to the formatted result text, while the title
    /// argument is passed as the dialog's message body.
    /// </summary>
    private async Task ShowResultAsync(
        string benchmark_name,
        int score,
        string title)
    {
        var result_dialog_settings = new MetroDialogSettings
        {
            AffirmativeButtonText = (string)Application.Current.FindResource(StringDecoder.GetString(1563749393))
        };

        var result_text = string.Format((string)Application.Current.FindResource(StringDecoder.GetString(1563749386)), benchmark_name);

        await _DialogCoordinator.ShowMessageAsync(_MainWindowViewModel, string.Format(StringDecoder.GetString(1563749498), result_text, score), title, MessageDialogStyle.Affirmative, result_dialog_settings);
    }

    /// <summary>
    /// Shows the wait cursor while usage is measured. Usage of 50 or more triggers a warning dialog
    /// that only needs acknowledging.
    /// </summary>
    private async Task CheckCpuUsageAsync()
    {
        try
        {
            Application.Current.MainWindow.Cursor = Cursors.Wait;

            float usage = await SystemInfo.MeasureCpuUsageAsync();

            Application.Current.MainWindow.Cursor = Cursors.Arrow;

            if (usage >= 50f)
            {
                await _DialogCoordinator.ShowMessageAsync(_MainWindowViewModel, (string)Application.Current.FindResource(StringDecoder.GetString(1563749078)), (string)Application.Current.FindResource(StringDecoder.GetString(1563749058)), MessageDialogStyle.Affirmative, null);
            }
        }
        catch (Exception e)
        {
            // The cursor is restored here too, so a failed measurement does not leave the wait
            // cursor showing. The error is logged and the run goes on.
            Application.Current.MainWindow.Cursor = Cursors.Arrow;
            Console.WriteLine(StringDecoder.GetString(1563749162) + e.Message);
        }
    }
    #endregion
}
