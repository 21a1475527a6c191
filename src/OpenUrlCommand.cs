/*
 * A WPF command that passes its string parameter to Process.Start. It is enabled only when that
 * string is a well-formed absolute URI, and CommandManager decides when to re-check it.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

public sealed class OpenUrlCommand : ICommand
{
    public event EventHandler CanExecuteChanged
    {
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public bool CanExecute(object parameter)
    {
        return Uri.IsWellFormedUriString((string)parameter, UriKind.Absolute);
    }

    public void Execute(object parameter)
    {
        Process.Start((string)parameter);
    }
}
