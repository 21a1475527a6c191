using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Renvato.Info;

namespace App
{
    public sealed partial class BatteryPage : Page
    {
        private BatteryViewModel viewModel;

        public BatteryPage()
        {
            InitializeComponent();
            viewModel = new BatteryViewModel();
            viewModel.BatteryHistoryButtonEnabled = false;
            DataContext = viewModel;
            ContentHost.DataContext = viewModel;
        }

        public void RefreshSummary()
        {
            viewModel.LoadBatteryData();
            if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
            {
                if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().productKey))
                {
                    viewModel.BuildBatteryPlot();
                    viewModel.RefreshCapacity();
                }
            }
        }

        private void OpenLinkButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563749692));
        }
    }
}
