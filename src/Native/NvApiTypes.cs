using System;

/// <summary>
/// NvAPI_Status
/// </summary>
internal enum ApiStatus
{
    Ok = 0,
    Error = -1,
    FunctionNotFound = -136
}

/// <summary>
/// NvDisplayHandle
/// </summary>
internal struct DisplayHandle
{
    private readonly IntPtr handle;
}

/// <summary>
/// NV_THERMAL_CONTROLLER
/// </summary>
internal enum ThermalZone
{
    None = 0,
    GpuInternal = 1,
    Unknown = -1
}

/// <summary>
/// NV_THERMAL_TARGET
/// </summary>
internal enum ThermalLimit
{
    None = 0,
    Gpu = 1,
    Memory = 2,
    PowerSupply = 4,
    Board = 8,
    All = 15,
    Unknown = -1
}
