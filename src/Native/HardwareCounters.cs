using System;
using System.Runtime.InteropServices;

/// <summary>
/// Windows functions that SystemInfo and ServiceRestartPage call
/// </summary>
internal static class HardwareCounters
{
    /// <summary>
    /// GetPhysicallyInstalledSystemMemory: the installed memory in KB
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "GetPhysicallyInstalledSystemMemory", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool GetPhysicallyInstalledSystemMemory(out long totalMemoryInKilobytes);

    /// <summary>
    /// NtQuerySystemInformation: returns an NTSTATUS
    /// </summary>
    [DllImport("ntdll.dll", EntryPoint = "NtQuerySystemInformation")]
    internal static extern int NtQuerySystemInformation(int systemInformationClass, IntPtr systemInformation, int systemInformationLength, ref int returnLength);

    [DllImport("shell32.dll", EntryPoint = "SHGetStockIconInfo", CharSet = CharSet.Unicode)]
    internal static extern int GetStockIconInfo(StockIconId stockIconId, StockIconFlags flags, ref StockIconInfo info);

    [DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool DestroyIcon(IntPtr icon);

    /// <summary>
    /// SHSTOCKICONINFO
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct StockIconInfo
    {
        public uint Size;
        public IntPtr IconHandle;
        public int SystemImageIndex;
        public int IconIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string Path;
    }

    /// <summary>
    /// SHSTOCKICONID
    /// </summary>
    internal enum StockIconId : uint
    {
        Shield = 77
    }

    /// <summary>
    /// SHGSI_* flags
    /// </summary>
    [Flags]
    internal enum StockIconFlags : uint
    {
        SmallIcon = 0x1,
        Icon = 0x100
    }
}
