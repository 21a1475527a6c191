using System;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Command that opens the window whose type is the parameter
/// </summary>
public sealed class DialogCommand : ICommand
{
    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        return parameter is Type;
    }

    public void Execute(object parameter)
    {
        var window = (Window)Activator.CreateInstance((Type)parameter);
        window.Owner = Application.Current.MainWindow;
        window.ShowDialog();
    }
}
