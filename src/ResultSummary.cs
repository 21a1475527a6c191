/*
 * Mutable holder for a display color plus date, CPU, CPU clock, GPU and score text; each property
 * reads and writes its backing field with no parsing or validation.
 */
using Color = System.Windows.Media.Color;

public sealed class ResultSummary
{
    /// <summary>
    /// System.Windows.Media.Color is a struct, so until assigned this stays all-zero channels,
    /// which is transparent black.
    /// </summary>
    Color color;

    public Color Color { get => color; set => color = value; }

    string date;
    public string Date { get => date; set => date = value; }

    string cpu;
    public string Cpu { get => cpu; set => cpu = value; }



    string cpuClock;
    public string CpuClock { get => cpuClock; set => cpuClock = value; }

    string gpu;
    public string Gpu { get => gpu; set => gpu = value; }


    string score;
    public string Score { get => score; set => score = value; }

}
