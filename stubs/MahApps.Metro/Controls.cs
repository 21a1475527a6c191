// Stand-in for the MahApps.Metro 1.x controls the program uses (MetroWindow, ToggleSwitch), on plain WPF.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public bool ShowIconOnTitleBar { get; set; } = true;
    }

    public class ToggleSwitch : ToggleButton
    {
        public event EventHandler IsCheckedChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            IsCheckedChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
