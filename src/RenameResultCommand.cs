/*
 * Renames a result from a dialog: it pre-fills the current custom name, sets AirspaceShow to false
 * while MahApps' input dialog is open and back to true afterwards, stores the answer, saves the
 * result through the data store and updates the header of any open tab showing that result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using MahApps.Metro.Controls.Dialogs;
using Renvato.Model;
using Renvato.Windows;

/// <summary>
/// Command that renames a result
/// </summary>
public sealed class RenameResultCommand : ICommand
{
    public RenameResultCommand()
    {
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            CommandManager.RequerySuggested += value;
        }

        remove
        {
            CommandManager.RequerySuggested -= value;
        }
    }

    public bool CanExecute(object parameter)
    {
        // Always executable, so the RequerySuggested wiring never changes the outcome.
        return true;
    }

    public async void Execute(object parameter)
    {
        // The parameter must be a Result; any other type fails this cast.
        var resultToRename = (Result)parameter;

        // Configure the message box to be displayed
        var new_result_name_settings = new MetroDialogSettings();
        if (!string.IsNullOrEmpty(resultToRename.CustomName))
        {
            new_result_name_settings.DefaultText = resultToRename.CustomName;
        }

        var viewModel = (MainWindowViewModel)Application.Current.MainWindow.DataContext;
        viewModel.AirspaceShow = false;
        var new_name = await viewModel.DialogCoordinator.ShowInputAsync(
            viewModel, (string)Application.Current.FindResource(StringDecoder.GetString(1563750600)), (string)Application.Current.FindResource(StringDecoder.GetString(1563750715)), new_result_name_settings);
        viewModel.AirspaceShow = true;

        // ShowInputAsync returns null when the dialog is cancelled; a null answer is written back
        // only if the current custom name is empty.
        if (new_name != null || resultToRename.CustomName == string.Empty)
        {
            resultToRename.CustomName = new_name;
        }

        viewModel.DataStore.UpdateResult(resultToRename.Id, resultToRename);
        var resultTab =
            (ResultItem)viewModel.Tabs.FirstOrDefault(e => e is ResultItem item && item.Result == resultToRename);

        if (resultTab != null)
        {
            var result = (Result)resultTab.Result;
            resultTab.Header = result.Name;
        }

        // Refreshing the default view makes anything bound to the tab list re-read the changed
        // header.
        CollectionViewSource.GetDefaultView(viewModel.Tabs).Refresh();
    }
}
