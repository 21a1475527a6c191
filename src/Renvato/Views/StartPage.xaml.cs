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
            SystemRun.Text = SystemInfo.GetCpuSpeed();
            GpuRun.Text = SystemInfo.GetGpuName();
            DiskRun.Text = SystemInfo.GetRamDisplay();

            if (RemoteCalls.GetRemoteService().GetType() == typeof(UnboundLicense) && !string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Email))
            {
                FirstNavButton.Visibility = System.Windows.Visibility.Hidden;
                ThirdNavButton.Visibility = System.Windows.Visibility.Hidden;
                SecondNavButton.Visibility = Visibility.Hidden;
            }

            if (!PowerInfo.HasBattery())
            {
                ThirdNavButton.IsEnabled = false;
            }

            if (Environment.OSVersion.Version.Major < 10)
            {
                ThirdNavButton.IsEnabled = false;
                CompatibilityLabel.Content = StringDecoder.GetString(1563746848);
            }
        }

        private void TestButton_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Window.GetWindow(this)).Test_Click(this, null);
        }

        private void FirstNavButton_Click(object sender, RoutedEventArgs e)
        {
            var page = new TemperatureMonitorPage();
           
            if (!IsServiceRunning())
            {
                NavigationService?.Navigate(new ServiceRestartPage(page));
                return;
            }

            NavigationService?.Navigate(page);
            page.StartMonitoring();
        }

        private void SecondNavButton_Click(object sender, RoutedEventArgs e)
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

        private void ThirdNavButton_Click(object sender, RoutedEventArgs e)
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
