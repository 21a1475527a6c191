/*
 * Page code-behind that prefills PathBox with a path under the executable's directory and hands
 * the test run to MainWindow.Test_Click. On cancel it reselects the first tab, and its checkbox
 * handler saves the DoNotShowMultiGPU setting.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Renvato.Common;
using Renvato.Properties;
using Renvato.Windows;
using Clipboard = System.Windows.Clipboard;
using UserControl = System.Windows.Controls.UserControl;
using TabItem = Renvato.Windows.TabItem;

namespace Renvato.Views
{
    /// <summary>
    ///     Interaction logic for CrossfirePage.xaml
    /// </summary>
    public partial class CrossfirePage : Page
    {
        public CrossfirePage()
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
           // Navigates this frame to a fresh StartPage before starting tests. The ?. after the
           // cast skips Test_Click when the page has no host window, while a host of another type
           // makes the cast throw.
           NavigationService?.Navigate(new StartPage());
           ((MainWindow)Window.GetWindow(this))?.Test_Click(this, null);
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            MainWindow window = ((MainWindow)Window.GetWindow(this));

            if (window != null)
            {
                // Only the first tab is ever examined, because the break ends the loop after one
                // pass. It also keeps the enumerator from advancing after Remove and Insert change
                // the collection, which for standard collections would throw
                // InvalidOperationException.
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

        /// <summary>
        ///     Opens the information page in the browser.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens a fixed address from StringDecoder rather than the hyperlink's own e.Uri.
            System.Diagnostics.Process.Start(StringDecoder.GetString(1563750019));
        }

        private void SelectAddress(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.TextBox)?.SelectAll();
        }

        private void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            // Only the press that focuses the box is swallowed; once the box has keyboard focus,
            // clicks reach the TextBox normally.
            if (textBox != null && !textBox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                textBox.Focus();
            }
        }

        private void DoNotShowAgain_OnChecked(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable; the indeterminate state maps to false before the user-scoped
            // setting is saved.
            Properties.Settings.Default.DoNotShowMultiGPU = DoNotShowAgain.IsChecked.GetValueOrDefault();
            Properties.Settings.Default.Save();
        }
    }
}
