using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using MahApps.Metro.Controls;

namespace App
{
    public sealed partial class StatusWindow : MetroWindow
    {
        private readonly string status;

        public StatusWindow(string status)
        {
            InitializeComponent();
            ShowIconOnTitleBar = false;
            this.status = status;
            if (status == StringDecoder.GetString(1563728257))
            {
                MessageText.Text = StringDecoder.GetString(1563726806);
                StatusImage.Source = new BitmapImage(new Uri(StringDecoder.GetString(1563726884), UriKind.Relative));
            }
            else if (status == StringDecoder.GetString(1563728855))
            {
                MessageText.Text = StringDecoder.GetString(1563726965);
                StatusImage.Source = new BitmapImage(new Uri(StringDecoder.GetString(1563726921), UriKind.Relative));
            }
            else if (status == StringDecoder.GetString(1563739552))
            {
                MessageText.Text = StringDecoder.GetString(1563726993);
                StatusImage.Source = new BitmapImage(new Uri(StringDecoder.GetString(1563727076), UriKind.Relative));
            }
            else
            {
                Hide();
            }
        }

        private void OnDetailsClick(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563727154) + status);
            Hide();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
