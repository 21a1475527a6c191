/*
 * WPF view models and supporting types for a benchmark application's main window and result
 * viewer. MainWindowViewModel owns a ResultRepository, exposes shared commands, and builds the
 * initial tab list, which TabSelector maps to data templates by item type. Several of its
 * visibility flags are computed on every read from the type and serial of the object returned by
 * RemoteCalls.GetRemoteService(). Nb3WindowViewModel loads an XML result file, checks that every
 * required element carries a matching six-character hash attribute, and only then renders the
 * HTML-encoded values into ResultHtml. The rest declares runner interfaces and interop structures,
 * plus P/Invoke signatures for Windows power-management calls.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MahApps.Metro.Controls.Dialogs;
using Renvato.Info;
using static StringDecoder;

namespace Renvato.Windows
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Main window state. It owns DataStore and disposes it in Dispose. The license flags are
    /// recomputed on each read and raise no change notifications.
    /// </summary>
    public class MainWindowViewModel:INotifyPropertyChanged,IDisposable
    {
        public readonly IDialogCoordinator DialogCoordinator;
        public readonly MainWindow MainWindow;

        /// <summary>
        /// Sets ExportResultCommand, which is static, from this instance, so the view model
        /// constructed most recently decides which window and view model the export command uses.
        /// </summary>
        public MainWindowViewModel(IDialogCoordinator dialogCoordinator, MainWindow mainWindow)
        {
            MainWindow = mainWindow;
            DialogCoordinator = dialogCoordinator;
            DataStore=new ResultRepository();


            ExportResultCommand=new ResultExportCommand(mainWindow,this);
        }

        /// <summary>
        /// Shared by every instance; each constructor call replaces it.
        /// </summary>
        public static ICommand ExportResultCommand { get; private set; }

        /// <summary>
        /// These three commands are created once, when the type is initialized, and are shared by
        /// all instances.
        /// </summary>
        public static ICommand OpenUrlCommand { get; } = new OpenUrlCommand();
        public static ICommand ExitCommand { get; } = new ExitCommand();
        public static ICommand OpenWindowCommand { get; } = new DialogCommand();
        public ResultRepository DataStore { get; private set; }
        /// <summary>
        /// Stays null until SetInitialTab assigns a new collection.
        /// </summary>
        public ObservableCollection<object> Tabs
        {
            get; set;
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the new value equals the old one.
        /// </summary>
        public object SelectedTabItem
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                RaisePropertyChanged(nameof(SelectedTabItem));
            }
        }

        /// <summary>
        /// The exact type is compared, so a subclass of FingerprintedLicense would not match. The
        /// serial must also be non-empty. GetRemoteService() is called twice per read.
        /// </summary>
        public bool ShowPro
        {
            get { return RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) && !string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Serial); }
        }
        /// <summary>
        /// Same pattern as ShowPro, but for UnboundLicense.
        /// </summary>
        public bool ShowPortable
        {
            get { return RemoteCalls.GetRemoteService().GetType() == typeof(UnboundLicense) && !string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Serial); }
        }
        /// <summary>
        /// Built fresh on every read by placing the current serial between two fixed strings; no
        /// notification is raised when the serial changes.
        /// </summary>
        public string PortableBanner { get {return GetString(1563729647) + RemoteCalls.GetRemoteService().Serial + GetString(1563750683);} }
        /// <summary>
        /// True only for an ActivationLicense with a non-empty serial; the empty-serial case falls
        /// into ShowNonComm instead.
        /// </summary>
        public bool ShowComm
        {
            get { return RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense) && !string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Serial); }
        }
        /// <summary>
        /// True for None, for any FingerprintedLicense whatever its serial, and for an
        /// ActivationLicense with an empty serial. So a FingerprintedLicense with serial "A1" makes
        /// both ShowPro and ShowNonComm true.
        /// </summary>
        public bool ShowNonComm
        {
            get
            {
                return RemoteCalls.GetRemoteService().GetType() == typeof(None) ||
                       RemoteCalls.GetRemoteService().GetType() == typeof(FingerprintedLicense) ||
                       (RemoteCalls.GetRemoteService().GetType() == typeof(ActivationLicense) && string.IsNullOrEmpty(RemoteCalls.GetRemoteService().Serial));
            }
        }
        public bool ShowUpdate
        {
            get { return _showUpdate; }
            set
            {
                _showUpdate = value;
                RaisePropertyChanged(nameof(ShowUpdate));
            }
        }
        /// <summary>
        /// SetInitialTab sets this to true after choosing the first tab.
        /// </summary>
        public bool AirspaceShow
        {
            get { return _airspaceShow; }
            set
            {
                _airspaceShow = value;
                RaisePropertyChanged(nameof(AirspaceShow));
            }
        }

        public bool UpdateCheck
        {
            get { return _updateCheck; }
            set
            {
                _updateCheck = value;
                RaisePropertyChanged(nameof(UpdateCheck));
            }
        }

        private object _selectedTab;
        private bool _showUpdate;
        private bool _airspaceShow;
        private bool _updateCheck;

        #region -/- INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Replaces Tabs with a new collection. The first, non-closable tab is always added; a
        /// second is added only when the remote service is exactly None. Example: with None there
        /// are two tabs and Tabs[0] is selected. FindResource throws if a header key is missing,
        /// and the cast throws if the resource is not a string.
        /// </summary>
        public void SetInitialTab()
        {
            Tabs = new ObservableCollection<object>();
            Tabs.Add(new TabItem { Header = (string)Application.Current.FindResource(GetString(1563729716)), Path = GetString(1563750045), TabCanClose = false });

            if (RemoteCalls.GetRemoteService().GetType() == typeof(None)) 
                Tabs.Add(new TabItem { Header = (string)Application.Current.FindResource(GetString(1563739581)) , Path = GetString(1563729700), TabCanClose =false});

            SelectedTabItem = Tabs[0];
            AirspaceShow = true;
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise passes the given name to every
        /// subscriber.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Releases DataStore only when called with disposing set to true, as the public Dispose
        /// does.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DataStore.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this instance, since cleanup has already run.
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Turns a saved result file into an HTML fragment that a view binds to through ResultHtml.
    /// </summary>
    public class Nb3WindowViewModel : INotifyPropertyChanged
    {
        #region -/- INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        private string _resultHtml;

        public string ResultHtml
        {
            get { return _resultHtml; }
            set
            {
                _resultHtml = value;
                RaisePropertyChanged(nameof(ResultHtml));
            }
        }

        /// <summary>
        /// Returns true and sets ResultHtml only if all thirteen elements exist and each element's
        /// first attribute equals Checksum of its text. Any exception, including a checksum
        /// mismatch, leads to a message box and a false return, and ResultHtml keeps its previous
        /// value.
        /// </summary>
        public bool LoadNbr(string filename)
        {
            try
            {
                var doc = new System.Xml.XmlDocument();
                // With no resolver set, external DTDs and entities referenced by the file are not
                // fetched while it loads.
                doc.XmlResolver = null;
                doc.Load(filename);

                // For each tag name only the first matching element is used. If a tag is absent,
                // the indexer yields null, and the later InnerText read throws into the catch
                // block.
                var nodeBenchDate = doc.GetElementsByTagName(GetString(1563729734))[0];
                var nodeCpuClock = doc.GetElementsByTagName(GetString(1563729851))[0];
                var nodeCpuName = doc.GetElementsByTagName(GetString(1563729832))[0];
                var nodeCompletionTime = doc.GetElementsByTagName(GetString(1563729821))[0];
                var nodeId = doc.GetElementsByTagName(GetString(1563729810))[0];
                var nodeLegacyDate = doc.GetElementsByTagName(GetString(1563729799))[0];
                var nodeOsArch = doc.GetElementsByTagName(GetString(1563729914))[0];
                var nodeOsName = doc.GetElementsByTagName(GetString(1563729907))[0];
                var nodeOsVersion = doc.GetElementsByTagName(GetString(1563729890))[0];
                var nodeRamSize = doc.GetElementsByTagName(GetString(1563729879))[0];
                var nodeRunId = doc.GetElementsByTagName(GetString(1563729861))[0];
                var nodeScoreCpu = doc.GetElementsByTagName(GetString(1563725877))[0];
                var nodeScoreGpu = doc.GetElementsByTagName(GetString(1563725866))[0];
                // Each comparison is an ordinal, case-sensitive string match against the first
                // attribute, whatever that attribute is named. The && chain stops at the first
                // mismatch. An element with no attributes throws instead of returning false.
                if (Checksum(nodeBenchDate.InnerText) == nodeBenchDate.Attributes[0].Value &&
                    Checksum(nodeCpuClock.InnerText) == nodeCpuClock.Attributes[0].Value &&
                    Checksum(nodeCpuName.InnerText) == nodeCpuName.Attributes[0].Value &&
                    Checksum(nodeCompletionTime.InnerText) == nodeCompletionTime.Attributes[0].Value &&
                    Checksum(nodeId.InnerText) == nodeId.Attributes[0].Value &&
                    Checksum(nodeLegacyDate.InnerText) == nodeLegacyDate.Attributes[0].Value &&
                    Checksum(nodeOsArch.InnerText) == nodeOsArch.Attributes[0].Value &&
                    Checksum(nodeOsName.InnerText) == nodeOsName.Attributes[0].Value &&
                    Checksum(nodeOsVersion.InnerText) == nodeOsVersion.Attributes[0].Value &&
                    Checksum(nodeRamSize.InnerText) == nodeRamSize.Attributes[0].Value &&
                    Checksum(nodeRunId.InnerText) == nodeRunId.Attributes[0].Value &&
                    Checksum(nodeScoreCpu.InnerText) == nodeScoreCpu.Attributes[0].Value &&
                    Checksum(nodeScoreGpu.InnerText) == nodeScoreGpu.Attributes[0].Value)
                {
                    // Each text value is HTML-encoded before being placed into markup, so angle
                    // brackets or ampersands in the file show up as text rather than tags.
                    string benchDate = System.Net.WebUtility.HtmlEncode(nodeBenchDate.InnerText);
                    string cpuClock = System.Net.WebUtility.HtmlEncode(nodeCpuClock.InnerText);
                    string cpuName = System.Net.WebUtility.HtmlEncode(nodeCpuName.InnerText);
                    string completionTime = System.Net.WebUtility.HtmlEncode(nodeCompletionTime.InnerText);
                    string id = System.Net.WebUtility.HtmlEncode(nodeId.InnerText);
                    DateTime legacyDate = FromUnixTime(Double.Parse(nodeLegacyDate.InnerText));
                    string osArch = System.Net.WebUtility.HtmlEncode(nodeOsArch.InnerText);
                    string osName = System.Net.WebUtility.HtmlEncode(nodeOsName.InnerText);
                    string osVersion = System.Net.WebUtility.HtmlEncode(nodeOsVersion.InnerText);
                    string ramSize = System.Net.WebUtility.HtmlEncode(nodeRamSize.InnerText);
                    string runId = System.Net.WebUtility.HtmlEncode(nodeRunId.InnerText);
                    string scoreCpu = System.Net.WebUtility.HtmlEncode(nodeScoreCpu.InnerText);
                    string scoreGpu = System.Net.WebUtility.HtmlEncode(nodeScoreGpu.InnerText);
                    // WriteLine appends Environment.NewLine after each fragment, so the markup is
                    // built one line per call.
                    var sw = new System.IO.StringWriter();
                    sw.WriteLine(GetString(1563725849));
                    sw.WriteLine(GetString(1563725994));
                    sw.WriteLine(GetString(1563726120) + benchDate + GetString(1563726328));
                    sw.WriteLine(System.Net.WebUtility.HtmlEncode(legacyDate.ToString()) + GetString(1563726274));
                    sw.WriteLine(osArch + GetString(1563726274));
                    sw.WriteLine(GetString(1563726390) + osName + GetString(1563726378));
                    sw.WriteLine(GetString(1563726366) + ramSize + GetString(1563726354));
                    sw.WriteLine(GetString(1563726432) + osVersion + GetString(1563726423) + id + GetString(1563726517));
                    sw.WriteLine(GetString(1563726499) + scoreCpu + GetString(1563726472));
                    sw.WriteLine(GetString(1563726585) + cpuClock + GetString(1563726517));
                    sw.WriteLine(GetString(1563726551) + cpuName + GetString(1563726517));
                    sw.WriteLine(GetString(1563726634) + (runId + GetString(1563726274)));
                    sw.WriteLine(GetString(1563726601) + completionTime + GetString(1563726517));
                    sw.WriteLine(GetString(1563726684) + scoreGpu + GetString(1563726656));
                   
                    sw.WriteLine(GetString(1563726772));

                    // Assigned only after the whole fragment is written, so bindings never see a
                    // partial document.
                    ResultHtml = sw.ToString();
                }
                else
                {
                    // A checksum mismatch is turned into an exception so it shares the single
                    // failure path with parse and I/O errors.
                    throw new Exception();
                }
            }
            catch
            {
                // The title and message text come from application resources. MessageBoxImage.Hand
                // shows the stop icon, and the call blocks until the user closes the box.
                MessageBox.Show(Application.Current.FindResource(GetString(1563726751)).ToString(), Application.Current.FindResource(GetString(1563726730)).ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The epoch is created with an unspecified DateTimeKind, which ToLocalTime treats as UTC.
        /// Example: 86400 gives 1970-01-02 00:00 UTC, which is then shifted by the local offset.
        /// AddSeconds rounds fractional seconds to the nearest millisecond.
        /// </summary>
        private DateTime FromUnixTime(double timestamp)
        {
            var unixDateTime = new DateTime(1970, 1, 1, 0, 0, 0);
            unixDateTime = unixDateTime.AddSeconds(timestamp);
            return unixDateTime.ToLocalTime();
        }

        /// <summary>
        /// Appends a fixed suffix to the value, hashes the result, and keeps the first six
        /// characters. For example, a hash string beginning "3fa2b9c1" yields "3fa2b9". Substring
        /// throws if the hash string is shorter than six characters.
        /// </summary>
        private string Checksum(string value)
        {
            return Md5Hash(value + GetString(1563726841)).Substring(0, 6);
        }

        /// <summary>
        /// Encodes the input as UTF-8, takes the 16-byte MD5 digest, and formats each byte in order
        /// with the same format string. The stored checksums must use the same letter case this
        /// formatting produces.
        /// </summary>
        private string Md5Hash(string input)
        {
                // Step 1, calculate MD5 hash from input
                System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);
                md5.Dispose();

                // Step 2, convert byte array to hex string
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (byte t in hash)
                {
                    sb.Append(t.ToString(GetString(1563726825)));
                }
                return sb.ToString();
        }

        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Plain value holder for one result's display fields; it raises no change notifications.
    /// </summary>
    public class ResultData
    {
        private Color _legendColor;
        private string _date;
        private string _cpu;
        private string _cpuClock;
        private string _gpu;
        private string _ram;

        public ResultData()
        {
        }

        public Color LegendColor
        {
            get { return _legendColor; }
            set { _legendColor = value; }
        }

        public string Date
        {
            get { return _date; }
            set { _date = value; }
        }

        public string Cpu
        {
            get { return _cpu; }
            set { _cpu = value; }
        }

        public string CpuClock
        {
            get { return _cpuClock; }
            set { _cpuClock = value; }
        }

        public string Gpu
        {
            get { return _gpu; }
            set { _gpu = value; }
        }

        public string Ram
        {
            get { return _ram; }
            set { _ram = value; }
        }
    }
    /// <summary>
    /// Header raises PropertyChanged when set; Result and ResultHTML are auto-properties with no
    /// notification.
    /// </summary>
    public class ResultItem
    {
        #region -/- INotifyPropertyChanged members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private object _header;

        /// <summary>
        /// Public field that defaults to true, unlike TabItem.TabCanClose, which defaults to false
        /// unless set.
        /// </summary>
        public bool TabCanClose = true;

        public object Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }

        public object Result { get; set; }

        public string ResultHTML { get; set; }

        public virtual void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Describes a fixed tab by header text and path; SetInitialTab creates these with TabCanClose
    /// set to false.
    /// </summary>
    public sealed class TabItem
    {
        public string Header { get; set; }
        public string Path { get; set; }
        public bool TabCanClose { get; set; }
    }
    /// <summary>
    /// Holds the three templates, which are assigned as properties, usually from XAML, before
    /// selection runs.
    /// </summary>
    public class TabSelector : DataTemplateSelector
    {
        public TabSelector() { }

        public DataTemplate StartTemplate { get; set; }
        public DataTemplate CompareTemplate { get; set; }
        public DataTemplate ResultsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Matches exact runtime types: TabItem gives StartTemplate, CompareItem gives
            // CompareTemplate, and everything else, including ResultItem and subclasses of either
            // type, gives ResultsTemplate. A null item throws at GetType.
            return item.GetType() == typeof(TabItem) ? StartTemplate : item.GetType() == typeof(CompareItem) ? CompareTemplate : ResultsTemplate;
        }
    }
}

/// <summary>
/// Untyped runner contract: report readiness, return a result as object, and return to the initial
/// state.
/// </summary>
internal interface IRunnable
{
    bool IsReady();
    object GetResult();
    void Reset();
}

/// <summary>
/// Adds Start from IExecutable and hides the untyped GetResult with one that returns TResult.
/// </summary>
internal interface IResultRunnable<TResult> : IRunnable, IExecutable
{
    new TResult GetResult();
}

internal struct Dimensions
{
    public int Width;
    public int Height;
}

/// <summary>
/// Typed provider: its GetRunnable hides the base method with one that returns the generic runner.
/// </summary>
internal interface IResultRunnableProvider<TResult> : IRunnableProvider
{
    new IResultRunnable<TResult> GetRunnable();
}

/// <summary>
/// Byte-addressed device access with status, flush and cloning. Reads return through out and writes
/// take the byte by ref. Disposal is required through IDisposable.
/// </summary>
internal interface IRawDevice : IDisposable
{
    int GetStatus();
    void ReadByte(int offset, out byte value);
    void WriteByte(int offset, ref byte value);
    void Flush();
    IRawDevice Clone();
}

internal interface IExecutable
{
    void Start();
}

internal interface IRunnableProvider
{
    IRunnable GetRunnable();
}

/// <summary>
/// Sequential layout with 8-byte packing. The array is marshaled inline as 20 ProcessorPowerInfo
/// elements directly after the two uints.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct FanSpeedInfo
{
    public uint ProcessorCount;
    public uint Flags;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public ProcessorPowerInfo[] Processors;
}

/// <summary>
/// C# structs default to sequential layout, so the four ints marshal in declared order: left, top,
/// right, bottom.
/// </summary>
internal struct Rect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

/// <summary>
/// Twelve consecutive ints, 48 bytes, with no padding between them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct ProcessorPowerInfo
{
    public int Value1;
    public int Value2;
    public int Value3;
    public int Value4;
    public int Value5;
    public int Value6;
    public int Value7;
    public int Value8;
    public int Value9;
    public int Value10;
    public int Value11;
    public int Value12;
}

/// <summary>
/// Two ints marshaled in order; iSize holds a size value that is read or written alongside
/// iTemperature.
/// </summary>
internal struct ADLTemperature
{
    public int iSize;
    public int iTemperature;
}

/// <summary>
/// A version word followed by 33 uints stored inline, not as a pointer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuCounterInfo
{
    public uint version;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
    public uint[] utilization;
}

/// <summary>
/// Opaque wrapper that has the size of a pointer, so it can stand in for a native handle in interop
/// signatures.
/// </summary>
internal struct GpuHandle
{
    private readonly IntPtr handle;
}

/// <summary>
/// A version word followed by 288 inline uints, so the struct marshals as one contiguous 1156-byte
/// block.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuPerformanceInfo
{
    public uint Version;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 288)]
    public uint[] Entries;
}

/// <summary>
/// Same pointer-sized opaque wrapper as GpuHandle, kept as a separate type.
/// </summary>
internal struct RegistrationHandle
{
    private readonly IntPtr handle;
}

internal struct ThrottleLimits
{
    public int Value1;
    public int Value2;
    public int Value3;
    public int Value4;
    public int Value5;
    public int Value6;
}

internal static partial class NativePowerApi
{
    /// <summary>
    /// Both overloads bind to the same native entry point and differ only in the output struct. The
    /// Windows API returns an NTSTATUS code, with 0 meaning success, and outputBufferSize tells it
    /// how many bytes it may write.
    /// </summary>
    [DllImport("powrprof.dll", EntryPoint = "CallNtPowerInformation")]
    internal static extern uint CallNtPowerInformation(PowerInformationType informationLevel, IntPtr inputBuffer, uint inputBufferSize, out SystemPowerCapabilities output, uint outputBufferSize);

    [DllImport("powrprof.dll", EntryPoint = "CallNtPowerInformation")]
    internal static extern uint CallNtPowerInformation(PowerInformationType informationLevel, IntPtr inputBuffer, uint inputBufferSize, out SystemBatteryState output, uint outputBufferSize);

    /// <summary>
    /// LPStruct marshals the out Guid as a pointer to a GUID that the native call fills.
    /// </summary>
    [DllImport("powrprof.dll", EntryPoint = "PowerGetActiveScheme")]
    internal static extern void PowerGetActiveScheme(IntPtr userRootPowerKey, [MarshalAs(UnmanagedType.LPStruct)] out Guid activePolicyGuid);

    /// <summary>
    /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error after a
    /// failed registration.
    /// </summary>
    [DllImport("User32", EntryPoint = "RegisterPowerSettingNotification", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern int RegisterPowerSettingNotification(IntPtr recipient, ref Guid powerSettingGuid, int flags);

    /// <summary>
    /// Returns the thread's previous execution state, so callers can restore it later.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "SetThreadExecutionState", SetLastError = true)]
    internal static extern Microsoft.WindowsAPICodePack.ApplicationServices.ExecutionStates SetThreadExecutionState(Microsoft.WindowsAPICodePack.ApplicationServices.ExecutionStates executionStates);

    /// <summary>
    /// 4-byte packing keeps this header compact; in the native message the setting's data bytes
    /// follow DataLength.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PowerSettingBroadcast
    {
        public Guid SettingGuid;
        public int DataLength;
    }

    public struct ProcessorRange
    {
        public uint Min;
        public uint Max;
    }

    /// <summary>
    /// Each bool is marshaled as a single byte via I1 instead of the default four-byte BOOL,
    /// keeping the following fields at their expected offsets.
    /// </summary>
    public struct SystemBatteryState
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool AcOnline;
        [MarshalAs(UnmanagedType.I1)]
        public bool BatteryPresent;
        [MarshalAs(UnmanagedType.I1)]
        public bool Charging;
        [MarshalAs(UnmanagedType.I1)]
        public bool Discharging;
        public byte Level1;
        public byte Level2;
        public byte Level3;
        public byte Level4;
        public uint MaxCapacity1;
        public uint MaxCapacity2;
        public uint Capacity1;
        public uint Capacity2;
        public uint Threshold1;
        public uint Threshold2;
    }

    /// <summary>
    /// Field order and the I1 one-byte bools set the marshaled layout. The reserved arrays and
    /// ProcessorRanges are inlined with fixed lengths of 3, 8 and 3.
    /// </summary>
    public struct SystemPowerCapabilities
    {
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag01;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag02;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag03;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag04;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag05;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag06;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag07;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag08;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag09;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag10;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag11;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag12;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag13;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag14;
        [MarshalAs(UnmanagedType.I1)]
        public bool Flag15;
        public byte Mode1;
        public byte Mode2;
        [MarshalAs(UnmanagedType.I1)]
        public bool Enabled;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Reserved1;
        [MarshalAs(UnmanagedType.I1)]
        public bool Active;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Reserved2;
        [MarshalAs(UnmanagedType.I1)]
        public bool SystemBatteriesPresent;
        [MarshalAs(UnmanagedType.I1)]
        public bool Locked;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public ProcessorRange[] ProcessorRanges;
        public PowerActionPolicy ActionPolicy1;
        public PowerActionPolicy ActionPolicy2;
        public PowerActionPolicy ActionPolicy3;
        public PowerActionPolicy ActionPolicy4;
        public PowerActionPolicy ActionPolicy5;
    }
}

/// <summary>
/// A pair of ints with no padding, 8 bytes in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct ProcessorRecord
{
    public int Number;
    public int Value;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuLoadEntry
{
    /// <summary>
    /// bIsPresent has no MarshalAs attribute, so it marshals as a four-byte BOOL, followed by a
    /// four-byte int.
    /// </summary>
    public bool bIsPresent;
    public int percentage;
}

/// <summary>
/// A count followed by five inline uints.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct BatteryInfo
{
    public uint Count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public uint[] Items;
}

[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuTemperatureEntry
{
    public ThermalZone Header;
    public uint Flags;
    public uint Minimum;
    public uint currentTemp;
    public ThermalLimit Limit;
}

/// <summary>
/// Version and count, then three inline GpuTemperatureEntry values.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuTemperatureInfo
{
    public uint version;
    public uint count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public GpuTemperatureEntry[] sensor;
}

/// <summary>
/// A count followed by 20 inline ProcessorRecord pairs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct VoltageInfo
{
    public uint Count;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public ProcessorRecord[] Records;
}

/// <summary>
/// Version and flags, then eight inline GpuLoadEntry values.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct GpuUsageInfo
{
    public uint version;
    public uint Flags;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public GpuLoadEntry[] utilization;
}

/// <summary>
/// Each ByValTStr string is a fixed inline buffer of 256 characters. The struct's default charset
/// is Ansi, so longer strings are cut to fit a terminator.
/// </summary>
internal struct AdapterInfo
{
    public int iSize;
    public int iAdapterIndex;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strUDID;
    public int iBusNumber;
    public int iDeviceNumber;
    public int iFunctionNumber;
    public int iVendorID;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strAdapterName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strDisplayName;
    public int iPresent;
    public int iExist;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strDriverPath;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strDriverPathExt;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
    public string strPNPString;
    public int iOSDisplayIndex;
}

/// <summary>
/// Size, version and flags, then two fixed 64-character inline text buffers.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8)]
internal struct ThermalInfo
{
    public uint Size;
    public uint Version;
    public uint Flags;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string Name;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
    public string Details;
}

/// <summary>
/// Ten consecutive ints with default sequential layout.
/// </summary>
internal struct PerformanceCounters
{
    public int Counter1;
    public int Counter2;
    public int Counter3;
    public int Counter4;
    public int Counter5;
    public int Counter6;
    public int Counter7;
    public int Counter8;
    public int Counter9;
    public int Counter10;
}
