using MahApps.Metro.Controls;

namespace App
{
    public sealed partial class ScheduleOptionsWindow : MetroWindow
    {
        public ScheduleOptionsWindow(ScheduleViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
