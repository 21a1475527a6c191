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
        return true;
    }

    public async void Execute(object parameter)
    {
        var resultToRename = (Result)parameter;

        // Configure the message box to be displayed
        var new_result_name_settings = new MetroDialogSettings();
        if (!string.IsNullOrEmpty(resultToRename.CustomName))
        {
            new_result_name_settings.DefaultText = resultToRename.CustomName;
        }

        var window = (MainWindowViewModel)Application.Current.MainWindow.DataContext;
        window.AirspaceShow = false;
        var rename_window = await window.DialogCoordinator.ShowInputAsync(
            window, (string)Application.Current.FindResource(StringDecoder.GetString(1563750600)), (string)Application.Current.FindResource(StringDecoder.GetString(1563750715)), new_result_name_settings);
        window.AirspaceShow = true;

        var dbResult = resultToRename;

        if (rename_window != null || dbResult.CustomName == string.Empty)
        {
            dbResult.CustomName = rename_window;
        }

        window.DataStore.UpdateResult(dbResult.Id, dbResult);
        var selectesTab =
            (ResultItem)window.Tabs.FirstOrDefault(e => e is ResultItem item && item.Result == resultToRename);

        if (selectesTab != null)
        {
            var resultItem = (Result)selectesTab.Result;
            ((ResultItem)selectesTab).Header = resultItem.Name;
        }

        CollectionViewSource.GetDefaultView(window.Tabs).Refresh();
    }
}
