using System;
using System.ComponentModel;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Renvato.Model.Pro;

/// <summary>
/// ViewModel for the battery capacity history
/// </summary>
public sealed class BatteryViewModel : INotifyPropertyChanged
{
    private readonly RangeObservableCollection<Battery> _batteries = new RangeObservableCollection<Battery>();
    private PlotModel _batteryPlot;
    private bool _noData;
    private bool _batteryHistoryButtonEnabled;
    private string _capacity = "N/A";

    public event PropertyChangedEventHandler PropertyChanged;

    public RangeObservableCollection<Battery> Batteries => _batteries;

    public PlotModel BatteryPlot
    {
        get => _batteryPlot;
        set
        {
            _batteryPlot = value;
            RaisePropertyChanged(nameof(BatteryPlot));
        }
    }

    public bool NoData
    {
        get => _noData;
        set
        {
            _noData = value;
            RaisePropertyChanged(nameof(NoData));
        }
    }

    public bool BatteryHistoryButtonEnabled
    {
        get => _batteryHistoryButtonEnabled;
        set
        {
            _batteryHistoryButtonEnabled = value;
            RaisePropertyChanged(nameof(BatteryHistoryButtonEnabled));
        }
    }

    /// <summary>
    /// Full charge capacity of the latest row as a percentage of the design capacity.
    /// </summary>
    public string Capacity
    {
        get => _capacity;
        set
        {
            _capacity = value;
            RaisePropertyChanged(nameof(Capacity));
        }
    }

    public void LoadBatteryData()
    {
        var batteries = BenchmarkHistory.GetBatteries();
        Batteries.ReplaceRange(batteries);
        NoData = batteries.Count == 0;
    }

    public void BuildBatteryPlot()
    {
        var plotModel = new PlotModel();
        var fullChargeSeries = new LineSeries { Title = "Full Charge Capacity" };
        var designSeries = new LineSeries { Title = "Design Capacity" };

        foreach (var battery in Batteries)
        {
            fullChargeSeries.Points.Add(new DataPoint(Axis.ToDouble(battery.Date), battery.FullChargeCapacity));
            designSeries.Points.Add(new DataPoint(Axis.ToDouble(battery.Date), battery.DesignCapacity));
        }

        plotModel.Series.Add(fullChargeSeries);
        plotModel.Series.Add(designSeries);
        plotModel.Axes.Add(new DateTimeAxis { Position = AxisPosition.Bottom, IsPanEnabled = false, IsZoomEnabled = false });
        plotModel.Axes.Add(new LinearAxis { Position = AxisPosition.Left, IsPanEnabled = false, IsZoomEnabled = false });
        BatteryPlot = plotModel;
    }

    public void RefreshCapacity()
    {
        if (Batteries.Count == 0)
        {
            return;
        }

        var latest = Batteries[Batteries.Count - 1];
        if (latest.DesignCapacity > 0)
        {
            Capacity = Math.Round(100d * latest.FullChargeCapacity / latest.DesignCapacity) + "%";
        }

        BatteryHistoryButtonEnabled = true;
    }

    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
