using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace App
{
    public sealed partial class ServiceRestartPage : Page
    {
        private readonly Page previousPage;

        public ServiceRestartPage(Page previousPage)
        {
            InitializeComponent();
            this.previousPage = previousPage;
            HardwareCounters.StockIconInfo info = new HardwareCounters.StockIconInfo();
            info.Size = (uint)Marshal.SizeOf(typeof(HardwareCounters.StockIconInfo));
            Marshal.ThrowExceptionForHR(HardwareCounters.GetStockIconInfo(HardwareCounters.StockIconId.Shield, HardwareCounters.StockIconFlags.Icon | HardwareCounters.StockIconFlags.SmallIcon, ref info));
            BitmapSource icon = Imaging.CreateBitmapSourceFromHIcon(info.IconHandle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            HardwareCounters.DestroyIcon(info.IconHandle);
            IconImage.Source = icon;
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void OnRestartClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(StringDecoder.GetString(1563746618), StringDecoder.GetString(1563746611)) { Verb = StringDecoder.GetString(1563746576) });
                ServiceController service = new ServiceController(StringDecoder.GetString(1563746564));
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30d));
            }
            catch
            {
                MessageBox.Show((string)Application.Current.FindResource(StringDecoder.GetString(1563746675)));
                NavigationService?.GoBack();
                return;
            }
            NavigationService?.Navigate(previousPage);
            if (previousPage.GetType() == typeof(TemperatureMonitorPage))
            {
                (previousPage as TemperatureMonitorPage)?.StartMonitoring();
            }
            if (previousPage.GetType() == typeof(SchedulePage))
            {
                (previousPage as SchedulePage)?.RefreshSchedule();
            }
            if (previousPage.GetType() == typeof(BatteryPage))
            {
                (previousPage as BatteryPage)?.RefreshSummary();
            }
        }
    }
}
