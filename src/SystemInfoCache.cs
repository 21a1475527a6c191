/// <summary>
/// Holds one static fs value that callers read through GetCurrent and that the private SetCurrent
/// assigns. Refresh and the Validate methods hand their work to fq.bjm(), passing fq.bjo(), a fixed
/// string key and their arguments in an object array; ValidateAll's string array goes in as a
/// single element. Validate results are unboxed to bool.
/// </summary>
static class SystemInfoCache
{
    static fs current;

    public static fs GetCurrent()
    {
        return current;
    }

    static void SetCurrent(fs value)
    {
        current = value;
    }

    public static void Refresh()
    {
        fq.bjm().aic(fq.bjo(), "", null);
    }

    public static bool ValidateItem(string item)
    {
        return (bool)fq.bjm().abd(fq.bjo(), "M27(IQ&Ld,", new object[]
        {
        item
        });
    }

    public static bool ValidatePair(string first, string second)
    {
        return (bool)fq.bjm().abd(fq.bjo(), "M27(IQ&Lb:", new object[]
        {
        first,
        second
        });
    }

    public static bool ValidateAll(string[] items)
    {
        return (bool)fq.bjm().abd(fq.bjo(), "M27(IW/Qf-", new object[]
        {
        items
        });
    }
}
