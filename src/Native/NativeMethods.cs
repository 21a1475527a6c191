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
    /// ADL_Main_Control_Create; returns ADL_OK (0) on success
    /// </summary>
    public static int InvokeWithReload(int enumConnectedAdapters)
    {
        return ADL_Main_Control_Create(memoryAlloc, enumConnectedAdapters);
    }

    [DllImport(AdlLibrary, EntryPoint = "ADL_Adapter_NumberOfAdapters_Get", CallingConvention = CallingConvention.Cdecl)]
    public static extern int getCount(ref int numberOfAdapters);

    /// <summary>
    /// ADL_Adapter_AdapterInfo_Get into the whole array
    /// </summary>
    public static int ReadEntries(DisplayDevice[] info)
    {
        return ADL_Adapter_AdapterInfo_Get(info, Marshal.SizeOf(typeof(DisplayDevice)) * info.Length);
    }

    [DllImport(AdlLibrary, EntryPoint = "ADL_Overdrive5_Temperature_Get", CallingConvention = CallingConvention.Cdecl)]
    public static extern int queryRecord(int adapterIndex, int thermalControllerIndex, ref GpuSensorData temperature);

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ADL_Main_Control_Create(MemoryAllocCallback callback, int enumConnectedAdapters);

    [DllImport(AdlLibrary, CallingConvention = CallingConvention.Cdecl)]
    private static extern int ADL_Adapter_AdapterInfo_Get([Out] DisplayDevice[] info, int inputSize);

    /// <summary>
    /// ADL_MAIN_MALLOC_CALLBACK
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr MemoryAllocCallback(int size);
}
