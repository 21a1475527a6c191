/// <summary>
/// Keeps the calling core busy until stopped
/// </summary>
internal sealed class LoadSpinner
{
    private volatile bool _stopped;

    public void SpinLoad()
    {
        while (!_stopped)
        {
        }
    }

    public void Stop()
    {
        _stopped = true;
    }
}
