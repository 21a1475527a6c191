#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using App;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Renvato.Model;
using Renvato.Views;
using Renvato.Windows;

#endregion

public sealed class ResultExportCommand : ICommand
{
    private MainWindow mainWindow;
    private MainWindowViewModel viewModel;

    public ResultExportCommand(MainWindow mainWindow, MainWindowViewModel viewModel)
    {
        this.mainWindow = mainWindow;
        this.viewModel = viewModel;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public bool CanExecute(object parameter)
    {
        if (parameter as string == StringDecoder.GetString(1563747447) && mainWindow.TabControl.SelectedItem.GetType() == typeof(ResultItem))
        {
            return true;
        }
        if (parameter as string != StringDecoder.GetString(1563747447) && viewModel.DataStore.Results.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void Execute(object parameter)
    {
        if (parameter as string == StringDecoder.GetString(1563747447))
        {
            mainWindow.ExportCurrentResult();
            return;
        }
        mainWindow.ExportAllResults(parameter as string);
    }
}

public sealed class RangeObservableCollection<T> : ObservableCollection<T>
{
    public RangeObservableCollection()
    {
    }

    public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public RangeObservableCollection(List<T> list) : base(list)
    {
    }

    public void AddRange(IEnumerable<T> range)
    {
        foreach (T item in range)
        {
            Items.Add(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void ReplaceRange(IEnumerable<T> range)
    {
        Items.Clear();
        AddRange(range);
    }
}

namespace Renvato.Windows
{
    public partial class MainWindow : MetroWindow
    {
        private readonly BenchmarkRunner _runner;

        public MainWindow()
        {
            InitializeComponent();
            ViewModel = new MainWindowViewModel(DialogCoordinator.Instance, this);
            ViewModel.SetInitialTab();
            DataContext = ViewModel;
            _runner = new BenchmarkRunner(ViewModel, DialogCoordinator.Instance);
            ExportCurrentItem.Command = MainWindowViewModel.ExportResultCommand;
            ExportCurrentItem.CommandParameter = StringDecoder.GetString(1563747447);
            ExportAllItem.Command = MainWindowViewModel.ExportResultCommand;
        }

        public MainWindowViewModel ViewModel { get; }

        public static void Restart()
        {
            Process.Start(Application.ResourceAssembly.Location);
            Application.Current.Shutdown();
        }

        /// <summary>
        ///     Runs all tests, after the multi-GPU page when several GPUs are found.
        /// </summary>
        public async void Test_Click(object sender, RoutedEventArgs e)
        {
            string gpuName = SystemInfo.GetGpuName();
            if (!(sender is SliPage) && !(sender is CrossfirePage) && !Properties.Settings.Default.DoNotShowMultiGPU && gpuName.Contains(" ("))
            {
                var startTab = (TabItem)ViewModel.Tabs[0];
                startTab.Path = gpuName.ToLower().Contains("nvidia") ? "/Renvato/Views/SliPage.xaml" : "/Renvato/Views/CrossfirePage.xaml";
                ViewModel.SelectedTabItem = startTab;
                CollectionViewSource.GetDefaultView(ViewModel.Tabs).Refresh();
                return;
            }

            await _runner.RunBenchmarksAsync(true);
        }

        public void ExportCurrentResult()
        {
            if (TabControl.SelectedItem is ResultItem item)
            {
                SaveJson(((Result)item.Result).JSON());
            }
        }

        public void ExportAllResults(string format)
        {
            SaveJson("[" + string.Join(",", ViewModel.DataStore.Results.Select(r => r.JSON())) + "]");
        }

        private void SaveJson(string json)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "JSON (*.json)|*.json", DefaultExt = ".json" };
            if (dialog.ShowDialog(this) == true)
            {
                File.WriteAllText(dialog.FileName, json);
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current.Properties[StringDecoder.GetString(1563738737)] is string path)
            {
                var report = new NbrReportWindow(path);
                if (report.LoadSucceeded)
                {
                    report.Show();
                }
                else
                {
                    report.Close();
                }
            }
        }

        private async void RunCpu_Click(object sender, RoutedEventArgs e)
        {
            await _runner.RunBenchmarkAsync<CpuTests>(null);
        }

        private async void RunMemory_Click(object sender, RoutedEventArgs e)
        {
            await _runner.RunBenchmarkAsync<RamTests>(null);
        }

        private async void RunGraphics_Click(object sender, RoutedEventArgs e)
        {
            await _runner.RunBenchmarkAsync<GpuTests>(null);
        }

        private async void RunDisk_Click(object sender, RoutedEventArgs e)
        {
            string folder;
            using (var dialog = new CommonOpenFileDialog { IsFolderPicker = true })
            {
                if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return;
                }

                folder = dialog.FileName;
            }

            await _runner.RunBenchmarkAsync<DiskTests>(folder);
        }

        private async void SubmitResult_Click(object sender, RoutedEventArgs e)
        {
            var item = (ResultItem)((FrameworkElement)sender).DataContext;
            string answer = await ServerApi.SubmitResult((Result)item.Result);
            new StatusWindow(answer).Show();
        }

        private void CloseTab_Click(object sender, RoutedEventArgs e)
        {
            object tab = ((FrameworkElement)sender).DataContext;
            if (tab is TabItem startTab ? startTab.TabCanClose : tab is ResultItem resultTab ? resultTab.TabCanClose : tab is CompareItem compareTab && compareTab.TabCanClose)
            {
                ViewModel.Tabs.Remove(tab);
            }
        }

        private void OpenResult_Click(object sender, RoutedEventArgs e)
        {
            if (!(ResultsList.SelectedItem is Result result))
            {
                return;
            }

            var item = ViewModel.Tabs.OfType<ResultItem>().FirstOrDefault(t => t.Result == result);
            if (item == null)
            {
                item = new ResultItem { Header = result.Name, Result = result, ResultHTML = result.HTML() };
                ViewModel.Tabs.Add(item);
            }

            ViewModel.SelectedTabItem = item;
        }

        /// <summary>
        ///     Opens a comparison tab of the checked results.
        /// </summary>
        private void CompareResults_Click(object sender, RoutedEventArgs e)
        {
            var results = ViewModel.DataStore.Results.Where(r => r.Checked).ToList();
            if (results.Count == 0)
            {
                return;
            }

            Color[] colors = { Colors.SteelBlue, Colors.IndianRed, Colors.SeaGreen, Colors.DarkOrange, Colors.MediumPurple };
            var plot = new PlotModel();
            var groups = new CategoryAxis { Position = AxisPosition.Left };
            groups.Labels.AddRange(new[] { "CPU", "GPU", "RAM", "Disk" });
            plot.Axes.Add(groups);
            plot.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Minimum = 0 });
            var rows = new List<ResultData>();

            for (int i = 0; i < results.Count; i++)
            {
                Result result = results[i];
                Color color = colors[i % colors.Length];
                var series = new BarSeries { Title = result.Name, FillColor = OxyColor.FromRgb(color.R, color.G, color.B) };
                series.Items.Add(new BarItem(result.Score.CpuScore));
                series.Items.Add(new BarItem(result.Score.GpuScore));
                series.Items.Add(new BarItem(result.Score.RamScore));
                series.Items.Add(new BarItem(result.Score.DiskScore));
                plot.Series.Add(series);

                rows.Add(new ResultData
                {
                    LegendColor = color,
                    Date = result.Date.ToString("g"),
                    Cpu = result.System.Parts.FirstOrDefault(p => p.Type == StringDecoder.GetString(1563754045))?.Name,
                    CpuClock = SystemInfo.FormatMhzAsGhz(result.Score.CpuClock) + " GHz",
                    Gpu = result.System.Parts.FirstOrDefault(p => p.Type == StringDecoder.GetString(1563754039))?.Name,
                    Ram = SystemInfo.FormatRamSize(result.System.RamSize)
                });
            }

            var compareItem = new CompareItem { Header = "Compare", Plot = plot, ResultData = rows };
            ViewModel.Tabs.Add(compareItem);
            ViewModel.SelectedTabItem = compareItem;
        }
    }
}
