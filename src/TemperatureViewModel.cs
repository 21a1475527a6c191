/*
 * A view model that reads CPU sensor text from a named shared-memory block and GPU data from
 * native vendor functions. It publishes readings as bindable strings and a collection, and charts
 * stored history with OxyPlot. OpenSharedMemory must run before OnSensorTimerElapsed, because it
 * creates the view accessor the handler reads. Each tick refills _temperatureList, then copies it
 * into Temperatures on the UI dispatcher. Changing a chart option saves it to Settings and calls
 * RebuildPlot, which queries BenchmarkHistory again.
 */
using LiteDB;
using Microsoft.Win32.SafeHandles;
using Renvato.Info;
using Renvato.Model.Pro;
using Settings = Renvato.Properties.Settings;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;

public sealed class TemperatureViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Created by OpenSharedMemory. It stays null until then, so reading sensors first would fail.
    /// </summary>
    private MemoryMappedViewAccessor _memoryMappedViewAccessor;

    private string _cpuTemp = "N/A";

    private string _gpuTemp = "N/A";

    /// <summary>
    /// Scratch list filled on the timer thread. It is copied into Temperatures only through the
    /// dispatcher.
    /// </summary>
    private readonly List<ComponentValuePair> _temperatureList = new List<ComponentValuePair>();

    private RangeObservableCollection<ComponentValuePair> _temperatures = new RangeObservableCollection<ComponentValuePair>();

    private string _cpu = "CPU (% Processor Time)";

    private string _gpu = "GPU (% Busy)";

    private string _cpuUsage;

    private PlotModel _temperaturePlot;

    private bool _noData;

    /// <summary>
    /// The three chart options start from the saved Settings values, so the last choices survive a
    /// restart.
    /// </summary>
    private int _timeSelectedIndex = Settings.Default.TimeSelectedIndex;

    private int _dataSelectedIndex = Settings.Default.DataSelectedIndex;

    private bool _trendChecked = Settings.Default.TrendChecked;

    public event PropertyChangedEventHandler PropertyChanged;

    public TemperatureViewModel() { }

    #region Properties

    public RangeObservableCollection<ComponentValuePair> Temperatures => _temperatures;

    public PlotModel TemperaturePlot
    {
        get => _temperaturePlot;
        set
        {
            _temperaturePlot = value;
            RaisePropertyChanged(nameof(TemperaturePlot));
        }
    }

    public string CpuTemp
    {
        get => _cpuTemp;
        set
        {
            _cpuTemp = value;
            RaisePropertyChanged(nameof(CpuTemp));
        }
    }

    public string GpuTemp
    {
        get => _gpuTemp;
        set
        {
            _gpuTemp = value;
            RaisePropertyChanged(nameof(GpuTemp));
        }
    }

    public string Cpu
    {
        get => _cpu;
        set
        {
            _cpu = value;
            RaisePropertyChanged(nameof(Cpu));
        }
    }

    public string Gpu
    {
        get => _gpu;
        set
        {
            _gpu = value;
            RaisePropertyChanged(nameof(Gpu));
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

    public int TimeSelectedIndex
    {
        get => _timeSelectedIndex;
        set
        {
            // Settings are saved on every change, and then the chart is rebuilt with the new time
            // window.
            _timeSelectedIndex = value; 
            RaisePropertyChanged(nameof(TimeSelectedIndex));

            Settings.Default.TimeSelectedIndex = value;
            Settings.Default.Save();

            RebuildPlot();
        }
    }

    public int DataSelectedIndex
    {
        get => _dataSelectedIndex;
        set
        {
            _dataSelectedIndex = value;
            RaisePropertyChanged(nameof(DataSelectedIndex));

            Settings.Default.DataSelectedIndex = value;
            Settings.Default.Save();

            RebuildPlot();
        }
    }

    public bool TrendChecked
    {
        get => _trendChecked;
        set
        {
            _trendChecked = value;
            RaisePropertyChanged(nameof(TrendChecked));

            Settings.Default.TrendChecked = value;
            Settings.Default.Save();

            RebuildPlot();
        }
    }

    #endregion

    /// <summary>
    /// Maps the block named below and keeps a view accessor for the timer handler. OpenExisting
    /// throws if no process has created the block. The CPU ID is stored at most once, and only for
    /// the two license types when a product key is set.
    /// </summary>
    public void OpenSharedMemory()
    {
        // Get CPU temperature
        MemoryMappedFile memoryMappedFile = MemoryMappedFile.OpenExisting("PCMark8GUIClient");
        _memoryMappedViewAccessor = memoryMappedFile.CreateViewAccessor();
        if (RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) || RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense))
        {
            if (!string.IsNullOrEmpty(RemoteCalls.GetRemoteService().productKey))
            {
                if (!BenchmarkHistory.HaveCpuId())
                {
                    // The layout has a 16-bit byte length at offset 54 and UTF-8 text starting at
                    // offset 56. The first '|' field of that text is taken as the CPU ID.
                    byte[] buffer = new byte[_memoryMappedViewAccessor.ReadUInt16(54)];
                    _memoryMappedViewAccessor.ReadArray(56L, buffer, 0, buffer.Length);
                    BenchmarkHistory.SetCpuId(Encoding.UTF8.GetString(buffer).Split('|')[0]);
                }
            }
        }
    }

    /// <summary>
    /// Each call rebuilds the whole reading list. CPU values always come from shared memory. GPU
    /// values come from at most one of the two native branches, chosen by a substring of the GPU
    /// name.
    /// </summary>
    public void OnSensorTimerElapsed(object sender, ElapsedEventArgs e)
    {
        _temperatureList.Clear();

        // Get CPU temperature
        byte[] dataBuffer = new byte[_memoryMappedViewAccessor.ReadUInt16(54L)];
        _memoryMappedViewAccessor.ReadArray(56L, dataBuffer, 0, dataBuffer.Length);

        string cpuTemps = Encoding.UTF8.GetString(dataBuffer);

        float cpuTempMax = 0;
        float cpuLoad = 0;

        // The first '|' field is the CPU ID, so it is skipped. Each remaining entry has the form
        // name±value.
        foreach (string sensorEntry in cpuTemps.Split('|').Skip(1))
        {
            string[] results = sensorEntry.Split('±');
            float temp = float.Parse(results[1]);

            // Names containing "Max" or "Package" count as temperatures, and the highest of them
            // is kept. Any other entry counts as load, and the last one read wins. For example,
            // "id|Core Max±71.5|Package±68|Total±23.4" gives a maximum of 71.5 and a load of 23.4,
            // shown as "23".
            if (results[0].Contains("Max") || results[0].Contains("Package"))
            {
                _temperatureList.Add(new ComponentValuePair(results[0] + ": ", temp.ToString(CultureInfo.InvariantCulture)));

                if (cpuTempMax < temp)
                    cpuTempMax = temp;
            }
            else
            {
                _temperatureList.Add(new ComponentValuePair(results[0] + StringDecoder.GetString(1563747166), temp.ToString(CultureInfo.InvariantCulture)));
                cpuLoad = temp;
            }
        }

        // A maximum below 1, including the case where there are no temperature entries, is shown
        // as "N/A".
        CpuTemp = cpuTempMax < 1 ? "N/A" : cpuTempMax.ToString(StringDecoder.GetString(1563747154));
        _cpuUsage = Math.Round(cpuLoad).ToString(CultureInfo.InvariantCulture);
        Cpu = StringDecoder.GetString(1563747146) + _cpuUsage + "%";

        // Get GPU temperature
        if (SystemInfo.GetGpuName().ToLower().Contains(StringDecoder.GetString(1563747255)))
        {
            // The buffer is sized for three sensor entries, and up to 64 device handles.
            var sensorData = new GpuTemperatureInfo { version = NativeHardwareApi.GpuTemperatureInfoVersion, count = 3u, sensor = new GpuTemperatureEntry[3] };
            var gpus = new GpuHandle[64];

            int gpuCount = 0;
            // If getDeviceCount is not loaded, gpuCount stays 0 and no device is read.
            NativeHardwareApi.getDeviceCount?.Invoke(gpus, out gpuCount);

            foreach (var gpu in gpus.Take(gpuCount))
            {
                if (NativeHardwareApi.getTemperatureData(gpu, 15, ref sensorData) == 0)
                {
                    // GpuTemp is overwritten for each sensor, so the last sensor of the last
                    // device is the one displayed.
                    for (int i = 0; i < sensorData.count; i++)
                    {
                        _temperatureList.Add(new ComponentValuePair(StringDecoder.GetString(1563747237), sensorData.sensor[i].currentTemp.ToString()));

                        GpuTemp = sensorData.sensor[i].currentTemp < 1 ? "N/A" : sensorData.sensor[i].currentTemp.ToString();
                    }
                }

                // Get GPU load
                var gpuUsage = new GpuUsageInfo { version = NativeHardwareApi.GpuUsageInfoVersion, utilization = new GpuLoadEntry[8] };

                // Prefers the usage call and reads slot 0 only when it is marked present. If that
                // call is missing or fails, it falls back to the counter call, slot 2.
                if (NativeHardwareApi.getGpuUsageInfo != null && NativeHardwareApi.getGpuUsageInfo(gpu, ref gpuUsage) == 0)
                {
                    if (gpuUsage.utilization[0].bIsPresent)
                    {
                        _temperatureList.Add(new ComponentValuePair("GPU" + ": ", gpuUsage.utilization[0].percentage.ToString()));

                        Gpu = "GPU" + " (% Busy): " + gpuUsage.utilization[0].percentage + "%";
                    }
                }
                else
                {
                    var gpuCounters = new GpuCounterInfo { version = NativeHardwareApi.GpuCounterInfoVersion, utilization = new uint[33] };
                    if (NativeHardwareApi.getGpuCounterInfo != null && NativeHardwareApi.getGpuCounterInfo(gpu, ref gpuCounters) == 0)
                    {
                        _temperatureList.Add(new ComponentValuePair("GPU" + ": ", gpuCounters.utilization[2].ToString()));

                        Gpu = "GPU" + " (% Busy): " + gpuCounters.utilization[2] + "%";
                    }
                }
            }
        }
        else if (SystemInfo.GetGpuName().ToLower().Contains(StringDecoder.GetString(1563747320)) && NativeMethods.ADL_Main_Control_Create(1) == 0)
        {
            int count = 0;
            NativeMethods.ADL_Adapter_NumberOfAdapters_Get(ref count);

            if (count > 0)
            {
                var info = new AdapterInfo[count];
                if (NativeMethods.ADL_Adapter_AdapterInfo_Get(info) == 0)
                {
                    for (var i = 0; i < count; i++)
                    {
                        // Only adapters with a non-empty UDID and this vendor ID are read. As with
                        // the other branch, the last match sets GpuTemp.
                        if (!string.IsNullOrEmpty(info[i].strUDID) && info[i].iVendorID == 4098)
                        {
                            var temperature = new ADLTemperature();

                            if (NativeMethods.ADL_Overdrive5_Temperature_Get(info[i].iAdapterIndex, 0, ref temperature) == 0)
                            {
                                // The reading is in thousandths of a degree, so 65000 becomes 65.
                                int amdGpuTemp = (int)Math.Round(temperature.iTemperature * 0.001f);
                                _temperatureList.Add(new ComponentValuePair(StringDecoder.GetString(1563747237), amdGpuTemp.ToString()));
                                GpuTemp = amdGpuTemp < 1 ? "N/A" : amdGpuTemp.ToString();
                            }
                        }
                    }
                }
            }
        }

        // Update UI
        Application.Current.Dispatcher.Invoke(UpdateTemperatures);
    }

    /// <summary>
    /// Builds a new PlotModel from stored readings filtered by time window and load, then assigns
    /// it to TemperaturePlot so the view refreshes. Temperature and load share the left axis, and
    /// an optional regression line is added over the temperatures.
    /// </summary>
    public void RebuildPlot()
    {
        var plotModel = new PlotModel { DefaultColors = new List<OxyColor>()
        {
            OxyColor.FromRgb(32, 120, 180),
            OxyColor.FromRgb(166, 206, 227),
            OxyColor.FromRgb(175, 221, 138)
        }};
        var dates = new List<double>();
        var temps = new List<double>();

        var valueAxis = new LinearAxis { Position = AxisPosition.Left, IsPanEnabled = false, IsZoomEnabled = false };
        var dateXAxis = new DateTimeAxis { Position = AxisPosition.Bottom, IsPanEnabled = false, IsZoomEnabled = false };

        var cpuUsageSeries = new ScatterSeries { Title = "CPU Usage" };
        var cpuTempSeries = new ScatterSeries { Title = "CPU Temp" };

        DateTime fromDate;

        // Index 1 means 7 days, 2 means 30 days and 3 means 900 days. Any other value, 0 included,
        // means the last day.
        switch (TimeSelectedIndex)
        {
            case 1:
                fromDate = DateTime.Now.Subtract(TimeSpan.FromDays(7));
                break;
            case 2:
                fromDate = DateTime.Now.Subtract(TimeSpan.FromDays(30));
                break;
            case 3:
                fromDate = DateTime.Now.Subtract(TimeSpan.FromDays(900));
                break;
            default:
                fromDate = DateTime.Now.Subtract(TimeSpan.FromDays(1));
                break;
        }

        Func<Temperature, bool> dataSelection;
        // Index 1 keeps loads above 60 and index 2 keeps loads below 10. The default keeps every
        // load up to 100.
        switch (DataSelectedIndex)
        {
            case 1:
                dataSelection = e => e.Load > 60;
                break;
            case 2:
                dataSelection = e => e.Load < 10;
                break;
            default:
                dataSelection = e => e.Load <= 100;
                break;
        }

        var temperatures = BenchmarkHistory.GetTemperatures(fromDate, dataSelection);

        // NoData is set before plotting. An empty result still produces a plot, with empty series
        // and no trend line.
        if (temperatures.Count == 0)
        {
            NoData = true;
        }
        else
        {
            NoData = false;
        }

        foreach (var temperature in temperatures)
        {
            cpuTempSeries.Points.Add(new ScatterPoint(Axis.ToDouble(temperature.Date), temperature.Temp, 1));
            cpuUsageSeries.Points.Add(new ScatterPoint(Axis.ToDouble(temperature.Date), temperature.Load, 1));
            // Adds a zero-size point at the current time with value 100, which stretches the axes
            // to now and to 100 without drawing a marker. It is added once per reading.
            cpuUsageSeries.Points.Add(new ScatterPoint(Axis.ToDouble(DateTime.Now), 100, 0));
            dates.Add(Axis.ToDouble(temperature.Date));
            temps.Add(temperature.Temp);
        }

        plotModel.Series.Add(cpuTempSeries);
        plotModel.Series.Add(cpuUsageSeries);

        if (temperatures.Count > 0 && TrendChecked)
        {
            var lineSeries = new LineSeries { Title = "Trend (Linear Regression)" };

            // Fits temperature against the dates as axis doubles, which are in days. The line runs
            // from the earliest to the latest date. For example, with slope 0.5 and a value of 60
            // at the first date, a span of 4 days ends at 62. Because it rises, the line is drawn
            // in IndianRed.
            LinearRegression.ComputeLinearFit(dates.ToArray(), temps.ToArray(), 0, dates.Count, out _, out var intercept, out var slope);

            var start = slope * dates.Min() + intercept;
            var end = slope * dates.Max() + intercept;

            lineSeries.Points.Add(new DataPoint(dates.Min(), start));
            lineSeries.Points.Add(new DataPoint(dates.Max(), end));

            if (start < end)
            {
                lineSeries.Color = OxyColors.IndianRed;
            }

            plotModel.Series.Add(lineSeries);
        }

        plotModel.Axes.Add(dateXAxis);
        plotModel.Axes.Add(valueAxis);

        TemperaturePlot = plotModel;
    }

    /// <summary>
    /// Property setters call this after storing the new value, so bindings read the updated field.
    /// </summary>
    public void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private void UpdateTemperatures()
    {
        // Replaces the whole collection with the current snapshot in one range operation.
        Temperatures.ReplaceRange(_temperatureList);
    }
}
