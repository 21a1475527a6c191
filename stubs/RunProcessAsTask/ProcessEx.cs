// Stand-in for RunProcessAsTask (ProcessEx.RunAsync and ProcessResults), on System.Diagnostics.Process.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace RunProcessAsTask
{
    public sealed class ProcessResults
    {
        public ProcessResults(string[] standardOutput)
        {
            StandardOutput = standardOutput;
        }

        public string[] StandardOutput { get; }
    }

    public static class ProcessEx
    {
        // Runs the process to its end, collecting its output lines; the token kills the process and cancels the task.
        public static Task<ProcessResults> RunAsync(ProcessStartInfo processStartInfo, CancellationToken cancellationToken)
        {
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.RedirectStandardError = true;

            var result = new TaskCompletionSource<ProcessResults>();
            var output = new List<string>();
            var registration = default(CancellationTokenRegistration);
            var process = new Process { StartInfo = processStartInfo, EnableRaisingEvents = true };
            process.OutputDataReceived += (s, e) =>
            {
                if (e.Data != null)
                {
                    output.Add(e.Data);
                }
            };
            process.ErrorDataReceived += (s, e) => { };
            process.Exited += (s, e) =>
            {
                // Waits for the redirected streams to be read to their end.
                process.WaitForExit();
                result.TrySetResult(new ProcessResults(output.ToArray()));
                registration.Dispose();
                process.Dispose();
            };

            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            registration = cancellationToken.Register(() =>
            {
                if (result.TrySetCanceled(cancellationToken))
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception e) when (e is InvalidOperationException || e is Win32Exception)
                    {
                        // It ended meanwhile.
                    }
                }
            });
            return result.Task;
        }
    }
}
