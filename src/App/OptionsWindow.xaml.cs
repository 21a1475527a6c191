using System;
using System.Windows;
using MahApps.Metro.Controls;

namespace App
{
    public sealed partial class OptionsWindow : MetroWindow
    {
        public OptionsWindow(TemperatureViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            Deactivated += OnDeactivated;
            if (Renvato.Properties.Settings.Default.KeepOnTop)
            {
                KeepOnTopCheckBox.IsChecked = true;
                return;
            }
            KeepOnTopCheckBox.IsChecked = false;
        }

        private void OnDeactivated(object sender, EventArgs e)
        {
            Window window = (Window)sender;
            window.Topmost = KeepOnTopCheckBox.IsChecked.GetValueOrDefault(false);
        }

        private void KeepOnTopCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Renvato.Properties.Settings.Default.KeepOnTop = KeepOnTopCheckBox.IsChecked.GetValueOrDefault(false);
            Renvato.Properties.Settings.Default.Save();
        }
    }
}
