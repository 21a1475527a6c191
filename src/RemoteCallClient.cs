/*
 * Runs an external tool, waits for it within a timeout, and turns its standard output into a
 * ProbeResult. The tool's output must contain a line that starts with a marker. That line holds
 * three '|'-separated fields: an encrypted payload, a value handed to the ProbeResult constructor,
 * and a check token. Any exception, including cancellation at the timeout, shows an error box and
 * returns an empty ProbeResult.
 */
using RunProcessAsTask;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

internal static partial class RemoteCallClient
{
    public static async Task<ProbeResult> RunToolAsync(string fileName, string arguments, TimeSpan timeout, string seed, string kind)
    {
        // The token source is cancelled once the timeout passes, which cancels RunAsync. The
        // resulting exception is handled by the catch block below.
        var cancellationTokenSource = new CancellationTokenSource(timeout);

        try
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                CreateNoWindow = true
            };

            var processResults = await ProcessEx.RunAsync(startInfo, cancellationTokenSource.Token);
            cancellationTokenSource.Dispose();

            ProbeResult results;

            // If no output line starts with the marker, the else branch returns zeros instead of
            // parsing anything.
            if (processResults.StandardOutput.Any(e => e.StartsWith(StringDecoder.GetString(1563748721))))
            {
                var versions = new Dictionary<string, string>
                {
                    {"WinCinebenchR15-China", "3.0"},
                    {"WinCinebenchR15-United_States", "3.0"},
                    {"WinCinebenchR15-Spain", "3.0"},
                    {"WinCinebenchR20-China", "3.5"},
                    {"WinCinebench-United_States", StringDecoder.GetString(1563748856)},
                    {"WinCinebench-Russia", StringDecoder.GetString(1563748916)},
                    {"WinCinebenchR23-United_States", StringDecoder.GetString(1563748870)}
                };

                // The key is built from the first 32 characters of ReadText(seed + version). Those
                // characters are encoded as UTF-8 and then as Base64. If kind is not a dictionary
                // key, or the text is shorter than 32 characters, an exception is thrown and the
                // catch block runs.
                string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(ReadText(seed + versions[kind]).Substring(0, 32)));

                string[] fields = new string[0];
                foreach (string line in processResults.StandardOutput)
                {
                    if (line.StartsWith(StringDecoder.GetString(1563748721)))
                    {
                        // Drops the first six characters and splits the rest on '|'. Only the
                        // first matching line is used.
                        fields = line.Substring(6).Split('|');
                        break;
                    }
                }

                // Field 2 must equal the token BuildToken computes from field 0 and the seed.
                // Otherwise the method throws, and the catch block returns an empty result.
                if (fields.Length < 3 || fields[2] != BuildToken(fields[0], seed))
                    throw new Exception(StringDecoder.GetString(1563748934));

                var data = DecryptPayload(fields[0], key, 256);

                results = new ProbeResult(fields[1]);

                {
                    // If the decrypted text contains the marker, it is read as two '|'-separated
                    // numbers, value then readValue. Otherwise it is a single number.
                    if (data.Contains(StringDecoder.GetString(1563753632)))
                    {
                        var pair = data.Split('|');

                        results.value = ulong.Parse(pair[0]);

                        results.readValue = ulong.Parse(pair[1]);
                    }

                    else
                    {
                        results.value = ulong.Parse(data);
                    }
                }
            }
            else
            {
                results = new ProbeResult();
                results.value = 0;
                results.readValue = 0;

                // Each kind shows a different message, except the Russia kind, which shows none.
                if (kind == "WinCinebench-United_States")
                    MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource(StringDecoder.GetString(1563749032)));
                else if (kind != "WinCinebench-Russia")
                    MessageBox.Show(Application.Current.MainWindow, (string)Application.Current.FindResource(StringDecoder.GetString(1563752161)));
            }

            return results;
        }
        catch
        {
            cancellationTokenSource.Dispose();
            MessageBox.Show((string)Application.Current.FindResource(StringDecoder.GetString(1563752161)), (string)Application.Current.FindResource(StringDecoder.GetString(1563739694)), MessageBoxButton.OK, MessageBoxImage.Hand);
            return new ProbeResult();
        }
    }
}
