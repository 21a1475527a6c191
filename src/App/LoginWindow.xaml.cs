using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using MahApps.Metro.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Renvato.Windows;

namespace App
{
    public sealed partial class LoginWindow : MetroWindow
    {
        public LoginWindow()
        {
            InitializeComponent();
            userNameBox.Focus();
        }

        private void OnPasswordKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SignIn(null, null);
                e.Handled = true;
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (Uri.IsWellFormedUriString(e.Uri.ToString(), UriKind.Absolute))
            {
                Process.Start(e.Uri.ToString());
            }
        }

        private void OnWebsiteClick(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563747409));
        }

        private async void SignIn(object sender, RoutedEventArgs e)
        {
            Cursor = Cursors.Wait;
            string token = await ServerApi.RequestToken(userNameBox.Text, passwordEntry.Password);
            if (token == StringDecoder.GetString(1563739694))
            {
                Cursor = Cursors.Arrow;
                ShowError();
            }
            else
            {
                string response = await ServerApi.SubmitData(token);
                if (response == StringDecoder.GetString(1563739694))
                {
                    Cursor = Cursors.Arrow;
                    ShowError();
                }
                else
                {
                    JToken result = (JToken)JsonConvert.DeserializeObject(response);
                    string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringDecoder.GetString(1563739543));
                    string file = Path.Combine(folder, StringDecoder.GetString(1563739527));
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    File.WriteAllText(file, (string)result[StringDecoder.GetString(1563749393)], Encoding.UTF8);
                    MainWindow.Restart();
                }
            }
            Cursor = Cursors.Arrow;
        }

        private static void ShowError()
        {
            MessageBox.Show((string)Application.Current.FindResource(StringDecoder.GetString(1563747433)), (string)Application.Current.FindResource(StringDecoder.GetString(1563739694)), MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
