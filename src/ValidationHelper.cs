/// <summary>
/// Reports success only when HardwareCounters.Validate returns zero.
/// </summary>
internal static class ValidationHelper
{
    public static bool IsValidResult(string result)
    {
        return HardwareCounters.Validate(result) == 0u;
    }
}
