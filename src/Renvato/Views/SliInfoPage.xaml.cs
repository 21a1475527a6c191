/*
 * Information page whose button returns to the previous page; NavigationService.GoBack throws
 * InvalidOperationException when there is no back entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Renvato.Properties;
using Renvato.Windows;

namespace Renvato.Views
{
    public partial class SliInfoPage : Page
    {
        public SliInfoPage()
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            NavigationService?.GoBack();
        }
    }
}
