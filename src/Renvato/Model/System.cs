/*
 * Describes the machine's hardware and OS. Only the constructor called with true queries
 * SystemInfo, filling Parts in the order CPU, then a disk when a disk model is reported, then GPU.
 * new System() and deserializers resolve to the parameterless constructor, so loading stored data
 * never reads the current hardware and leaves Parts null until it is assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Renvato.Model
{
    /// <summary>
    ///     Stores information about the hardware
    ///     and operating system of the machine.
    /// </summary>
    public class System 
    {
        public System()
        {

        }

        public System(bool local = false)
        {
            if (local)
            {
                Parts = new List<Part>();

                // This type string is the same one Result.HTML filters on to find the CPU.
                var gCpu = new Part(SystemInfo.CpuName, 
                    StringDecoder.GetString(1563754045), string.Empty, string.Empty);
                Parts.Add(gCpu);

                if (!string.IsNullOrEmpty(SystemInfo.GetDiskModel()))
                {
                    // Starts as one label from StringDecoder and switches to the other only when
                    // IsDiskSsd reports true.
                    var diskType = StringDecoder.GetString(1563751903);
                    if (SystemInfo.IsDiskSsd())
                    {
                        diskType = StringDecoder.GetString(1563751889);
                    }

                    var disk = new Part(SystemInfo.GetDiskModel(),
                        StringDecoder.GetString(1563754025),
                         diskType, string.Empty);
                    Parts.Add(disk);
                }

                // Uses the type string that Result.HTML filters on to find the GPU.
                var gpu = new Part(SystemInfo.GetGpuName(),
                    StringDecoder.GetString(1563754039), string.Empty, string.Empty);
                Parts.Add(gpu);

                Os = SystemInfo.GetOsName();
                OsBuild = SystemInfo.GetOsDisplayName();
                RamSize = SystemInfo.RamSize;
                RamType = SystemInfo.GetRamType();
                Diagnostics = SystemInfo.Details;
            }
        }

        private List<Part> _parts;

        public List<Part> Parts
        {
            get => _parts;
            set => _parts = value;
        }

        public string Os { get; set; }

        public string OsBuild { get; set; }

        public int RamSize { get; set; }

        public string RamType { get; set; }

        public Dictionary<string, string> Diagnostics { get; set; }
    }
}
