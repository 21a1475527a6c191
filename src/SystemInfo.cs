/*
 * Gathers a hardware and OS summary once, in the static constructor, and exposes it through
 * getters and a Details dictionary of extra name/value pairs. The constructor works in a fixed
 * order: OS name and version, CPU name and rated clock from WMI, a measured current clock, RAM
 * size and type, the GPU list, the system disk model, serial and SSD flag, and finally the Details
 * entries. Each step sits in its own try block or guard, so a failure leaves a fallback such as
 * "Unknown", 0 or an empty string. The OS version stored early decides which later measurement
 * paths run.
 */
using DiskDetector;
using DiskDetector.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public static class SystemInfo
{
	private static string osName;
	private static string osDisplayName;
	/// <summary>
	/// Major plus Minor times 0.1, so version 6.1 gives 6.1; the constructor and MeasureCpuClock
	/// compare it against 6.1 and 6.3.
	/// </summary>
	private static double osVersion;
	private static string cpuName;
	private static string cpuSpeed;
	private static int cpuClockMhz;
	/// <summary>
	/// Rated clock read from WMI; MeasureCpuClock scales it and every clock fallback uses it.
	/// </summary>
	private static int maxClockMhz;
	private static int processorCount;
	/// <summary>
	/// Parallel lists in which index i of gpuNames, gpuDriverVersions and gpuMemorySizes describes
	/// the same controller; memory is stored as the raw value divided by 1048576.
	/// </summary>
	private static List<string> gpuNames;
	private static List<string> gpuDriverVersions;
	private static List<double> gpuMemorySizes;
	private static string gpuName;
	private static double gpuMemory;
	/// <summary>
	/// Size in MB, summed over all memory modules.
	/// </summary>
	private static int ramSize;
	private static string ramDisplay;
	private static string ramType;
	private static string diskModel;
	private static string diskSerial;
	private static bool isDiskSsd;

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each key is added at most once, here and in
	/// DetectSystemDisk.
	/// </summary>
	public static Dictionary<string, string> Details;

	static SystemInfo()
	{
		// The lists and Details are created first because later steps, including DetectSystemDisk,
		// add to them.
		SystemInfo.gpuNames = new List<string>();
		SystemInfo.gpuDriverVersions = new List<string>();
		SystemInfo.gpuMemorySizes = new List<double>();
		SystemInfo.Details = new Dictionary<string, string>();
		try
		{
			SystemInfo.SetProcessorCount(Environment.ProcessorCount);
			// Stores the text of a property from the first object a WMI query returns; any
			// exception, including First on an empty result, sends control to the "Unknown"
			// fallback.
			SystemInfo.SetOsName(new ManagementObjectSearcher(StringDecoder.GetString(1563752488)).Get().OfType<ManagementObject>().Select((ManagementObject managementObject) => managementObject.GetPropertyValue("AdapterRAM")).First<object>().ToString());
			SystemInfo.SetOsName(SystemInfo.RemoveAmdBranding(SystemInfo.GetOsName()));
			// Registry.GetValue returns the given empty-string default when the value name is
			// absent, and Trim drops the separator if nothing follows.
			SystemInfo.SetOsDisplayName(string.Concat(SystemInfo.GetOsName(), StringDecoder.GetString(1563752450), Registry.GetValue(StringDecoder.GetString(1563752570), StringDecoder.GetString(1563752624), string.Empty)).Trim());
		}
		catch
		{
			SystemInfo.SetOsName("Unknown");
		}
		// For example, version 6.3 gives 6 + 3 * 0.1 = 6.3.
		SystemInfo.SetOsVersion(Environment.OSVersion.Version.Major + Environment.OSVersion.Version.Minor * 0.1);
		try
		{
			ManagementObjectSearcher processorSearcher = new ManagementObjectSearcher(StringDecoder.GetString(1563752598));
			// Each processor object overwrites the name and clock, so the last one returned wins.
			foreach (ManagementObject processor in processorSearcher.Get())
			{
				// The cleanup runs innermost first: branding is removed, then bracketed text, then
				// core-count phrases, then any remaining parenthesised text is replaced.
				SystemInfo.CpuName = SystemInfo.CleanCpuName(SystemInfo.RemoveCoreCountText(SystemInfo.RemoveBrackets(SystemInfo.RemoveAmdBranding(processor[StringDecoder.GetString(1563752690)].ToString())))).Trim();
				SystemInfo.SetMaxClockMhz(int.Parse(processor[StringDecoder.GetString(1563752677)].ToString()));
			}
		}
		catch
		{
			SystemInfo.CpuName = "Unknown";
			SystemInfo.SetMaxClockMhz(0);
		}
		try
		{
			// On 6.1 and later the clock is measured while every logical processor is busy; older
			// versions take the rated clock.
			if (SystemInfo.GetOsVersion() >= 6.1)
			{
				LoadSpinner loadSpinner = new LoadSpinner();
				Thread[] threads = new Thread[SystemInfo.GetProcessorCount()];
				for (int i = 0; i < SystemInfo.GetProcessorCount(); i++)
				{
					// One spinner thread per logical processor; the busy wait makes sure each
					// thread is running before the next one starts.
					threads[i] = new Thread(new ThreadStart(loadSpinner.SpinLoad));
					threads[i].Start();
					while (!threads[i].IsAlive)
					{
					}
				}
				Thread.Sleep(90);
				// The measurement sits between starting the load and stopping it, and the threads
				// are joined afterwards.
				SystemInfo.SetCpuClockMhz(SystemInfo.MeasureCpuClock());
				loadSpinner.Stop();
				for (int j = 0; j < SystemInfo.GetProcessorCount(); j++)
				{
					threads[j].Join();
				}
			}
			else
			{
				SystemInfo.SetCpuClockMhz(SystemInfo.GetMaxClockMhz());
			}
			// Values of up to three digits, below 1000 MHz, are shown in MHz; larger ones are
			// shown in GHz, for example 3456 becomes "3.46" with its own suffix.
			if (SystemInfo.GetCpuClockMhz().ToString().Length <= 3)
			{
				SystemInfo.SetCpuSpeed(SystemInfo.GetCpuClockMhz() + StringDecoder.GetString(1563752657));
			}
			else
			{
				SystemInfo.SetCpuSpeed(SystemInfo.FormatMhzAsGhz(SystemInfo.GetCpuClockMhz()) + StringDecoder.GetString(1563752651));
			}
		}
		catch
		{
			SystemInfo.SetCpuClockMhz(SystemInfo.GetMaxClockMhz());
			SystemInfo.SetCpuSpeed(SystemInfo.GetCpuClockMhz() + StringDecoder.GetString(1563752657));
		}
		// A negative measured clock is reset to 0 and given a separate display text.
		if (SystemInfo.GetCpuClockMhz() < 0)
		{
			SystemInfo.SetCpuClockMhz(0);
			SystemInfo.SetCpuSpeed(StringDecoder.GetString(1563752765));
		}
		try
		{
			ManagementObjectSearcher memorySearcher = new ManagementObjectSearcher(StringDecoder.GetString(1563752749));
			foreach (ManagementObject memoryModule in memorySearcher.Get())
			{
				// Capacity is divided by 1024 twice and rounded. For example, two modules of
				// 8589934592 give 8192 each, and RamSize starts at 0 and reaches 16384.
				SystemInfo.RamSize += (int)Math.Round(double.Parse(memoryModule[StringDecoder.GetString(1563752710)].ToString()) / 1024.0 / 1024.0, 0);
				int memoryType = int.Parse(memoryModule[StringDecoder.GetString(1563752821)].ToString());
				// A zero type code is replaced by the second property's code only on versions
				// above 6.3 and only when that code is positive. Each module overwrites ramType,
				// so the last module decides.
				if (memoryType == 0 && SystemInfo.GetOsVersion() > 6.3 && int.Parse(memoryModule[StringDecoder.GetString(1563752806)].ToString()) > 0)
				{
					memoryType = int.Parse(memoryModule[StringDecoder.GetString(1563752806)].ToString());
				}
				switch (memoryType)
				{
				case 20:
					SystemInfo.SetRamType(StringDecoder.GetString(1563752781));
					break;
				case 21:
				case 22:
					SystemInfo.SetRamType(StringDecoder.GetString(1563752775));
					break;
				case 24:
					SystemInfo.SetRamType(StringDecoder.GetString(1563752890));
					break;
				case 26:
					SystemInfo.SetRamType(StringDecoder.GetString(1563752877));
					break;
				default:
					SystemInfo.SetRamType(string.Empty);
					break;
				}
			}
		}
		catch
		{
			SystemInfo.RamSize = 0;
			SystemInfo.SetRamType(string.Empty);
		}
		if (SystemInfo.GetRamType() == null)
		{
			SystemInfo.SetRamType(string.Empty);
		}
		// When WMI gave nothing or failed, the native installed-memory value divided by 1024 is
		// used instead.
		if (SystemInfo.RamSize == 0)
		{
			long totalMemory;
			HardwareCounters.GetPhysicallyInstalledSystemMemory(out totalMemory);
			SystemInfo.RamSize = (int)totalMemory / 1024;
		}
		// Sizes of 958 or more go through FormatRamSize, so 958 still prints as "958MB"; smaller
		// sizes print as a bare number. The type is appended next, and Trim removes the trailing
		// separator when the type is empty.
		if (SystemInfo.RamSize >= 958)
		{
			SystemInfo.SetRamDisplay(SystemInfo.FormatRamSize(SystemInfo.RamSize) + StringDecoder.GetString(1563752450));
		}
		else
		{
			SystemInfo.SetRamDisplay(SystemInfo.RamSize + StringDecoder.GetString(1563752450));
		}
		SystemInfo.SetRamDisplay(SystemInfo.GetRamDisplay() + SystemInfo.GetRamType());
		SystemInfo.SetRamDisplay(SystemInfo.GetRamDisplay().Trim());
		try
		{
			ManagementObjectSearcher videoSearcher = new ManagementObjectSearcher(StringDecoder.GetString(1563752864));
			int gpuCount = 0;
			foreach (ManagementObject controller in videoSearcher.Get())
			{
				// Only controllers whose first status property is 3 or above 12 are taken, at most
				// four, each needing a positive value in the second property; each one accepted
				// adds one entry to each of the three lists.
				if (int.Parse(controller[StringDecoder.GetString(1563752954)].ToString()) == 3 || int.Parse(controller[StringDecoder.GetString(1563752954)].ToString()) > 12)
				{
					if (gpuCount < 4 && controller[StringDecoder.GetString(1563752933)] != null && int.Parse(controller[StringDecoder.GetString(1563752933)].ToString()) > 0)
					{
						SystemInfo.gpuNames.Add(SystemInfo.RemoveDdrSuffix(SystemInfo.RemoveAmdBranding(controller[StringDecoder.GetString(1563752690)].ToString())).Trim());
						SystemInfo.gpuDriverVersions.Add(controller[StringDecoder.GetString(1563752911)].ToString());
						if (controller[StringDecoder.GetString(1563753019)] != null)
						{
							SystemInfo.gpuMemorySizes.Add(double.Parse(controller[StringDecoder.GetString(1563753019)].ToString()) / 1048576.0);
						}
						else
						{
							SystemInfo.gpuMemorySizes.Add(0.0);
						}
						gpuCount++;
					}
				}
			}
			SystemInfo.SetGpuName(SystemInfo.PickPrimaryGpuName(SystemInfo.gpuNames));
			// When no name was picked, or the picked name contains a marker text, the query runs
			// again without those filters.
			if (SystemInfo.GetGpuName() == "Unknown" || SystemInfo.GetGpuName().Contains(StringDecoder.GetString(1563752996)))
			{
				ManagementObjectSearcher fallbackSearcher = new ManagementObjectSearcher(StringDecoder.GetString(1563752864));
				List<ManagementObject> controllers = (from ManagementObject controller in fallbackSearcher.Get()
				select controller).ToList<ManagementObject>();
				// With exactly one controller, it is appended to the lists as they stand.
				// Otherwise the lists are cleared and rebuilt from every controller whose raw name
				// differs from the name picked earlier.
				if (controllers.Count == 1)
				{
					ManagementObject controller = controllers.Single();
					SystemInfo.gpuNames.Add(SystemInfo.RemoveDdrSuffix(SystemInfo.RemoveAmdBranding(controller[StringDecoder.GetString(1563752690)].ToString())).Trim());
					SystemInfo.gpuDriverVersions.Add(controller[StringDecoder.GetString(1563752911)].ToString());
					if (controller[StringDecoder.GetString(1563753019)] != null)
					{
						SystemInfo.gpuMemorySizes.Add(double.Parse(controller[StringDecoder.GetString(1563753019)].ToString()) / 1048576.0);
					}
					else
					{
						SystemInfo.gpuMemorySizes.Add(0.0);
					}
				}
				else
				{
					SystemInfo.gpuNames.Clear();
					SystemInfo.gpuDriverVersions.Clear();
					SystemInfo.gpuMemorySizes.Clear();
					foreach (ManagementObject controller in controllers)
					{
						if (controller[StringDecoder.GetString(1563752690)].ToString() != SystemInfo.GetGpuName())
						{
							SystemInfo.gpuNames.Add(SystemInfo.RemoveDdrSuffix(SystemInfo.RemoveAmdBranding(controller[StringDecoder.GetString(1563752690)].ToString())).Trim());
							SystemInfo.gpuDriverVersions.Add(controller[StringDecoder.GetString(1563752911)].ToString());
							if (controller[StringDecoder.GetString(1563753019)] != null)
							{
								SystemInfo.gpuMemorySizes.Add(double.Parse(controller[StringDecoder.GetString(1563753019)].ToString()) / 1048576.0);
							}
							else
							{
								SystemInfo.gpuMemorySizes.Add(0.0);
							}
						}
					}
				}
				SystemInfo.SetGpuName(SystemInfo.PickPrimaryGpuName(SystemInfo.gpuNames));
			}
			// The first list entry sets the reported GPU memory, or 0 when the list is empty.
			SystemInfo.SetGpuMemory((SystemInfo.gpuMemorySizes.Count > 0) ? SystemInfo.gpuMemorySizes[0] : 0.0);
		}
		catch
		{
			SystemInfo.SetGpuName("Unknown");
			SystemInfo.SetGpuMemory(0.0);
		}
		// DetectSystemDisk can return null; the property reads below then throw and fall back to
		// empty strings.
		ManagementObject systemDisk = SystemInfo.DetectSystemDisk();
		try
		{
			SystemInfo.SetDiskModel(systemDisk[StringDecoder.GetString(1563752980)].ToString().Trim());
		}
		catch
		{
			SystemInfo.SetDiskModel(string.Empty);
		}
		try
		{
			SystemInfo.SetDiskSerial(systemDisk[StringDecoder.GetString(1563752968)].ToString().Trim());
		}
		catch
		{
			SystemInfo.SetDiskSerial(string.Empty);
		}
		if (SystemInfo.gpuMemorySizes.Count > 0)
		{
			SystemInfo.Details.Add(StringDecoder.GetString(1563753083), SystemInfo.gpuMemorySizes[0].ToString());
		}
		// A name other than "Unknown" comes from a non-empty gpuNames, and the driver list is
		// filled in step with it, so index 0 exists.
		if (SystemInfo.GetGpuName() != "Unknown" && !string.IsNullOrEmpty(SystemInfo.gpuDriverVersions[0]))
		{
			SystemInfo.Details.Add(StringDecoder.GetString(1563753070), SystemInfo.gpuDriverVersions[0]);
		}
		string powerPersonality = PowerInfo.GetPowerPersonality();
		// The power personality is recorded only when it is non-empty and not "Unknown".
		if (powerPersonality.Length > 0 && powerPersonality != "Unknown")
		{
			SystemInfo.Details.Add(StringDecoder.GetString(1563753054), powerPersonality);
		}
	}

	public static string GetOsName()
	{
		return SystemInfo.osName;
	}

	private static void SetOsName(string value)
	{
		SystemInfo.osName = value;
	}

	public static string GetOsDisplayName()
	{
		return SystemInfo.osDisplayName;
	}

	private static void SetOsDisplayName(string value)
	{
		SystemInfo.osDisplayName = value;
	}

	public static double GetOsVersion()
	{
		return SystemInfo.osVersion;
	}

	private static void SetOsVersion(double value)
	{
		SystemInfo.osVersion = value;
	}

	public static string CpuName
	{
		get
		{
			return SystemInfo.cpuName;
		}
		private set
		{
			SystemInfo.cpuName = value;
		}
	}

	public static string GetCpuSpeed()
	{
		return SystemInfo.cpuSpeed;
	}

	private static void SetCpuSpeed(string value)
	{
		SystemInfo.cpuSpeed = value;
	}

	public static int GetCpuClockMhz()
	{
		return SystemInfo.cpuClockMhz;
	}

	private static void SetCpuClockMhz(int value)
	{
		SystemInfo.cpuClockMhz = value;
	}

	private static int GetMaxClockMhz()
	{
		return SystemInfo.maxClockMhz;
	}

	private static void SetMaxClockMhz(int value)
	{
		SystemInfo.maxClockMhz = value;
	}

	public static int GetProcessorCount()
	{
		return SystemInfo.processorCount;
	}

	private static void SetProcessorCount(int value)
	{
		SystemInfo.processorCount = value;
	}

	public static string GetGpuName()
	{
		return SystemInfo.gpuName;
	}

	private static void SetGpuName(string value)
	{
		SystemInfo.gpuName = value;
	}

	public static double GetGpuMemory()
	{
		return SystemInfo.gpuMemory;
	}

	private static void SetGpuMemory(double value)
	{
		SystemInfo.gpuMemory = value;
	}

	public static int RamSize
	{
		get
		{
			return SystemInfo.ramSize;
		}
		private set
		{
			SystemInfo.ramSize = value;
		}
	}

	public static string GetRamDisplay()
	{
		return SystemInfo.ramDisplay;
	}

	private static void SetRamDisplay(string value)
	{
		SystemInfo.ramDisplay = value;
	}

	public static string GetRamType()
	{
		return SystemInfo.ramType;
	}

	private static void SetRamType(string value)
	{
		SystemInfo.ramType = value;
	}

	public static string GetDiskModel()
	{
		return SystemInfo.diskModel;
	}

	private static void SetDiskModel(string value)
	{
		SystemInfo.diskModel = value;
	}

	public static string GetDiskSerial()
	{
		return SystemInfo.diskSerial;
	}

	private static void SetDiskSerial(string value)
	{
		SystemInfo.diskSerial = value;
	}

	public static bool IsDiskSsd()
	{
		return SystemInfo.isDiskSsd;
	}

	private static void SetDiskSsd(bool value)
	{
		SystemInfo.isDiskSsd = value;
	}

	public static string GetExecutableDirectory()
	{
		// CodeBase is a file URI; its path is unescaped, so for example "%20" becomes a space,
		// before the directory is taken.
		UriBuilder uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
		return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
	}

	/// <summary>
	/// Creates one counter per logical processor and primes each with a first NextValue, because
	/// rate counters need two samples. After one second the second reading gives the load over that
	/// interval. The result is the mean across processors, so loads of 10, 20, 30 and 40 give 25.
	/// </summary>
	public static async Task<float> MeasureCpuUsageAsync()
	{
		List<PerformanceCounter> counters = new List<PerformanceCounter>();
		for (int i = 0; i < SystemInfo.GetProcessorCount(); i++)
		{
			PerformanceCounter counter = new PerformanceCounter("Processor", "% Processor Time", i.ToString());
			counter.NextValue();
			counters.Add(counter);
		}
		await Task.Delay(1000);
		float usage = 0f;
		foreach (PerformanceCounter counter in counters)
		{
			usage += counter.NextValue();
			counter.Dispose();
		}
		return usage / SystemInfo.GetProcessorCount();
	}

	/// <summary>
	/// Returns "Unknown" for an empty list and otherwise starts from the first name. For Intel,
	/// when the native API is available, and for names containing "amd" or "ati", the count is
	/// appended after the first name only when there are several entries and all of them are
	/// identical. The Intel path uses the count of non-blank native device names.
	/// </summary>
	public static string PickPrimaryGpuName(List<string> names)
	{
		if (names.Count == 0)
		{
			return "Unknown";
		}
		if (names[0].ToLower().Contains("intel"))
		{
			if (NativeHardwareApi.IsAvailable())
			{
				GpuHandle[] handles = new GpuHandle[64];
				int count = 0;
				NativeHardwareApi.getDeviceCount?.Invoke(handles, out count);
				List<string> deviceNames = new List<string>();
				foreach (GpuHandle gpuHandle in handles)
				{
					// A name is queried for all 64 handle slots, including ones the count call
					// left unset; blank names are filtered out next.
					NativeHardwareApi.GetDeviceName(gpuHandle, out string item);
					deviceNames.Add(item);
				}
				deviceNames = (from deviceName in deviceNames
				where !string.IsNullOrWhiteSpace(deviceName)
				select deviceName).ToList<string>();
				if (count == 1 || deviceNames.Any((string deviceName) => deviceName != deviceNames[0]))
				{
					return names[0];
				}
				return string.Concat(new object[]
				{
					names[0],
					" (",
					deviceNames.Count
				});
			}
			return names[0];
		}
		if (names[0].ToLower().Contains("amd") || names[0].ToLower().Contains("ati"))
		{
			if (names.Count == 1 || names.Any((string name) => name != names[0]))
			{
				return names[0];
			}
			return string.Concat(new object[]
			{
				names[0],
				" (",
				names.Count
			});
		}
		return names[0];
	}

	/// <summary>
	/// Takes the first two characters of the system folder path, such as "C:". It sets the SSD flag
	/// from a seek-penalty query and records the file system in Details. It then returns the disk
	/// drive behind that volume. A failed query only clears the SSD flag.
	/// </summary>
	private static ManagementObject DetectSystemDisk()
	{
		string drive = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 2);
		try
		{
			DriveInfoExtended driveInfoExtended = Detector.DetectFixedDrive(drive, QueryType.SeekPenalty, true);
			SystemInfo.SetDiskSsd(driveInfoExtended.HardwareType == HardwareType.Ssd);
			if (!string.IsNullOrEmpty(driveInfoExtended.DriveFormat))
			{
				SystemInfo.Details.Add("OS File System", driveInfoExtended.DriveFormat);
			}
		}
		catch
		{
			SystemInfo.SetDiskSsd(false);
		}
		return SystemInfo.GetDiskDriveForVolume(drive);
	}

	/// <summary>
	/// Backslashes and quotes are escaped for the WQL string literal. The result is the first
	/// Win32_DiskDrive related to the first partition of the volume, or null when none is found or
	/// the query throws.
	/// </summary>
	public static ManagementObject GetDiskDriveForVolume(string drive)
	{
		try
		{
			using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("\r\n            ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + drive.Replace("\\", "\\\\").Replace("'", "\\'") + "'} WHERE AssocClass = Win32_LogicalDiskToPartition\r\n       "))
			{
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					foreach (ManagementObject result in managementObject.GetRelated("Win32_DiskDrive"))
					{
						return result;
					}
				}
			}
		}
		catch
		{
			return null;
		}
		return null;
	}

	/// <summary>
	/// Takes two snapshots of native information class 100, 10 ms apart. Each processor block holds
	/// two entries, each a count and a weight. The weighted mean weight over the count deltas,
	/// divided by 100, gives a fraction of the rated clock. For example, a delta total of 1000 and
	/// a weighted sum of 95000 give 0.95, and a 3000 MHz rating becomes 2850. Any block without
	/// exactly two entries returns the rated clock.
	/// </summary>
	private static int MeasureCpuClock()
	{
		double hits = 0.0;
		double frequency = 0.0;
		if (SystemInfo.GetOsVersion() >= 6.1)
		{
			// Versions 6.3 and later use the CounterBlock layout; 6.1 and 6.2 use CpuInfoBlock.
			// The two paths otherwise match.
			if (SystemInfo.GetOsVersion() >= 6.3)
			{
				int bufferSize = 65536;
				IntPtr firstBuffer = Marshal.AllocHGlobal(bufferSize);
				int returnLength = 0;
				HardwareCounters.NtQuerySystemInformation(100, firstBuffer, bufferSize, ref returnLength);
				SystemInfo.BufferHeader firstHeader = (SystemInfo.BufferHeader)Marshal.PtrToStructure(firstBuffer, typeof(SystemInfo.BufferHeader));
				Thread.Sleep(10);
				IntPtr secondBuffer = Marshal.AllocHGlobal(bufferSize);
				HardwareCounters.NtQuerySystemInformation(100, secondBuffer, bufferSize, ref returnLength);
				SystemInfo.BufferHeader secondHeader = (SystemInfo.BufferHeader)Marshal.PtrToStructure(secondBuffer, typeof(SystemInfo.BufferHeader));
				SystemInfo.CounterBlock[] deltas = new SystemInfo.CounterBlock[SystemInfo.GetProcessorCount()];
				for (int i = 0; i < deltas.Length; i++)
				{
					// deltas start as a copy of the second snapshot, and the first snapshot is
					// then subtracted from them.
					deltas[i].Entries = new SystemInfo.CounterEntry[2];
				}
				for (int j = 0; j < SystemInfo.GetProcessorCount(); j++)
				{
					// Block j lies at the buffer start plus the header's DataOffset plus j times
					// the managed size of the block struct.
					SystemInfo.CounterBlock counterBlock = (SystemInfo.CounterBlock)Marshal.PtrToStructure(new IntPtr(secondBuffer.ToInt64() + secondHeader.DataOffset + Marshal.SizeOf(typeof(SystemInfo.CounterBlock)) * j), typeof(SystemInfo.CounterBlock));
					if (counterBlock.EntryCount != 2u)
					{
						Marshal.FreeHGlobal(secondBuffer);
						Marshal.FreeHGlobal(firstBuffer);
						return SystemInfo.GetMaxClockMhz();
					}
					for (int k = 0; k < (int)counterBlock.EntryCount; k++)
					{
						deltas[j].Entries[k] = counterBlock.Entries[k];
					}
				}
				for (int l = 0; l < SystemInfo.GetProcessorCount(); l++)
				{
					SystemInfo.CounterBlock counterBlock2 = (SystemInfo.CounterBlock)Marshal.PtrToStructure(new IntPtr(firstBuffer.ToInt64() + firstHeader.DataOffset + Marshal.SizeOf(typeof(SystemInfo.CounterBlock)) * l), typeof(SystemInfo.CounterBlock));
					if (counterBlock2.EntryCount != 2u)
					{
						Marshal.FreeHGlobal(secondBuffer);
						Marshal.FreeHGlobal(firstBuffer);
						return SystemInfo.GetMaxClockMhz();
					}
					for (int m = 0; m < (int)counterBlock2.EntryCount; m++)
					{
						deltas[l].Entries[m].Counter.Combined -= counterBlock2.Entries[m].Counter.Combined;
					}
				}
				for (int n = 0; n < SystemInfo.GetProcessorCount(); n++)
				{
					for (int state = 0; state < 2; state++)
					{
						hits += deltas[n].Entries[state].Counter.Combined;
						frequency += deltas[n].Entries[state].Counter.Combined * deltas[n].Entries[state].Weight;
					}
				}
				Marshal.FreeHGlobal(secondBuffer);
				Marshal.FreeHGlobal(firstBuffer);
			}
			else
			{
				int bufferSize = 65536;
				IntPtr firstBuffer = Marshal.AllocHGlobal(bufferSize);
				int returnLength = 0;
				HardwareCounters.NtQuerySystemInformation(100, firstBuffer, bufferSize, ref returnLength);
				SystemInfo.BufferHeader firstHeader = (SystemInfo.BufferHeader)Marshal.PtrToStructure(firstBuffer, typeof(SystemInfo.BufferHeader));
				Thread.Sleep(10);
				IntPtr secondBuffer = Marshal.AllocHGlobal(bufferSize);
				HardwareCounters.NtQuerySystemInformation(100, secondBuffer, bufferSize, ref returnLength);
				SystemInfo.BufferHeader secondHeader = (SystemInfo.BufferHeader)Marshal.PtrToStructure(secondBuffer, typeof(SystemInfo.BufferHeader));
				SystemInfo.CpuInfoBlock[] deltas = new SystemInfo.CpuInfoBlock[SystemInfo.GetProcessorCount()];
				for (int i = 0; i < deltas.Length; i++)
				{
					deltas[i].Entries = new SystemInfo.CounterValue[2];
				}
				for (int j = 0; j < SystemInfo.GetProcessorCount(); j++)
				{
					SystemInfo.CpuInfoBlock cpuInfoBlock = (SystemInfo.CpuInfoBlock)Marshal.PtrToStructure(new IntPtr(secondBuffer.ToInt64() + secondHeader.DataOffset + Marshal.SizeOf(typeof(SystemInfo.CpuInfoBlock)) * j), typeof(SystemInfo.CpuInfoBlock));
					if (cpuInfoBlock.EntryCount != 2u)
					{
						Marshal.FreeHGlobal(secondBuffer);
						Marshal.FreeHGlobal(firstBuffer);
						return SystemInfo.GetMaxClockMhz();
					}
					for (int k = 0; k < (int)cpuInfoBlock.EntryCount; k++)
					{
						deltas[j].Entries[k] = cpuInfoBlock.Entries[k];
					}
				}
				for (int l = 0; l < SystemInfo.GetProcessorCount(); l++)
				{
					SystemInfo.CpuInfoBlock cpuInfoBlock2 = (SystemInfo.CpuInfoBlock)Marshal.PtrToStructure(new IntPtr(firstBuffer.ToInt64() + firstHeader.DataOffset + Marshal.SizeOf(typeof(SystemInfo.CpuInfoBlock)) * l), typeof(SystemInfo.CpuInfoBlock));
					if (cpuInfoBlock2.EntryCount != 2u)
					{
						Marshal.FreeHGlobal(secondBuffer);
						Marshal.FreeHGlobal(firstBuffer);
						return SystemInfo.GetMaxClockMhz();
					}
					for (int m = 0; m < (int)cpuInfoBlock2.EntryCount; m++)
					{
						deltas[l].Entries[m].Value -= cpuInfoBlock2.Entries[m].Value;
					}
				}
				for (int n = 0; n < SystemInfo.GetProcessorCount(); n++)
				{
					for (int state = 0; state < 2; state++)
					{
						hits += deltas[n].Entries[state].Value;
						frequency += deltas[n].Entries[state].Value * deltas[n].Entries[state].Multiplier;
					}
				}
				Marshal.FreeHGlobal(secondBuffer);
				Marshal.FreeHGlobal(firstBuffer);
			}
		}
		// No counted samples, as on versions below 6.1 where nothing is read, leave the fraction
		// at 1, so the rated clock is returned.
		if (hits > 0.0)
		{
			frequency /= hits;
			frequency /= 100.0;
		}
		else
		{
			frequency = 1.0;
		}
		return (int)(SystemInfo.GetMaxClockMhz() * frequency);
	}

	private static string CleanCpuName(string name)
	{
		// Parenthesised runs become a single space, so "X(R) Y" becomes "X  Y"; the caller trims
		// only the ends.
		return Regex.Replace(name.Replace("- Prozessor", ""), "(\\([^\\)]*\\))", " ", RegexOptions.IgnoreCase);
	}

	private static string RemoveBrackets(string name)
	{
		// Non-greedy patterns remove each bracket pair on its own, so "A (x) B (y)" becomes "A  B
		// ".
		name = Regex.Replace(name, "\\(.*?\\)", string.Empty, RegexOptions.IgnoreCase);
		return Regex.Replace(name, "\\[.*?\\]", string.Empty, RegexOptions.IgnoreCase);
	}

	private static string RemoveDdrSuffix(string name)
	{
		// Removes "ddr2" or "ddr3" in any letter case.
		return Regex.Replace(name, "ddr(2|3)", string.Empty, RegexOptions.IgnoreCase);
	}

	private static string RemoveAmdBranding(string name)
	{
		// Removes each listed string in array order; repeating Replace for the same entry changes
		// nothing after the first pass. The result is trimmed.
		string text = name;
		int num = 0;
		string[] array = new string[]
		{
			"AMD",
			StringDecoder.GetString(1563753448),
			StringDecoder.GetString(1563753443),
			StringDecoder.GetString(1563753435),
			StringDecoder.GetString(1563753421),
			StringDecoder.GetString(1563753408),
			StringDecoder.GetString(1563753528),
			StringDecoder.GetString(1563753520),
			StringDecoder.GetString(1563753512),
			StringDecoder.GetString(1563753504),
			StringDecoder.GetString(1563753496),
			StringDecoder.GetString(1563753488),
			StringDecoder.GetString(1563753480),
			StringDecoder.GetString(1563753472),
			StringDecoder.GetString(1563753592),
			StringDecoder.GetString(1563753584),
			StringDecoder.GetString(1563739682),
			StringDecoder.GetString(1563753576),
			StringDecoder.GetString(1563753568),
			StringDecoder.GetString(1563753560),
			StringDecoder.GetString(1563753552),
			StringDecoder.GetString(1563744312),
			StringDecoder.GetString(1563744304),
			StringDecoder.GetString(1563753544),
			StringDecoder.GetString(1563753536),
			StringDecoder.GetString(1563753656),
			StringDecoder.GetString(1563753648),
			StringDecoder.GetString(1563753640),
			StringDecoder.GetString(1563753632),
			StringDecoder.GetString(1563753624),
			StringDecoder.GetString(1563753616),
			StringDecoder.GetString(1563753608),
			StringDecoder.GetString(1563753601),
			StringDecoder.GetString(1563753716)
		};
		for (int i = 0; i < array.Length; i++)
		{
			while (num != 33)
			{
				name = text.Replace(array[i], string.Empty);
				num++;
				text = name;
			}
			num = 0;
		}
		return text.Trim();
	}

	private static string RemoveCoreCountText(string name)
	{
		// Phrases are removed in array order, so "Quad-Core" is removed before "Quad-Core
		// Processor" is tried. "X Quad-Core Processor" therefore becomes "X  Processor".
		string text = name;
		int num = 0;
		string[] array = new string[]
		{
			"AMD",
			"Dual-Core",
			"A-Series",
			"Six-Core",
			"Quad-Core",
			"Eight-Core",
			"Duo Processor",
			"Dual Core Processor",
			"Quad-Core Processor",
			"Hexa-Core Processor",
			"Six-Core Processor",
			"Dual-Core Processor",
			"8-Core Processor",
			"4-Core Processor",
			"2-Core Processor",
			"Six-Core Processor",
			"Quad-Core Processor"
		};
		for (int i = 0; i < array.Length; i++)
		{
			while (num < 14)
			{
				name = text.Replace(array[i], string.Empty);
				num++;
				text = name;
			}
			num = 0;
		}
		return text.Trim();
	}

	public static string FormatMhzAsGhz(int mhz)
	{
		// For example, 3456 becomes 3.456, rounded to 3.46; ToString uses the current culture's
		// decimal separator.
		return Math.Round(mhz / 1000.0, 2).ToString();
	}

	/// <summary>
	/// Below 1024 the value is shown in MB, for example "958MB". Above 16384 it is rounded up to
	/// whole GB, so 32700 gives "32GB". In between it is rounded to the nearest half GB, so 7890
	/// gives 7.705, doubled to 15.41, rounded to 15 and halved to "7.5GB".
	/// </summary>
	public static string FormatRamSize(double megabytes)
	{
		if (megabytes < 1024.0)
		{
			return megabytes.ToString() + "MB";
		}
		if (megabytes > 16384.0)
		{
			return Math.Ceiling(megabytes / 1024.0).ToString() + "GB";
		}
		return Math.Round(megabytes / 1024.0 * 2.0) / 2.0 + "GB";
	}

	/// <summary>
	/// DataOffset gives the distance from the buffer start to the first per-processor block.
	/// </summary>
	private struct BufferHeader
	{
		public uint HeaderSize;

		public uint DataOffset;
	}

	private struct CpuInfoBlock
	{
		public uint Status;

		public uint EntryCount;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public SystemInfo.CounterValue[] Entries;
	}

	/// <summary>
	/// Combined spans the same 8 bytes as LowPart and HighPart together.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	private struct CounterUnion
	{
		[FieldOffset(0)]
		public long Combined;

		[FieldOffset(0)]
		public uint LowPart;

		[FieldOffset(4)]
		public int HighPart;
	}

	private struct CounterEntry
	{
		/// <summary>
		/// Counter is the running count, and Weight multiplies it in the clock average.
		/// </summary>
		public SystemInfo.CounterUnion Counter;

		public uint Weight;
	}

	private struct CounterBlock
	{
		public uint Flags;

		public uint EntryCount;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public SystemInfo.CounterEntry[] Entries;
	}

	private struct CounterValue
	{
		/// <summary>
		/// Value is the running count, and Multiplier is its weight in the clock average.
		/// </summary>
		public long Value;

		public uint Multiplier;
	}
}
