// Stand-in for the maker's benchmark engine: measures each test for real, briefly, and answers in RemoteCallClient.RunToolAsync's protocol.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

internal static class Program
{
    private const double Seconds = 1.5;
    private const double MB = 1 << 20;
    internal static long _sink;

    private static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: RenvatoEngine test seed kind [threads | folder]; tests: integer float sha256 md5 memory disk graphics compute");
            return 1;
        }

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

        string test = args[0], seed = args[1], argument = args.Length > 3 ? args[3] : string.Empty;
        int threads = test == "integer" || test == "float" ? int.Parse(argument) : test == "graphics" || test == "compute" ? Environment.ProcessorCount : 1;
        ulong value = 0;
        string result = null, message;

        switch (test)
        {
            case "integer":
                value = (ulong)Measure(threads, () => () =>
                {
                    uint x = (uint)Environment.TickCount | 1;
                    for (int i = 0; i < 1000000; i++)
                    {
                        x ^= x << 13;
                        x ^= x >> 17;
                        x ^= x << 5;
                    }
                    _sink = x;
                    return 6000000;
                });
                message = "integer xorshift ops/s";
                break;
            case "float":
                value = (ulong)Measure(threads, () => () =>
                {
                    double a = 1, b = 2;
                    for (int i = 0; i < 1000000; i++)
                    {
                        a = a * 0.9999999 + 1e-7;
                        b = b * 0.9999998 + 2e-7;
                    }
                    _sink = (long)(a + b);
                    return 4000000;
                });
                message = "floating-point multiply-add ops/s";
                break;
            case "sha256":
            case "md5":
                value = (ulong)(Measure(1, () =>
                {
                    HashAlgorithm hash = test == "md5" ? (HashAlgorithm)MD5.Create() : SHA256.Create();
                    var data = new byte[1 << 20];
                    new Random().NextBytes(data);
                    return () => hash.TransformBlock(data, 0, data.Length, null, 0);
                }) / MB);
                message = test + " hash MB/s of 1 MB blocks";
                break;
            case "memory":
                value = (ulong)(Measure(1, () =>
                {
                    byte[] source = new byte[64 << 20], target = new byte[64 << 20];
                    return () =>
                    {
                        Buffer.BlockCopy(source, 0, target, 0, source.Length);
                        return source.Length;
                    };
                }) / MB);
                message = "memory copy MB/s of 64 MB blocks";
                break;
            case "graphics":
                value = (ulong)Measure(threads, () =>
                {
                    var frame = new int[320 * 240];
                    return () =>
                    {
                        for (int y = 0; y < 240; y++)
                        {
                            for (int x = 0; x < 320; x++)
                            {
                                double nx = (x - 160) / 110.0, ny = (y - 120) / 110.0, nz = 1 - nx * nx - ny * ny;
                                double light = nz > 0 ? Math.Max(0, -0.5 * nx - 0.5 * ny + 0.7071 * Math.Sqrt(nz)) : 0;
                                frame[y * 320 + x] = (int)(light * 255) * 0x010101;
                            }
                        }
                        return frame.Length;
                    };
                });
                message = "CPU software render of a lit sphere (stand-in for the GPU graphics test), pixels/s";
                break;
            case "compute":
                value = (ulong)Measure(threads, () => () =>
                {
                    long iterations = 0;
                    for (int p = 0; p < 128 * 128; p++)
                    {
                        double cr = -2 + p % 128 * 2.5 / 128, ci = -1.25 + p / 128 * 2.5 / 128, zr = 0, zi = 0;
                        int n = 0;
                        for (; n < 256 && zr * zr + zi * zi < 4; n++)
                        {
                            double t = zr * zr - zi * zi + cr;
                            zi = 2 * zr * zi + ci;
                            zr = t;
                        }
                        iterations += n;
                    }
                    return iterations;
                });
                message = "CPU Mandelbrot kernel (stand-in for the GPU compute test), iterations/s";
                break;
            case "disk":
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, argument), file = Path.Combine(folder, "RenvatoEngine.tmp");
                bool created = !Directory.Exists(folder);
                Directory.CreateDirectory(folder);
                var block = new byte[4 << 20];
                new Random().NextBytes(block);
                long written = 0, read = 0;
                double writeSeconds, readSeconds;
                try
                {
                    var watch = Stopwatch.StartNew();
                    using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough))
                    {
                        for (; watch.Elapsed.TotalSeconds < Seconds && written < 256 << 20; written += block.Length)
                            stream.Write(block, 0, block.Length);
                        stream.Flush(true);
                    }
                    writeSeconds = watch.Elapsed.TotalSeconds;
                    watch.Restart();
                    using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None, 4096, FileOptions.SequentialScan))
                    {
                        int n;
                        while ((n = stream.Read(block, 0, block.Length)) > 0)
                            read += n;
                    }
                    readSeconds = watch.Elapsed.TotalSeconds;
                }
                finally
                {
                    File.Delete(file);
                    if (created)
                        Directory.Delete(folder);
                }
                ulong writeSpeed = (ulong)(written / MB / writeSeconds), readSpeed = (ulong)(read / MB / readSeconds);
                result = writeSpeed + "|" + readSpeed + "|" + StringDecoder.GetString(1563753632);
                message = string.Format("disk MB/s, {0} MB written through to {1} and read back (the read may come from the OS cache): write {2}, read {3}", written >> 20, folder, writeSpeed, readSpeed);
                break;
            default:
                Console.Error.WriteLine("unknown test: " + test);
                return 1;
        }

        if (result == null)
        {
            result = value.ToString();
            message += " on " + threads + " thread(s): " + value;
        }

        string key = Convert.ToBase64String(Encoding.UTF8.GetBytes(RemoteCallClient.ReadText(seed + versions[args[2]]).Substring(0, 32)));
        string payload = Encrypt(result, key);
        Console.WriteLine(StringDecoder.GetString(1563748721) + payload + "|" + message + "|" + RemoteCallClient.BuildToken(payload, seed));
        return 0;
    }

    /// <summary>
    ///     Runs the batches that each thread's factory makes until the time is up; returns units per second.
    /// </summary>
    private static double Measure(int threads, Func<Func<long>> factory)
    {
        long total = 0;
        var watch = new Stopwatch();
        var workers = new Thread[threads];
        for (int i = 0; i < threads; i++)
        {
            var batch = factory();
            workers[i] = new Thread(() =>
            {
                long count = 0;
                while (watch.Elapsed.TotalSeconds < Seconds)
                    count += batch();
                Interlocked.Add(ref total, count);
            });
        }
        watch.Start();
        foreach (var worker in workers)
            worker.Start();
        foreach (var worker in workers)
            worker.Join();
        return total / watch.Elapsed.TotalSeconds;
    }

    private static string Encrypt(string text, string key)
    {
        using (var aes = Aes.Create())
        {
            aes.KeySize = 256;
            aes.Key = Convert.FromBase64String(key);
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            var data = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            return Convert.ToBase64String(data);
        }
    }
}
