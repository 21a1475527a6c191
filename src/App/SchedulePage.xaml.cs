using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Renvato.Info;

namespace App
{
    public sealed partial class SchedulePage : Page
    {
        private ScheduleViewModel viewModel;
        private ScheduleOptionsWindow optionsWindow;
        private Renvato.Model.Pro.Settings settings;

        public SchedulePage()
        {
            InitializeComponent();
            viewModel = new ScheduleViewModel();
            DataContext = viewModel;
            ContentHost.DataContext = viewModel;
            if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
            {
                if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().productKey))
                {
                    EnableToggle.Visibility = Visibility.Visible;
                    IntervalLabel.Visibility = Visibility.Visible;
                    IntervalTextBox.Visibility = Visibility.Visible;
                    UnitLabel.Visibility = Visibility.Visible;
                    return;
                }
            }
            EnableToggle.Visibility = Visibility.Collapsed;
            IntervalLabel.Visibility = Visibility.Collapsed;
            IntervalTextBox.Visibility = Visibility.Collapsed;
            UnitLabel.Visibility = Visibility.Collapsed;
        }

        public void RefreshSchedule()
        {
            viewModel.ReadSharedSettings();
            if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
            {
                if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().productKey))
                {
                    viewModel.RebuildPlot();
                }
            }
            settings = BenchmarkHistory.GetSettings();
            EnableToggle.IsChecked = settings.EnableSchedule;
            if (settings.ScheduleInterval < 1 || settings.ScheduleInterval > 31)
            {
                SaveInterval(1);
            }
            IntervalTextBox.Text = settings.ScheduleInterval.ToString();
            IntervalTextBox.IsEnabled = settings.EnableSchedule;
        }

        private void SaveInterval(int interval)
        {
            if (interval < 1 || interval > 31)
            {
                interval = 1;
            }
            Renvato.Model.Pro.Settings newSettings = new Renvato.Model.Pro.Settings
            {
                EnableTemp = settings.EnableTemp,
                EnableSchedule = settings.EnableSchedule,
                EnableBattery = settings.EnableBattery,
                ScheduleInterval = interval
            };
            BenchmarkHistory.SaveSettings(newSettings);
            settings = newSettings;
            UpdateUnitLabel();
        }

        private void IntervalTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IntervalTextBox.Text != string.Empty)
            {
                int interval = 0;
                int.TryParse(IntervalTextBox.Text, out interval);
                if (interval > 0 && interval < 32)
                {
                    SaveInterval(interval);
                    return;
                }
                MessageBox.Show(StringDecoder.GetString(1563750385), StringDecoder.GetString(1563750350), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void IntervalTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (IntervalTextBox.Text == string.Empty)
            {
                IntervalTextBox.Text = StringDecoder.GetString(1563746365);
                return;
            }
            int interval = 0;
            int.TryParse(IntervalTextBox.Text, out interval);
            if (interval < 1 || interval > 31)
            {
                IntervalTextBox.Text = StringDecoder.GetString(1563746365);
            }
        }

        private void UpdateUnitLabel()
        {
            if (settings.ScheduleInterval == 1)
            {
                UnitLabel.Content = StringDecoder.GetString(1563746357);
                return;
            }
            UnitLabel.Content = StringDecoder.GetString(1563746351);
        }

        private void ScheduleOptionsButton_Click(object sender, RoutedEventArgs e)
        {
            optionsWindow = new ScheduleOptionsWindow(viewModel);
            optionsWindow.Show();
        }

        private void EnableToggle_IsCheckedChanged(object sender, EventArgs e)
        {
            IntervalTextBox.IsEnabled = EnableToggle.IsChecked.GetValueOrDefault();
            Renvato.Model.Pro.Settings newSettings = new Renvato.Model.Pro.Settings
            {
                EnableTemp = settings.EnableTemp,
                EnableSchedule = EnableToggle.IsChecked.GetValueOrDefault(),
                EnableBattery = settings.EnableBattery,
                ScheduleInterval = settings.ScheduleInterval
            };
            BenchmarkHistory.SaveSettings(newSettings);
            settings = newSettings;
        }

        private void OpenLinkButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563746338));
        }
    }
}
