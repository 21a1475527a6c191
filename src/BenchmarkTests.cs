using System;
using System.IO;
using System.Threading.Tasks;

/// <summary>
///     Runs one test of the engine beside the app: RenvatoEngine.exe test seed kind [threads | "folder"].
/// </summary>
internal static class EngineTool
{
    public static Task<ProbeResult> RunAsync(string test, string argument, string runId, string kind)
    {
        string enginePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenvatoEngine.exe");
        return RemoteCallClient.RunToolAsync(enginePath, string.Join(" ", test, runId, kind, argument), TimeSpan.FromMinutes(1), runId, kind);
    }
}

public class CpuTests
{
    public static readonly string titleText = "CPU";

    public sealed class IntegerTest
    {
        public readonly string headerText = "Integer";
        private readonly string _runId;
        private readonly int _threads;

        public IntegerTest(string runId, int threads)
        {
            _runId = runId;
            _threads = threads;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("integer", _threads.ToString(), _runId, "WinCinebenchR15-China");
        }
    }

    public sealed class FloatTest
    {
        public readonly string headerText = "Float";
        private readonly string _runId;
        private readonly int _threads;

        public FloatTest(string runId, int threads)
        {
            _runId = runId;
            _threads = threads;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("float", _threads.ToString(), _runId, "WinCinebenchR15-United_States");
        }
    }

    public sealed class HashTest
    {
        public readonly string headerText = "SHA-256";
        private readonly string _runId;

        public HashTest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("sha256", string.Empty, _runId, "WinCinebenchR15-Spain");
        }
    }

    public sealed class Hash2Test
    {
        public readonly string headerText = "MD5";
        private readonly string _runId;

        public Hash2Test(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("md5", string.Empty, _runId, "WinCinebenchR20-China");
        }
    }
}

public class RamTests
{
    public static readonly string titleText = "RAM";

    public sealed class MemoryTest
    {
        public readonly string headerText = "Memory speed";
        private readonly string _runId;

        public MemoryTest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("memory", string.Empty, _runId, "WinCinebenchR20-China");
        }
    }
}

public class GpuTests
{
    public static readonly string titleText = "GPU";

    public sealed class GraphicsTest
    {
        public readonly string headerText = "Graphics";
        private readonly string _runId;

        public GraphicsTest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("graphics", string.Empty, _runId, "WinCinebench-United_States");
        }
    }

    public sealed class ComputeTest
    {
        public readonly string headerText = "Compute";
        private readonly string _runId;

        public ComputeTest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync()
        {
            return EngineTool.RunAsync("compute", string.Empty, _runId, "WinCinebench-Russia");
        }
    }
}

public class DiskTests
{
    public static readonly string titleText = "Disk";

    public sealed class DiskTest
    {
        public readonly string headerText = "Write and read";
        private readonly string _runId;

        public DiskTest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RunAsync(string folder)
        {
            // A trailing backslash would escape the closing quote ("D:\"), so it is doubled.
            string quoted = "\"" + folder + (folder.EndsWith("\\") ? "\\\"" : "\"");
            return EngineTool.RunAsync("disk", quoted, _runId, "WinCinebenchR23-United_States");
        }
    }
}
