using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Renvato.Info;

namespace App
{
    public sealed partial class TemperatureMonitorPage : Page, IDisposable
    {
        private Timer sensorTimer;
        private TemperatureViewModel viewModel;
        private OptionsWindow optionsWindow;
        private Renvato.Model.Pro.Settings settings;

        public TemperatureMonitorPage()
        {
            InitializeComponent();
            viewModel = new TemperatureViewModel();
            DataContext = viewModel;
            ContentHost.DataContext = viewModel;
            if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
            {
                if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().productKey))
                {
                    TemperatureToggle.IsEnabled = true;
                    return;
                }
            }
            TemperatureToggle.IsEnabled = false;
        }

        public void StartMonitoring()
        {
            viewModel.OpenSharedMemory();
            viewModel.OnSensorTimerElapsed(null, null);
            viewModel.RebuildPlot();
            settings = BenchmarkHistory.GetSettings();
            TemperatureToggle.IsChecked = settings.EnableTemp;
            sensorTimer = new Timer();
            sensorTimer.Elapsed += viewModel.OnSensorTimerElapsed;
            sensorTimer.Interval = 700d;
            sensorTimer.Enabled = true;
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            optionsWindow = new OptionsWindow(viewModel);
            optionsWindow.Show();
        }

        protected void DisposeResources(bool disposing)
        {
            if (disposing)
            {
                sensorTimer.Dispose();
            }
        }

        public void Dispose()
        {
            DisposeResources(true);
            GC.SuppressFinalize(this);
        }

        private void TemperatureToggle_IsCheckedChanged(object sender, EventArgs e)
        {
            Renvato.Model.Pro.Settings newSettings = new Renvato.Model.Pro.Settings
            {
                EnableTemp = TemperatureToggle.IsChecked.GetValueOrDefault(),
                EnableSchedule = settings.EnableSchedule,
                EnableBattery = settings.EnableBattery,
                ScheduleInterval = settings.ScheduleInterval
            };
            BenchmarkHistory.SaveSettings(newSettings);
            settings = newSettings;
        }

        private void OpenLinkButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563746899));
        }
    }
}
