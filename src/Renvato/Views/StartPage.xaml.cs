/*
 * Start page that shows CPU, clock speed, GPU and RAM details from SystemInfo. It gates the
 * monitor, schedule and summary buttons on license type, battery presence and Windows version.
 * Each of those three buttons builds its target page first and then checks a Windows service. When
 * the service is not running it navigates to ServiceRestartPage instead; otherwise it shows the
 * page and starts its monitoring or refresh.
 */
using System;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using App;
using MahApps.Metro.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using Renvato.Common;
using Renvato.Info;
using Renvato.Windows;

namespace Renvato.Views
{
    /// <summary>
    ///     Interaction logic for StartPage.xaml
    /// </summary>
    public sealed partial class StartPage : Page
    {
        public StartPage()
        {
            InitializeComponent();
            CpuRun.Text = SystemInfo.CpuName;
            CpuSpeedRun.Text = SystemInfo.GetCpuSpeed();
            GpuRun.Text = SystemInfo.GetGpuName();
            RamRun.Text = SystemInfo.GetRamDisplay();

            // The remote service is not null-checked here, so GetType on a null service throws.
            // The buttons are hidden only for an exact UnboundLicense with a non-empty Email.
            if (RemoteCalls.GetRemoteService().GetType() == typeof(UnboundLicense) && !string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Email))
            {
                MonitorButton.Visibility = Visibility.Hidden;
                SummaryButton.Visibility = Visibility.Hidden;
                ScheduleButton.Visibility = Visibility.Hidden;
            }

            if (!PowerInfo.HasBattery())
            {
                SummaryButton.IsEnabled = false;
            }

            // Summary ends up disabled if the battery check fails or the major OS version is below
            // 10; only the version check sets the compatibility label.
            if (Environment.OSVersion.Version.Major < 10)
            {
                SummaryButton.IsEnabled = false;
                CompatibilityLabel.Content = StringDecoder.GetString(1563746848);
            }
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Window.GetWindow(this)).Test_Click(this, null);
        }

        private void MonitorButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new TemperatureMonitorPage();
           
            if (!IsServiceRunning())
            {
                // The prepared page is handed to ServiceRestartPage, and StartMonitoring is not
                // called on this path.
                NavigationService?.Navigate(new ServiceRestartPage(page));
                return;
            }

            NavigationService?.Navigate(page);
            page.StartMonitoring();
        }

        private void ScheduleButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new SchedulePage();

            if (!IsServiceRunning())
            {
                NavigationService?.Navigate(new ServiceRestartPage(page));
                return;
            }

            NavigationService?.Navigate(page);
            page.RefreshSchedule();
        }

        private void SummaryButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new BatteryPage();

            if (!IsServiceRunning())
            {
                NavigationService?.Navigate(new ServiceRestartPage(page));
                return;
            }

            NavigationService?.Navigate(page);
            page.RefreshSummary();
        }


        private bool IsServiceRunning()
        {
            try
            {
                // Status throws when the named service does not exist or cannot be queried, and
                // the catch turns that into false. Any state other than Running, such as
                // StartPending or Paused, also yields false.
                using (var serviceController = new ServiceController(StringDecoder.GetString(1563746564)))
                {
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
