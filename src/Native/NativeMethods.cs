using System;
using System.Runtime.InteropServices;

/// <summary>
/// AMD Display Library (ADL) functions for the GPU temperature
/// </summary>
internal static class NativeMethods
{
    private const string AdlLibrary = "atiadlxx.dll";

    // Kept alive for as long as ADL may call it
    private static readonly MemoryAllocCallback memoryAlloc = Marshal.AllocHGlobal;

    /// <summary>
    /// ADL_Main_Control_Create with a memory callback; returns ADL_OK (0) on success
    /// </summary>
    public static int ADL_Main_Control_Create(int enumConnectedAdapters)
    {
        return ADL_Main_Control_Create(memoryAlloc, enumConnectedAdapters);
    }

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int ADL_Adapter_NumberOfAdapters_Get(ref int numberOfAdapters);

    /// <summary>
    /// ADL_Adapter_AdapterInfo_Get into the whole array
    /// </summary>
    public static int ADL_Adapter_AdapterInfo_Get(AdapterInfo[] info)
    {
        return ADL_Adapter_AdapterInfo_Get(info, Marshal.SizeOf(typeof(AdapterInfo)) * info.Length);
    }

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    public static extern int ADL_Overdrive5_Temperature_Get(int adapterIndex, int thermalControllerIndex, ref ADLTemperature temperature);

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ADL_Main_Control_Create(MemoryAllocCallback callback, int enumConnectedAdapters);

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ADL_Adapter_AdapterInfo_Get([Out] AdapterInfo[] info, int inputSize);

    /// <summary>
    /// ADL_MAIN_MALLOC_CALLBACK
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr MemoryAllocCallback(int size);
}
