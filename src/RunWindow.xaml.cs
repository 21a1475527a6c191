/*
 * Runs benchmark sessions and reports them through a MahApps progress dialog, the taskbar progress
 * state and the view model. Every session starts with _StartSession, which creates a fresh result
 * record and opens the dialog. Tests then run one after another, and each return is copied into
 * that shared record. Finally the dialog closes through _CloseDialog. A full run saves the record
 * as a new result tab and a stored record, while a single-group run only shows a score message.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using MahApps.Metro.Controls.Dialogs;
using Renvato.Common.Info;
using Renvato.Common.Model;
using Renvato.Common.Tests;
using Renvato.Common.Tests.CpuTests;
using Renvato.Common.Tests.DiskTests;
using Renvato.Common.Tests.GpuTests;
using Renvato.Common.Tests.RamTests;
using RalviRa.Windows;

/// <summary>
/// One instance holds the state of one session at a time, because _UserResult, _TestReturn and the
/// dialog controller are replaced whenever a session starts.
/// </summary>
public sealed class BenchmarkRunner
{
    /// <summary>
    /// RunTestAsync switches on these values to pick which test group to run alone.
    /// </summary>
    public enum TestKind
    {
        Cpu = 0,
        Graphics = 1,
        Memory = 2,
        Disk = 3
    }

    private readonly MainWindowViewModel _MainWindowViewModel;
    private readonly IDialogCoordinator _Coordinator;
    /// <summary>
    /// Assigned in _ShowProgressDialog, so _PopulateDialogTexts and _CloseDialog can only work
    /// after _StartSession has run.
    /// </summary>
    private ProgressDialogController _ProgressDialogController;
    /// <summary>
    /// Overwritten by every Run call, so each value must be copied into _UserResult before the next
    /// test starts.
    /// </summary>
    private TestReturn _TestReturn;
    /// <summary>
    /// Replaced in every session, and its TestGuid is passed to every test of that session.
    /// </summary>
    private LocalTestResults _UserResult;

    public BenchmarkRunner(MainWindowViewModel MainWindowViewModel, IDialogCoordinator dialogCoordinator)
    {
        _MainWindowViewModel = MainWindowViewModel;
        _Coordinator = dialogCoordinator;
    }

    /// <summary>
    /// A full run adds graphics and compute. A cancel between groups shows the cancel message and
    /// saves nothing, and any exception is reported in a message box.
    /// </summary>
    public async Task RunAllTestsAsync(bool fullRun)
    {
        // The load check runs after the session has started, so a busy-processor warning appears
        // while the progress dialog is already open.
        await _StartSession(true).ConfigureAwait(true);
        await BeginBench().ConfigureAwait(true);

        try
        {
            int benchCount;
            int delayTime;

            // benchCount is the step total shown as "n/total". delayTime is a time estimate in
            // seconds, and later tests subtract an offset from it. For a full run: hash 85, RAM
            // 75, disk 60 (shown as 1 minute), graphics 45.
            if (fullRun)
            {
                benchCount = 6;
                delayTime = 105;
            }
            else
            {
                benchCount = 4;
                delayTime = 65;
            }

            // Runs the test on all cores first and then on one core. If the per-core share of the
            // multi-core score is below 80% of the single-core score, the single-core score times
            // the core count replaces it. Example with 8 cores: 4000/8 = 500 < 1000*.8 = 800, so
            // the result becomes 8000.
            var test = new IntTest(_UserResult.TestGuid, SystemInfo.CpuProcessorCount);
            _PopulateDialogTexts(test.Name, test.GroupName, delayTime, 1, benchCount);
            _TestReturn = await test.Run().ConfigureAwait(true);
            _UserResult.IntResult = _TestReturn.Return1;
            _UserResult.IntHmac = _TestReturn.Hmac;
            _TestReturn = await new IntTest(_UserResult.TestGuid, 1).Run().ConfigureAwait(true);
            if ((double)_UserResult.IntResult / SystemInfo.CpuProcessorCount < _TestReturn.Return1 * .8)
            {
                // The Hmac is replaced together with the result, so the stored pair always comes
                // from the same run.
                _UserResult.IntResult = _TestReturn.Return1 * (ulong)SystemInfo.CpuProcessorCount;
                _UserResult.IntHmac = _TestReturn.Hmac;
            }

            // Cancellation is only checked after a test's Run has finished. _CloseDialog(true)
            // shows the cancel message and restores AirspaceShow before the early return.
            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }

            var test1 = new FloatTest(_UserResult.TestGuid, SystemInfo.CpuProcessorCount);
            _PopulateDialogTexts(test1.Name, test1.GroupName, delayTime, 1, benchCount);
            _TestReturn = await test1.Run().ConfigureAwait(true);
            _UserResult.FloatResult = _TestReturn.Return1;
            _UserResult.FloatHmac = _TestReturn.Hmac;
            _TestReturn = await new FloatTest(_UserResult.TestGuid, 1).Run().ConfigureAwait(true);
            if ((double)_UserResult.FloatResult / SystemInfo.CpuProcessorCount < _TestReturn.Return1 * .8)
            {
                _UserResult.FloatResult = _TestReturn.Return1 * (ulong)SystemInfo.CpuProcessorCount;
                _UserResult.FloatHmac = _TestReturn.Hmac;
            }

            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }

            var test2 = new HashTest(_UserResult.TestGuid);
            // Step numbers group the tests: int and float are both step 1, both hash tests step 2,
            // RAM 3, disk 4, graphics 5 and compute 6.
            _PopulateDialogTexts(test2.Name, test2.GroupName, delayTime - 20, 2, benchCount);
            _TestReturn = await test2.Run().ConfigureAwait(true);
            _UserResult.HashResult = _TestReturn.Return1;
            _UserResult.HashHmac = _TestReturn.Hmac;

            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }

            var test3 = new Hash2Test(_UserResult.TestGuid);
            _PopulateDialogTexts(test3.Name, test3.GroupName, delayTime - 20, 2, benchCount);
            _TestReturn = await test3.Run().ConfigureAwait(true);
            _UserResult.Hash2Result = _TestReturn.Return1;
            _UserResult.Hash2Hmac = _TestReturn.Hmac;

            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }

            var test4 = new RamSpeedTest(_UserResult.TestGuid);
            _PopulateDialogTexts(test4.Name, test4.GroupName, delayTime - 30, 3, benchCount);
            _TestReturn = await test4.Run().ConfigureAwait(true);
            _UserResult.RamResult = _TestReturn.Return1;
            _UserResult.RamHmac = _TestReturn.Hmac;

            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }

            // The full run passes an empty string here, where the disk-only run passes the
            // caller's argument.
            var test5 = new ReadWriteTest(_UserResult.TestGuid, string.Empty);
            _PopulateDialogTexts(test5.Name, test5.GroupName, delayTime - 45, 4, benchCount);

            _TestReturn = await test5.Run().ConfigureAwait(true);
            _UserResult.WriteResult = _TestReturn.Return1;
            _UserResult.ReadResult = _TestReturn.Return2;
            _UserResult.ReadWriteHmac = _TestReturn.Hmac;

            if (_ProgressDialogController.IsCanceled)
            {
                await _CloseDialog(true).ConfigureAwait(true);
                return;
            }


            if (fullRun)
            {
                // The test gets the primary screen size from SystemParameters, which WPF reports
                // in device-independent units.
                var test6 = new GraphicsTest(_UserResult.TestGuid, System.Windows.SystemParameters.PrimaryScreenWidth, System.Windows.SystemParameters.PrimaryScreenHeight);
                _PopulateDialogTexts(test6.Name, test6.GroupName, delayTime - 60, 5, benchCount);
                _TestReturn = await test6.Run().ConfigureAwait(true);
                _UserResult.GraphicsResult = _TestReturn.Return1;
                _UserResult.GraphicsHmac = _TestReturn.Hmac;

                var test7 = new ComputeTest(_UserResult.TestGuid);
                // Compute uses a fixed estimate of 5 seconds instead of one derived from
                // delayTime.
                _PopulateDialogTexts(test7.Name, test7.GroupName, 5, 6, benchCount);
                _TestReturn = await test7.Run().ConfigureAwait(true);
                _UserResult.ComputeResult = _TestReturn.Return1;
            }
            else
            {
                // A quick run stores zeros, so the saved record still has defined graphics and
                // compute values.
                _UserResult.GraphicsResult = 0;
                _UserResult.ComputeResult = 0;
            }

            // No cancel message is shown here, because the run completed.
            await _CloseDialog(false).ConfigureAwait(true);

            // The record is wrapped in a Result, shown as a new selected tab and then inserted
            // into the data store. If the insert throws, the tab stays and the catch reports the
            // error.
            var result = new Result(_UserResult);
            var resultItem = new ResultItem { Header = result.Name, Result = result, ResultHTML = result.HTML() };
            _MainWindowViewModel.Tabs.Add(resultItem);
            _MainWindowViewModel.SelectedTabItem = resultItem;
            _MainWindowViewModel.DataStore.InsertRecord(result);
        }
        catch (Exception ex)
        {
            // Closing again is harmless, because _CloseDialog swallows the exception thrown when
            // the dialog is already closed.
            await _CloseDialog(false).ConfigureAwait(true);
            System.Windows.MessageBox.Show(@"An error occured running the test: " + ex.Message);
        }

        // Reached after success or error. The cancel paths return earlier and rely on
        // _CloseDialog(true) to set this flag.
        _MainWindowViewModel.AirspaceShow = true;
    }

    /// <summary>
    /// Runs one group without the load check. The progress dialog has no cancel button and no
    /// cancellation is checked. The result is shown as a score message and is neither saved nor
    /// given Hmac values.
    /// </summary>
    public async Task RunTestAsync(TestKind testKind, object argument)
    {
        await _StartSession(false).ConfigureAwait(true);

        try
        {
            switch (testKind)
            {
                case TestKind.Cpu:
                    var intTest = new IntTest(_UserResult.TestGuid, SystemInfo.CpuProcessorCount);
                    // CPU mode shows two steps, and int and float share step 1. The same 80%
                    // per-core fallback as in the full run applies.
                    _PopulateDialogTexts(intTest.Name, intTest.GroupName, 30, 1, 2);
                    _TestReturn = await intTest.Run().ConfigureAwait(true);
                    _UserResult.IntResult = _TestReturn.Return1;
                    _TestReturn = await new IntTest(_UserResult.TestGuid, 1).Run().ConfigureAwait(true);
                    if ((double)_UserResult.IntResult / SystemInfo.CpuProcessorCount < _TestReturn.Return1 * .8)
                    {
                        _UserResult.IntResult = _TestReturn.Return1 * (ulong)SystemInfo.CpuProcessorCount;
                    }

                    var floatTest = new FloatTest(_UserResult.TestGuid, SystemInfo.CpuProcessorCount);
                    _PopulateDialogTexts(floatTest.Name, floatTest.GroupName, 30, 1, 2);
                    _TestReturn = await floatTest.Run().ConfigureAwait(true);
                    _UserResult.FloatResult = _TestReturn.Return1;
                    _TestReturn = await new FloatTest(_UserResult.TestGuid, 1).Run().ConfigureAwait(true);
                    if ((double)_UserResult.FloatResult / SystemInfo.CpuProcessorCount < _TestReturn.Return1 * .8)
                    {
                        _UserResult.FloatResult = _TestReturn.Return1 * (ulong)SystemInfo.CpuProcessorCount;
                    }

                    var hashTest = new HashTest(_UserResult.TestGuid);
                    _PopulateDialogTexts(hashTest.Name, hashTest.GroupName, 10, 2, 2);
                    _TestReturn = await hashTest.Run().ConfigureAwait(true);
                    _UserResult.HashResult = _TestReturn.Return1;

                    // The progress dialog closes before the score message, so the two dialogs
                    // never overlap.
                    await _CloseDialog(false).ConfigureAwait(true);
                    await _ShowScore(hashTest.GroupName,
                        Algorithm.CpuScore(_UserResult.IntResult, _UserResult.FloatResult, _UserResult.HashResult),
                        SystemInfo.CpuName).ConfigureAwait(true);
                    break;

                case TestKind.Memory:
                    var ramTest = new RamSpeedTest(_UserResult.TestGuid);
                    _PopulateDialogTexts(ramTest.Name, ramTest.GroupName, 30, 1, 1);
                    _TestReturn = await ramTest.Run().ConfigureAwait(true);
                    _UserResult.RamResult = _TestReturn.Return1;

                    await _CloseDialog(false).ConfigureAwait(true);
                    await _ShowScore(ramTest.GroupName,
                        Algorithm.RamScore(_UserResult.RamResult, SystemInfo.RamSize),
                        string.Format(CultureInfo.InvariantCulture, @"{0}, {1}", _UserResult.RamResult, SystemInfo.RamString)).ConfigureAwait(true);
                    break;

                case TestKind.Graphics:
                    var graphicsTest = new GraphicsTest(_UserResult.TestGuid, System.Windows.SystemParameters.PrimaryScreenWidth, System.Windows.SystemParameters.PrimaryScreenHeight);
                    _PopulateDialogTexts(graphicsTest.Name, graphicsTest.GroupName, 30, 1, 2);
                    _TestReturn = await graphicsTest.Run().ConfigureAwait(true);
                    _UserResult.GraphicsResult = _TestReturn.Return1;

                    var computeTest = new ComputeTest(_UserResult.TestGuid);
                    _PopulateDialogTexts(computeTest.Name, computeTest.GroupName, 5, 2, 2);
                    _TestReturn = await computeTest.Run().ConfigureAwait(true);
                    _UserResult.ComputeResult = _TestReturn.Return1;

                    await _CloseDialog(false).ConfigureAwait(true);
                    await _ShowScore(computeTest.GroupName,
                        Algorithm.GpuScore(_UserResult.GraphicsResult, _UserResult.ComputeResult),
                        string.Format(CultureInfo.InvariantCulture, @"{0}, {1}, {2}", _UserResult.GraphicsResult, _UserResult.ComputeResult, SystemInfo.GpuString)).ConfigureAwait(true);
                    break;

                case TestKind.Disk:
                    // The argument's text is passed to the test as given. A null argument passes
                    // null.
                    var readWriteTest = new ReadWriteTest(_UserResult.TestGuid, argument?.ToString());
                    _PopulateDialogTexts(readWriteTest.Name, readWriteTest.GroupName, 15, 1, 1);
                    _TestReturn = await readWriteTest.Run().ConfigureAwait(true);
                    _UserResult.WriteResult = _TestReturn.Return1;
                    _UserResult.ReadResult = _TestReturn.Return2;

                    await _CloseDialog(false).ConfigureAwait(true);
                    // The first two characters of the argument, for example "C:" from "C:\",
                    // select the drive whose "Model" entry is shown with the scores.
                    var driveName = SystemInfo.GetDrive(argument?.ToString().Substring(0, 2))[@"Model"].ToString().Trim();
                    await _ShowScore(readWriteTest.GroupName,
                        Algorithm.DiskScore(_UserResult.WriteResult, _UserResult.ReadResult),
                        string.Format(CultureInfo.InvariantCulture, @"{0}, {1}, {2}", driveName, _UserResult.WriteResult, _UserResult.ReadResult)).ConfigureAwait(true);
                    break;
            }
        }
        catch (Exception ex)
        {
            await _CloseDialog(false).ConfigureAwait(true);
            System.Windows.MessageBox.Show(@"An error occured running the test: " + ex.Message);
        }

        _MainWindowViewModel.AirspaceShow = true;
    }

    /// <summary>
    /// Sets AirspaceShow to false while the dialog is up. With showProgress true, the cancelable
    /// overload is used with a close button labelled from the "MsgClose" resource; otherwise the
    /// dialog cannot be cancelled. It is set indeterminate because the tests report no progress
    /// value, and its texts are filled in later by _PopulateDialogTexts.
    /// </summary>
    private async Task _ShowProgressDialog(bool showProgress)
    {
        _MainWindowViewModel.AirspaceShow = false;

        var settings = new MetroDialogSettings { NegativeButtonText = System.Windows.Application.Current.FindResource(@"MsgClose").ToString() };

        _ProgressDialogController = showProgress ? await _Coordinator.ShowProgressAsync(_MainWindowViewModel, string.Empty, string.Empty, true, settings).ConfigureAwait(true) : await _Coordinator.ShowProgressAsync(_MainWindowViewModel, string.Empty, string.Empty).ConfigureAwait(true);
        _ProgressDialogController.SetIndeterminate();
    }

    private async Task _StartSession(bool showProgress)
    {
        // A new record with a new Guid string is created, so values from an earlier session never
        // carry over.
        _UserResult = new LocalTestResults(4000, Guid.NewGuid().ToString());
        _MainWindowViewModel.MainWindow1.TaskBarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;

        await _ShowProgressDialog(showProgress).ConfigureAwait(true);
    }

    /// <summary>
    /// Resets the taskbar state and closes the progress dialog, logging instead of throwing if the
    /// dialog is not open. When showMessage is true it also shows the "MsgCancel" message and
    /// restores AirspaceShow.
    /// </summary>
    private async Task _CloseDialog(bool showMessage)
    {
        _MainWindowViewModel.MainWindow1.TaskBarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;

        try
        {
            await _ProgressDialogController.CloseAsync().ConfigureAwait(true);
        }
        catch
        {
            Console.WriteLine(@"Dialog was not open");
        }

        if (showMessage)
        {
            await _MainWindowViewModel.Coordinator.ShowMessageAsync(_MainWindowViewModel, System.Windows.Application.Current.FindResource(@"MsgCancel").ToString(),
               string.Empty, MessageDialogStyle.Affirmative).ConfigureAwait(true);
            _MainWindowViewModel.AirspaceShow = true;
        }
    }

    /// <summary>
    /// The third parameter becomes the message body whatever it holds: RAM, GPU and disk callers
    /// pass their own details, not a processor name. The "MsgScoreTitle" resource is used as a
    /// format string with the group inserted, and the score is appended after a colon.
    /// </summary>
    private async Task _ShowScore(string groupName, int score, string cpuName)
    {
        var settings = new MetroDialogSettings { AffirmativeButtonText = System.Windows.Application.Current.FindResource(@"MsgScoreClose").ToString() };
        var title = string.Format(CultureInfo.InvariantCulture, System.Windows.Application.Current.FindResource(@"MsgScoreTitle").ToString(), groupName);

        await _Coordinator.ShowMessageAsync(_MainWindowViewModel, string.Format(CultureInfo.InvariantCulture, @"{0}: {1}", title, score),
            cpuName, MessageDialogStyle.Affirmative, settings).ConfigureAwait(true);
    }

    /// <summary>
    /// Shows a wait cursor while SystemInfo.CpuLoad is awaited, then restores the arrow. Any
    /// exception is logged and swallowed, so a failed load reading never stops the run.
    /// </summary>
    private async Task BeginBench()
    {
        try
        {
            ((System.Windows.FrameworkElement)System.Windows.Application.Current.MainWindow).Cursor = System.Windows.Input.Cursors.Wait;
            var temp = await SystemInfo.CpuLoad().ConfigureAwait(true);
            ((System.Windows.FrameworkElement)System.Windows.Application.Current.MainWindow).Cursor = System.Windows.Input.Cursors.Arrow;

            // A load of 50 or more shows a warning with a single affirmative button, and the run
            // continues after it is dismissed.
            if (temp >= 50)
            {
                await _Coordinator.ShowMessageAsync(_MainWindowViewModel, System.Windows.Application.Current.FindResource(@"MsgWarning").ToString(),
                System.Windows.Application.Current.FindResource(@"MsgMsgWarning").ToString(),
                MessageDialogStyle.Affirmative).ConfigureAwait(true);
            }

        }
        catch
        {
            ((System.Windows.FrameworkElement)System.Windows.Application.Current.MainWindow).Cursor = System.Windows.Input.Cursors.Arrow;
            Console.WriteLine(@"CPU Load Error");
        }
    }


    /// <summary>
    /// Fills the dialog title with the step label, test name and group, and the message with
    /// "n/total" plus the estimated remaining time. It needs _ProgressDialogController to be set.
    /// </summary>
    private void _PopulateDialogTexts(string testName, string group, int delayTime, int currentStep, int totalSteps)
    {
        var minutes = System.Windows.Application.Current.FindResource(@"TestSeconds").ToString();

        // From 60 seconds up the estimate is floored to whole minutes: 105 becomes 1 with the
        // "TestMinute" label, 120 becomes 2 with "TestMinutes". Below 60 the seconds are kept with
        // the "TestSeconds" label.
        if (delayTime >= 60)
        {
            delayTime = (int)Math.Floor((double)delayTime / 60);
            minutes = delayTime == 1
                ? System.Windows.Application.Current.FindResource(@"TestMinute").ToString()
                : System.Windows.Application.Current.FindResource(@"TestMinutes").ToString();
        }

        var time = delayTime.ToString();

        _ProgressDialogController.SetTitle(string.Format(CultureInfo.InvariantCulture, @"{0}: {1}, {2}",
                System.Windows.Application.Current.FindResource(@"TestSteps"), testName, group));

        var progressText = System.Windows.Application.Current.FindResource(@"TestProgress").ToString() + @" " + currentStep + @"/" + totalSteps;
        // The "TestRemaining" resource is used as a format string taking the number first and the
        // unit label second.
        var subText = string.Format(CultureInfo.InvariantCulture, System.Windows.Application.Current.FindResource(@"TestRemaining").ToString(), time, minutes);
        _ProgressDialogController.SetMessage(string.Format(CultureInfo.InvariantCulture, @"{0}, {1}", progressText, subText));
    }
}
