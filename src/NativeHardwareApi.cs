using System;
using System.Runtime.InteropServices;
using System.Text;

internal sealed class NativeHardwareApi
{
    static public readonly uint GpuTemperatureInfoVersion;
    static public readonly uint GpuPerformanceInfoVersion;
    static public readonly uint GpuUsageInfoVersion;
    static public readonly uint GpuCounterInfoVersion;
    static public readonly uint FanSpeedInfoVersion;
    static public readonly uint BatteryInfoVersion;
    static public readonly uint ThermalInfoVersion;
    static public readonly uint VoltageInfoVersion;

    private static readonly bool available;
    private static readonly ResolveExportDelegate resolveExport;
    private static readonly InitializeDelegate initialize;
    private static readonly DeviceNameDelegate deviceName;
    private static readonly HostNameDelegate hostName;

    public static readonly TemperatureDataDelegate getTemperatureData;
    public static readonly DeviceHandleDelegate getDeviceHandle;
    public static readonly EnumerateDevicesDelegate enumerateDevices;
    public static readonly DeviceCountDelegate getDeviceCount;
    public static readonly IntValueDelegate getIntValue;
    public static readonly GpuPerformanceInfoDelegate getGpuPerformanceInfo;
    public static readonly GpuUsageInfoDelegate getGpuUsageInfo;
    public static readonly GpuCounterInfoDelegate getGpuCounterInfo;
    public static readonly FanSpeedDelegate getFanSpeed;
    public static readonly VoltageDelegate getVoltage;
    public static readonly BatteryInfoDelegate getBatteryInfo;
    public static readonly ThermalInfoDelegate getThermalInfo;
    public static readonly ClockSpeedsDelegate getClockSpeeds;

    private NativeHardwareApi()
    {
    }

    static NativeHardwareApi()
    {
        GpuTemperatureInfoVersion = (uint)(Marshal.SizeOf(typeof(GpuTemperatureInfo)) | 0x00010000);
        GpuPerformanceInfoVersion = (uint)(Marshal.SizeOf(typeof(GpuPerformanceInfo)) | 0x00020000);
        GpuUsageInfoVersion = (uint)(Marshal.SizeOf(typeof(GpuUsageInfo)) | 0x00010000);
        GpuCounterInfoVersion = (uint)(Marshal.SizeOf(typeof(GpuCounterInfo)) | 0x00010000);
        FanSpeedInfoVersion = (uint)(Marshal.SizeOf(typeof(FanSpeedInfo)) | 0x00020000);
        BatteryInfoVersion = (uint)(Marshal.SizeOf(typeof(BatteryInfo)) | 0x00020000);
        ThermalInfoVersion = (uint)(Marshal.SizeOf(typeof(ThermalInfo)) | 0x00010000);
        VoltageInfoVersion = (uint)(Marshal.SizeOf(typeof(VoltageInfo)) | 0x00010000);

        NativeBinder.GetDelegate<ResolveExportDelegate>(new DllImportAttribute(GetLibraryName())
        {
            CallingConvention = CallingConvention.Cdecl,
            PreserveSig = true,
            EntryPoint = StringDecoder.GetString(1563739868)
        }, out resolveExport);

        // The library may be missing or incomplete on this machine
        try
        {
            LoadExport<InitializeDelegate>(22079528u, out initialize);
        }
        catch (DllNotFoundException)
        {
            return;
        }
        catch (EntryPointNotFoundException)
        {
            return;
        }
        catch (ArgumentNullException)
        {
            return;
        }

        if (initialize() == ApiStatus.Ok)
        {
            LoadExport<TemperatureDataDelegate>(3814984278u, out getTemperatureData);
            LoadExport<DeviceNameDelegate>(3471740575u, out deviceName);
            LoadExport<DeviceHandleDelegate>(2596131853u, out getDeviceHandle);
            LoadExport<EnumerateDevicesDelegate>(888116486u, out enumerateDevices);
            LoadExport<DeviceCountDelegate>(3853292063u, out getDeviceCount);
            LoadExport<IntValueDelegate>(1600160533u, out getIntValue);
            LoadExport<GpuPerformanceInfoDelegate>(467050313u, out getGpuPerformanceInfo);
            LoadExport<GpuUsageInfoDelegate>(1625215725u, out getGpuUsageInfo);
            LoadExport<GpuCounterInfoDelegate>(412753887u, out getGpuCounterInfo);
            LoadExport<FanSpeedDelegate>(3658748736u, out getFanSpeed);
            LoadExport<VoltageDelegate>(2300551342u, out getVoltage);
            LoadExport<BatteryInfoDelegate>(2001381762u, out getBatteryInfo);
            LoadExport<ThermalInfoDelegate>(4182877393u, out getThermalInfo);
            LoadExport<HostNameDelegate>(17121189u, out hostName);
            LoadExport<ClockSpeedsDelegate>(769635950u, out getClockSpeeds);
            available = true;
        }
    }

    public static ApiStatus GetDeviceName(GpuHandle handle, out string name)
    {
        StringBuilder buffer = new StringBuilder(64);
        ApiStatus status;
        if (deviceName != null)
        {
            status = deviceName(handle, buffer);
        }
        else
        {
            status = ApiStatus.FunctionNotFound;
        }
        name = buffer.ToString();
        return status;
    }

    public static ApiStatus GetHostName(out string name)
    {
        StringBuilder buffer = new StringBuilder(64);
        ApiStatus status;
        if (hostName != null)
        {
            status = hostName(buffer);
        }
        else
        {
            status = ApiStatus.FunctionNotFound;
        }
        name = buffer.ToString();
        return status;
    }

    /// <summary>
    /// Name of the native library for the current process bitness
    /// </summary>
    private static string GetLibraryName()
    {
        return (IntPtr.Size == 4) ? "nvapi.dll" : "nvapi64.dll";
    }

    /// <summary>
    /// Load the unmanaged method into a delegate if possible
    /// </summary>
    private static void LoadExport<M>(uint token, out M method)
        where M : class
    {
        IntPtr funcaddr = resolveExport(token);
        if (funcaddr != IntPtr.Zero)
        {
            method = Marshal.GetDelegateForFunctionPointer(funcaddr, typeof(M)) as M;
        }
        else
        {
            method = default(M);
        }
    }

    /// <summary>
    /// Whether the library has been initialized and all methods resolved
    /// </summary>
    public static bool IsAvailable()
    {
        return available;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate ApiStatus DeviceNameDelegate(GpuHandle p0, StringBuilder p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus ClockSpeedsDelegate(GpuHandle p0, out uint p1, out uint p2, out uint p3, out uint p4);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus IntValueDelegate(GpuHandle p0, out int p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus ThermalInfoDelegate(DisplayHandle p0, [In] [Out] ref ThermalInfo p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus FanSpeedDelegate(GpuHandle p0, int p1, ref FanSpeedInfo p2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus VoltageDelegate(GpuHandle p0, int p1, ref VoltageInfo p2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate IntPtr ResolveExportDelegate(uint p0);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate ApiStatus InitializeDelegate();

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus BatteryInfoDelegate(DisplayHandle p0, ref BatteryInfo p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus DeviceCountDelegate([Out] GpuHandle[] p0, out int p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus EnumerateDevicesDelegate(DisplayHandle p0, [Out] GpuHandle[] p1, out uint p2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus GpuPerformanceInfoDelegate(GpuHandle p0, ref GpuPerformanceInfo p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus GpuUsageInfoDelegate(GpuHandle p0, ref GpuUsageInfo p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus TemperatureDataDelegate(GpuHandle p0, int p1, ref GpuTemperatureInfo p2);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus GpuCounterInfoDelegate(GpuHandle p0, ref GpuCounterInfo p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus DeviceHandleDelegate(int p0, ref DisplayHandle p1);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate ApiStatus HostNameDelegate(StringBuilder p0);
}
