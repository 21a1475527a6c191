using System;
using System.Diagnostics;
using System.Windows.Navigation;
using MahApps.Metro.Controls;

namespace App
{
    public sealed partial class AboutWindow : MetroWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
        }

        private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (Uri.IsWellFormedUriString(e.Uri.ToString(), UriKind.Absolute))
            {
                Process.Start(e.Uri.ToString());
            }
        }
    }
}
