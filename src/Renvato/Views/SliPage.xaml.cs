/*
 * Page code-behind with the same logic as CrossfirePage. PathBox gets a path under the
 * executable's directory, the run button hands off to MainWindow.Test_Click, cancel reselects the
 * first tab, and the checkbox saves DoNotShowMultiGPU.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Renvato.Common;
using Renvato.Windows;
using TabItem = Renvato.Windows.TabItem;

namespace Renvato.Views
{
    /// <summary>
    ///     Interaction logic for SliPage.xaml
    /// </summary>
    public partial class SliPage : Page
    {
        public SliPage()
        {
            InitializeComponent();
            PathBox.Text = SystemInfo.GetExecutableDirectory() + StringDecoder.GetString(1563748421);
        }

        /// <summary>
        /// Enters Test.xaml page mode where
        /// test are automatically ran immediately.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RunTestsButton_Click(object sender, RoutedEventArgs e)
        {
            // The window cast has no null check, so this handler assumes the page is hosted in a
            // MainWindow. With no host it throws NullReferenceException, and with another window
            // type the cast throws InvalidCastException.
            NavigationService?.Navigate(new StartPage());
            ((MainWindow)Window.GetWindow(this)).Test_Click(this, null);
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow window = ((MainWindow)Window.GetWindow(this));

            if (window != null)
            {
                // The unconditional break limits this to the first tab and ends enumeration before
                // Remove and Insert can invalidate the enumerator.
                foreach (var tab in window.ViewModel.Tabs)
                {
                    if (tab is TabItem selectedTab)
                    {
                        var tabs = window.ViewModel.Tabs;
                        selectedTab.Path = StringDecoder.GetString(1563750045);
                        tabs.Remove(selectedTab);
                        tabs.Insert(0, selectedTab);
                        window.ViewModel.SelectedTabItem = selectedTab;
                    }

                    break;
                }
            }
        }

        private void SelectAddress(object sender, RoutedEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            tb?.SelectAll();
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as System.Windows.Controls.TextBox;
            // Swallows only the press that brings focus to an unfocused box, then focuses the box
            // directly.
            if (tb != null && !tb.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                tb.Focus();
            }
        }

        private void DoNotShowAgain_OnChecked(object sender, RoutedEventArgs e)
        {
            // An indeterminate IsChecked is stored as false, and Save persists the value for the
            // current user.
            Properties.Settings.Default.DoNotShowMultiGPU = DoNotShowAgain.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.Save();
        }
    }
}
