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

public class ServerRequests
{
    public static readonly string defaultHeader = "CPU";

    public sealed class ScoreReportRequest
    {
        public readonly string headerText = "Integer";
        private readonly string _runId;
        private readonly int _threads;

        public ScoreReportRequest(string runId, int threads)
        {
            _runId = runId;
            _threads = threads;
        }

        public Task<ProbeResult> RequestAsync()
        {
            return EngineTool.RunAsync("integer", _threads.ToString(), _runId, "WinCinebenchR15-China");
        }
    }

    public sealed class RankReportRequest
    {
        public readonly string headerText = "Float";
        private readonly string _runId;
        private readonly int _threads;

        public RankReportRequest(string runId, int threads)
        {
            _runId = runId;
            _threads = threads;
        }

        public Task<ProbeResult> RequestAsync()
        {
            return EngineTool.RunAsync("float", _threads.ToString(), _runId, "WinCinebenchR15-United_States");
        }
    }

    public sealed class UserReportRequest
    {
        public readonly string headerText = "SHA-256";
        private readonly string _runId;

        public UserReportRequest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RequestAsync()
        {
            return EngineTool.RunAsync("sha256", string.Empty, _runId, "WinCinebenchR15-Spain");
        }
    }

    public sealed class ProfileReportRequest
    {
        public readonly string headerText = "MD5";
        private readonly string _runId;

        public ProfileReportRequest(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> RequestAsync()
        {
            return EngineTool.RunAsync("md5", string.Empty, _runId, "WinCinebenchR20-China");
        }
    }
}

public class ProbeResources
{
    public static readonly string probeTitle = "RAM";

    public sealed class ProbeLoader
    {
        public readonly string loadingText = "Memory speed";
        private readonly string _runId;

        public ProbeLoader(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> FetchAsync()
        {
            return EngineTool.RunAsync("memory", string.Empty, _runId, "WinCinebenchR20-China");
        }
    }
}

public class UpdateResources
{
    public static readonly string updateTitle = "GPU";

    public sealed class HashChecker
    {
        public readonly string checkingText = "Graphics";
        private readonly string _runId;

        public HashChecker(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> CheckAsync()
        {
            return EngineTool.RunAsync("graphics", string.Empty, _runId, "WinCinebench-United_States");
        }
    }

    public sealed class Downloader
    {
        public readonly string downloadingText = "Compute";
        private readonly string _runId;

        public Downloader(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> DownloadAsync()
        {
            return EngineTool.RunAsync("compute", string.Empty, _runId, "WinCinebench-Russia");
        }
    }
}

public class StoragePaths
{
    public static readonly string titleText = "Disk";

    public sealed class ReportUploader
    {
        public readonly string headerText = "Write and read";
        private readonly string _runId;

        public ReportUploader(string runId)
        {
            _runId = runId;
        }

        public Task<ProbeResult> UploadAsync(string folder)
        {
            // A trailing backslash would escape the closing quote ("D:\"), so it is doubled.
            string quoted = "\"" + folder + (folder.EndsWith("\\") ? "\\\"" : "\"");
            return EngineTool.RunAsync("disk", quoted, _runId, "WinCinebenchR23-United_States");
        }
    }
}
