/*
 * Builds the schedule chart from benchmark history. ReadSharedSettings opens a memory-mapped block
 * published by another process and, on first use, initialises BenchmarkHistory from it.
 * RebuildPlot then queries that history for a time window and replaces both the side-pane list and
 * the OxyPlot model. Both selection setters save the new value and rebuild at once, so a bound
 * selection change redraws the chart immediately.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Settings = Renvato.Properties.Settings;
using OxyPlot;
using OxyPlot.Series;
using System.IO.MemoryMappedFiles;
using Renvato.Model.Pro;
using OxyPlot.Axes;

/// <summary>
/// ViewModel for Schedule plot
/// </summary>
public sealed class ScheduleViewModel : INotifyPropertyChanged
{
    private readonly RangeObservableCollection<ScheduledTests> _scheduledResults = new RangeObservableCollection<ScheduledTests>();
    private PlotModel _schedulePlot;
    /// <summary>
    /// Both indices start from the saved settings, so the last chosen range and data type carry
    /// over between runs.
    /// </summary>
    private int _timeSelectedIndex = Settings.Default.TimeSelectedIndexSched;
    private int _dataSelectedIndex = Settings.Default.DataSelectedIndexSched;
    private bool _noData;
    /// <summary>
    /// Kept open between calls; each ReadSharedSettings call disposes the previous view before
    /// creating a new one.
    /// </summary>
    private MemoryMappedViewAccessor _accessor;

    /// <summary>
    /// Initializes a new instance of the <see cref="ScheduleViewModel"/> class.
    /// </summary>
    public ScheduleViewModel()
    {
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Gets a collection of results to show in the side pane.
    /// </summary>
    public RangeObservableCollection<ScheduledTests> ScheduledResults
    {
        get
        {
            return _scheduledResults;
        }
    }

    /// <summary>
    /// Gets or sets the plot.
    /// </summary>
    public PlotModel SchedulePlot
    {
        get
        {
            return _schedulePlot;
        }

        set
        {
            _schedulePlot = value;
            this.RaisePropertyChanged(StringDecoder.GetString(1563746487));
        }
    }

    /// <summary>
    /// Selected time plot range
    /// </summary>
    public int TimeSelectedIndex
    {
        get
        {
            return _timeSelectedIndex;
        }

        set
        {
            _timeSelectedIndex = value;
            this.RaisePropertyChanged(StringDecoder.GetString(1563751982));
            Settings.Default.TimeSelectedIndexSched = value;
            Settings.Default.Save();
            this.RebuildPlot();
        }
    }

    /// <summary>
    /// Selected data plot type
    /// </summary>
    public int DataSelectedIndex
    {
        get
        {
            return _dataSelectedIndex;
        }

        set
        {
            _dataSelectedIndex = value;
            this.RaisePropertyChanged(StringDecoder.GetString(1563751958));
            Settings.Default.DataSelectedIndexSched = value;
            Settings.Default.Save();
            this.RebuildPlot();
        }
    }

    /// <summary>
    /// Boolean value if any results are present for selected range
    /// </summary>
    public bool NoData
    {
        get
        {
            return _noData;
        }

        set
        {
            _noData = value;
            this.RaisePropertyChanged(StringDecoder.GetString(1563749951));
        }
    }

    /// <summary>
    /// Reads the shared settings published by another process.
    /// </summary>
    public void ReadSharedSettings()
    {
        _accessor?.Dispose();
        // OpenExisting throws if no mapping with that name exists.
        using (var file = MemoryMappedFile.OpenExisting(StringDecoder.GetString(1563749906)))
        {
            _accessor = file.CreateViewAccessor();
        }
        // Only the first call initialises the history; later calls just replace the accessor.
        if (!BenchmarkHistory.IsInitialized())
        {
            // The block holds a 16-bit byte count at offset 54, followed by that many UTF-8 bytes
            // starting at offset 56; only the text before the first '|' is passed on.
            var buffer = new byte[_accessor.ReadUInt16(54L)];
            _accessor.ReadArray(56L, buffer, 0, buffer.Length);
            BenchmarkHistory.Initialize(Encoding.UTF8.GetString(buffer).Split('|')[0]);
        }
    }

    /// <summary>
    /// Update the plot.
    /// </summary>
    public void RebuildPlot()
    {
        var model = new PlotModel();
        model.DefaultColors = new List<OxyColor>()
        {
            OxyColor.FromRgb(211, 233, 245),
            OxyColor.FromRgb(32, 120, 180),
            OxyColor.FromRgb(175, 221, 138)
        };
        var dates = new List<double>();
        var values = new List<double>();
        var catvalues = new List<double>();
        var catcurrent = new List<double>();

        // Relative padding leaves room below and above the points, and panning and zoom are off so
        // the view stays fixed to the window.
        var vertAxis = new LinearAxis()
        {
            Position = AxisPosition.Left,
            IsPanEnabled = false,
            IsZoomEnabled = false,
            MinimumPadding = 0.3,
            MaximumPadding = 0.7
        };

        var timeAxis = new DateTimeAxis()
        {
            Position = AxisPosition.Bottom,
            IsPanEnabled = false,
            IsZoomEnabled = false,
        };

        var category = string.Empty;
        var catSeriesRead = new ScatterSeries();

        // Indices 0, 1 and 2 each pick one score; any other value, including 3, uses
        // write-and-read mode, but the read series is only created and shown for exactly 3.
        if (this.DataSelectedIndex == 0)
        {
            category = StringDecoder.GetString(1563746466);
        }
        else if (this.DataSelectedIndex == 1)
        {
            category = StringDecoder.GetString(1563746450);
        }
        else if (this.DataSelectedIndex == 2)
        {
            category = StringDecoder.GetString(1563746434);
        }
        else
        {
            category = StringDecoder.GetString(1563746539);
        }

        var catSeries = new ScatterSeries
        {
            Title = category,
            MarkerType = MarkerType.Circle,
        };

        if (this.DataSelectedIndex == 3)
        {
            catSeriesRead = new ScatterSeries
            {
                Title = StringDecoder.GetString(1563746515),
                MarkerType = MarkerType.Circle,
            };
        }

        DateTime time;
        // Index 1 looks back 30 days, index 2 looks back 900 days, and any other value, including
        // 0, looks back 7 days.
        switch (this.TimeSelectedIndex)
        {
            case 1:
                time = DateTime.Now.Subtract(TimeSpan.FromDays(30));
                break;
            case 2:
                time = DateTime.Now.Subtract(TimeSpan.FromDays(900));
                break;
            default:
                time = DateTime.Now.Subtract(TimeSpan.FromDays(7));
                break;
        }

        var loaded = BenchmarkHistory.GetScheduleForTimeSpan(time);
        // The side pane gets the same list the plot is drawn from, replaced in one range
        // operation.
        this.ScheduledResults.ReplaceRange(loaded);

        if (loaded.Count == 0)
        {
            this.NoData = true;
        }
        else
        {
            this.NoData = false;
        }

        foreach (var r in loaded)
        {
            var intVal = 0;
            if (this.DataSelectedIndex == 0)
            {
                intVal = r.CpuScore;
            }
            else if (this.DataSelectedIndex == 1)
            {
                intVal = r.RamScore;
            }
            else if (this.DataSelectedIndex == 2)
            {
                intVal = (int)r.ComputeResult;
            }
            else
            {
                // In write-and-read mode both values go into the list that sizes the background
                // band, so the band covers both series.
                intVal = (int)r.WriteResult;
                values.Add(r.ReadResult);
                // The read value is truncated to int like the others; marker size is 7.
                catSeriesRead.Points.Add(new ScatterPoint(Axis.ToDouble(r.Date), (int)r.ReadResult, 7));
            }

            dates.Add(Axis.ToDouble(r.Date));
            values.Add(intVal);
            catSeries.Points.Add(new ScatterPoint(Axis.ToDouble(r.Date), intVal, 7));

            catvalues.Add(Axis.ToDouble(r.Date));
            catcurrent.Add(intVal);
        }

        // With no results no band is drawn, which also keeps Min and Max from throwing on empty
        // lists.
        if (values.Count > 0 && dates.Count > 0)
        {
            var valuesSeries = new RectangleBarSeries { StrokeThickness = 0 };
            // Left clicks on the band are marked handled so the plot does not process them
            // further; other buttons pass through.
            valuesSeries.MouseDown += (e, args) =>
            {
                if (args.ChangedButton != OxyMouseButton.Left)
                {
                    return;
                }

                args.Handled = true;
            };

            // The band spans the earliest to the latest date, slightly widened: a date value of
            // 45000 gives edges 44999.55 and 45000.45, so a single result still has visible width.
            valuesSeries.Items.Add(new RectangleBarItem(dates.Min() * 0.99999, values.Max(), dates.Max() * 1.00001, values.Min()));
            model.Series.Add(valuesSeries);
        }

        // The band is added first so the scatter series draw on top of it.
        model.Series.Add(catSeries);
        if (this.DataSelectedIndex == 3)
        {
            model.Series.Add(catSeriesRead);
        }

        model.Axes.Add(timeAxis);
        model.Axes.Add(vertAxis);
        // Assigning a new model rather than editing the old one raises the change notification
        // that makes the view swap plots.
        this.SchedulePlot = model;
    }

    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
