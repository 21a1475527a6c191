/*
 * Holds a marshallable record with its own size, a name, a reserved field and a pointer to an
 * unmanaged copy of a GUID, which Dispose frees.
 */
using System;
using System.Runtime.InteropServices;

internal struct UnmanagedGuidBuffer : IDisposable
{
    public uint Size;
    [MarshalAs(UnmanagedType.LPTStr)]
    public string Name;
    public IntPtr Reserved;
    public IntPtr GuidPointer;

    public UnmanagedGuidBuffer(string name, Guid guid)
    {
        Size = (uint)Marshal.SizeOf(typeof(UnmanagedGuidBuffer));
        Name = name;
        // An empty GUID allocates nothing and leaves a null pointer.
        if (guid != Guid.Empty)
        {
            this.GuidPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
            Marshal.StructureToPtr(guid, this.GuidPointer, true);
        }
        else
        {
            this.GuidPointer = IntPtr.Zero;
        }

        this.Reserved = IntPtr.Zero;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    private void Dispose(bool disposing)
    {
        // Resetting the pointer makes a second Dispose on this copy do nothing.
        if (GuidPointer != IntPtr.Zero)
        {
            Marshal.DestroyStructure(GuidPointer, typeof(Guid));
            Marshal.FreeHGlobal(GuidPointer);
            GuidPointer = IntPtr.Zero;
        }
    }
}
