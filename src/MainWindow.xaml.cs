#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Renvato.Windows;

#endregion

public sealed class ResultExportCommand : ICommand
{
    private MainWindow mainWindow;
    private MainWindowViewModel viewModel;

    public ResultExportCommand(MainWindow mainWindow, MainWindowViewModel viewModel)
    {
        this.mainWindow = mainWindow;
        this.viewModel = viewModel;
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
        if (parameter as string == StringDecoder.GetString(1563747447) && mainWindow.TabControl.SelectedItem.GetType() == typeof(ResultItem))
        {
            return true;
        }
        if (parameter as string != StringDecoder.GetString(1563747447) && viewModel.DataStore.Results.Count > 0)
        {
            return true;
        }
        return false;
    }

    public void Execute(object parameter)
    {
        if (parameter as string == StringDecoder.GetString(1563747447))
        {
            mainWindow.ExportCurrentResult();
            return;
        }
        mainWindow.ExportAllResults(parameter as string);
    }
}

public sealed class RangeObservableCollection<T> : ObservableCollection<T>
{
    public RangeObservableCollection()
    {
    }

    public RangeObservableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public RangeObservableCollection(List<T> list) : base(list)
    {
    }

    public void AddRange(IEnumerable<T> range)
    {
        foreach (T item in range)
        {
            Items.Add(item);
        }

        OnPropertyChanged(new PropertyChangedEventArgs("Count"));
        OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void ReplaceRange(IEnumerable<T> range)
    {
        Items.Clear();
        AddRange(range);
    }
}
