using MahApps.Metro.Controls;
using Renvato.Windows;

namespace App
{
    public sealed partial class NbrReportWindow : MetroWindow
    {
        public bool LoadSucceeded;

        public NbrReportWindow(string path)
        {
            InitializeComponent();
            Nb3WindowViewModel viewModel = new Nb3WindowViewModel();
            LoadSucceeded = viewModel.LoadNbr(path);
            DataContext = viewModel;
        }
    }
}
