using System;
using System.IO;
using Renvato.Info;
using Xunit;

public class LicenceTests
{
    private static readonly string[] Kinds = { StringDecoder.GetString(1563739581), StringDecoder.GetString(1563739575), StringDecoder.GetString(1563739552) };

    [Fact]
    public void WithoutALicenceFileTheProgramIsUnlicensed()
    {
        var home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

        Assert.IsType<None>(RemoteCalls.GetRemoteService());
        Assert.Equal(string.Empty, RemoteCalls.GetRemoteService().productKey);
    }

    [Fact]
    public void NoLicenceOfAnyKindPassesTheChecksWithoutTheMakersKey()
    {
        foreach (var kind in Kinds)
        {
            var fields = new[] { "key.c2lnbmF0dXJl", "user@example.com", "serial.c2lnbmF0dXJl", kind, "fingerprint", "c2lnbmF0dXJl" };

            Assert.False(RemoteCalls.RemoteFlagCheck(fields[0]));
            Assert.False(RemoteCalls.RemoteAssign(fields[1], fields[2]));
            Assert.False(RemoteCalls.RemoteListCheck(fields));
        }
    }

    [Fact]
    public void AnUnboundLicenceFileIsReadButRefused()
    {
        var home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringDecoder.GetString(1563739543));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, StringDecoder.GetString(1563739527)), "key.c2ln|user@example.com|serial.c2ln|" + Kinds[2] + "|x|c2ln");

        var licence = RemoteCalls.GetRemoteService();

        Assert.IsType<UnboundLicense>(licence);
        Assert.Equal(string.Empty, licence.productKey);
        Assert.Null(licence.Email);
        Directory.Delete(home, true);
    }
}
