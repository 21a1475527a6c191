/// <summary>
///     What one engine run answered: the value (or the write value of a pair), the read value and the engine's message.
/// </summary>
public sealed class ProbeResult
{
    public ulong value;

    public ulong readValue;

    public string message;

    public ProbeResult()
    {
    }

    public ProbeResult(string message)
    {
        this.message = message;
    }
}
