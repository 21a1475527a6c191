// Stand-in for DiskDetector (Detector.DetectFixedDrive: SSD or HDD and the file system of a drive), on DriveInfo and DeviceIoControl.
using System;
using System.IO;
using System.Runtime.InteropServices;
using DiskDetector.Models;
using Microsoft.Win32.SafeHandles;

namespace DiskDetector.Models
{
    public enum HardwareType
    {
        Unknown,
        Hdd,
        Ssd
    }

    // Values are the STORAGE_PROPERTY_ID each query asks for.
    public enum QueryType
    {
        SeekPenalty = 7,
        Trim = 8
    }

    public class DriveInfoExtended
    {
        public string DriveFormat { get; set; }

        public HardwareType HardwareType { get; set; }
    }
}

namespace DiskDetector
{
    public static class Detector
    {
        private const uint IoctlVolumeGetVolumeDiskExtents = 0x00560000;
        private const uint IoctlStorageQueryProperty = 0x002D1400;
        private const uint FileShareReadWrite = 0x1 | 0x2;
        private const uint OpenExisting = 3;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle hDevice, uint dwIoControlCode, byte[] lpInBuffer, int nInBufferSize, byte[] lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        // The fallback asks the other property when the first one has no answer.
        public static DriveInfoExtended DetectFixedDrive(string driveName, QueryType queryType, bool useFallbackQuery)
        {
            var drive = new DriveInfo(driveName);
            var hardwareType = HardwareType.Unknown;
            // VOLUME_DISK_EXTENTS: NumberOfDiskExtents at 0, the first DISK_EXTENT (DiskNumber first) at 8.
            var extents = Control(@"\\.\" + drive.Name.TrimEnd('\\'), IoctlVolumeGetVolumeDiskExtents, null, 1024);
            if (extents != null && BitConverter.ToUInt32(extents, 0) > 0)
            {
                var disk = @"\\.\PhysicalDrive" + BitConverter.ToUInt32(extents, 8);
                hardwareType = Query(disk, queryType);
                if (hardwareType == HardwareType.Unknown && useFallbackQuery)
                {
                    hardwareType = Query(disk, queryType == QueryType.SeekPenalty ? QueryType.Trim : QueryType.SeekPenalty);
                }
            }
            return new DriveInfoExtended { DriveFormat = drive.DriveFormat, HardwareType = hardwareType };
        }

        private static HardwareType Query(string disk, QueryType queryType)
        {
            // STORAGE_PROPERTY_QUERY: PropertyId, QueryType = PropertyStandardQuery (0), AdditionalParameters.
            var query = new byte[12];
            query[0] = (byte)queryType;
            var descriptor = Control(disk, IoctlStorageQueryProperty, query, 12);
            if (descriptor == null)
            {
                return HardwareType.Unknown;
            }
            // DEVICE_SEEK_PENALTY_DESCRIPTOR.IncursSeekPenalty or DEVICE_TRIM_DESCRIPTOR.TrimEnabled, a BOOLEAN at 8.
            var flag = descriptor[8] != 0;
            return flag == (queryType == QueryType.Trim) ? HardwareType.Ssd : HardwareType.Hdd;
        }

        private static byte[] Control(string path, uint controlCode, byte[] input, int outputSize)
        {
            using (var handle = CreateFile(path, 0, FileShareReadWrite, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero))
            {
                var output = new byte[outputSize];
                return !handle.IsInvalid && DeviceIoControl(handle, controlCode, input, input?.Length ?? 0, output, outputSize, out _, IntPtr.Zero) ? output : null;
            }
        }
    }
}
