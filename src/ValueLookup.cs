using System;

/// <summary>
///     Turns the raw test results into scores: each group is a scaled logarithm
///     of a weighted sum of its results, the total a weighted sum of the groups.
/// </summary>
public static class ValueLookup
{
    public static int CpuScore(ulong intResult, ulong floatResult, ulong hashResult)
    {
        return Points(0.4 * intResult + 0.4 * floatResult + 0.2 * hashResult);
    }

    public static int GpuScore(ulong graphics, ulong compute)
    {
        return Points(0.6 * graphics + 0.4 * compute);
    }

    public static int RamScore(ulong ramSpeed, int ramSizeMb)
    {
        return Points(ramSpeed) + (int)Math.Round(25.0 * Math.Log10(1.0 + Math.Max(0, ramSizeMb)));
    }

    public static int DiskScore(ulong write, ulong read)
    {
        return Points(0.4 * write + 0.6 * read);
    }

    public static int TotalScore(int cpu, int gpu, int ram, int disk)
    {
        return (int)Math.Round(0.35 * Math.Max(0, cpu) + 0.35 * Math.Max(0, gpu) + 0.15 * Math.Max(0, ram) + 0.15 * Math.Max(0, disk));
    }

    private static int Points(double value)
    {
        return (int)Math.Round(100.0 * Math.Log10(1.0 + value));
    }
}
