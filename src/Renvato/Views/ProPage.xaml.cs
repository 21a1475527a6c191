/*
 * Page whose button passes a fixed address from StringDecoder to Process.Start, leaving the
 * shell's default handler to open it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Renvato.Views
{
    /// <summary>
    ///     Interaction logic for ProPage.xaml
    /// </summary>
    public sealed partial class ProPage : Page
    {
        public ProPage()
        {
            InitializeComponent();
        }

        private void ProButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(StringDecoder.GetString(1563750230));
        }
    }
}
