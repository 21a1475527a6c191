using System;
using System.Runtime.InteropServices;

/// <summary>
/// Power scheme and battery presence through NativePowerApi
/// </summary>
internal static class PowerInfo
{
    private static readonly Guid HighPerformance = new Guid("8c5e7fda-e8bf-4a96-9a85-a6e23a8c635c");
    private static readonly Guid Balanced = new Guid("381b4222-f694-41f0-9685-ff5bb260df2e");
    private static readonly Guid PowerSaver = new Guid("a1841308-3541-4fab-bc81-f71556f20b4a");

    /// <summary>
    /// Name of the active power scheme, "Unknown" when it is none of the three default schemes or can't be read
    /// </summary>
    public static string GetPowerPersonality()
    {
        Guid scheme;
        try
        {
            NativePowerApi.PowerGetActiveScheme(IntPtr.Zero, out scheme);
        }
        catch
        {
            return "Unknown";
        }
        if (scheme == HighPerformance)
        {
            return "High performance";
        }
        if (scheme == Balanced)
        {
            return "Balanced";
        }
        if (scheme == PowerSaver)
        {
            return "Power saver";
        }
        return "Unknown";
    }

    /// <summary>
    /// Whether the system has batteries (SYSTEM_POWER_CAPABILITIES.SystemBatteriesPresent)
    /// </summary>
    public static bool HasBattery()
    {
        NativePowerApi.SystemPowerCapabilities capabilities;
        if (NativePowerApi.CallNtPowerInformation(PowerInformationType.SystemPowerCapabilities, IntPtr.Zero, 0, out capabilities, (uint)Marshal.SizeOf(typeof(NativePowerApi.SystemPowerCapabilities))) != 0)
        {
            return false;
        }
        return capabilities.SystemBatteriesPresent;
    }
}

/// <summary>
/// POWER_INFORMATION_LEVEL
/// </summary>
internal enum PowerInformationType
{
    SystemPowerCapabilities = 4,
    SystemBatteryState = 5
}

/// <summary>
/// SYSTEM_POWER_STATE, the type of the last five fields of SYSTEM_POWER_CAPABILITIES
/// </summary>
internal enum PowerActionPolicy
{
    PowerSystemUnspecified = 0,
    PowerSystemWorking = 1,
    PowerSystemSleeping1 = 2,
    PowerSystemSleeping2 = 3,
    PowerSystemSleeping3 = 4,
    PowerSystemHibernate = 5,
    PowerSystemShutdown = 6,
    PowerSystemMaximum = 7
}
