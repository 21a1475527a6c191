using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RunProcessAsTask;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class EngineProtocolTests
{
    // The key rule of RemoteCallClient.RunToolAsync: base64 of the first 32 characters of ReadText(seed + version).
    private static string Key(string seed, string version)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(RemoteCallClient.ReadText(seed + version).Substring(0, 32)));
    }

    private static string Encrypt(string text, string key)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Convert.FromBase64String(key);
            aes.GenerateIV();
            using (var encryptor = aes.CreateEncryptor())
            {
                var plain = Encoding.UTF8.GetBytes(text);
                var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                var data = new byte[16 + cipher.Length];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, 16);
                return Convert.ToBase64String(data);
            }
        }
    }

    [Fact]
    public void APayloadEncryptedWithTheRunsKeyDecryptsAndOnlyItsTokenIsAccepted()
    {
        var seed = Guid.NewGuid().ToString();
        var payload = Encrypt("1234|5678|" + StringDecoder.GetString(1563753632), Key(seed, "3.0"));

        Assert.Equal("1234|5678|" + StringDecoder.GetString(1563753632), RemoteCallClient.DecryptPayload(payload, Key(seed, "3.0"), 256));
        Assert.Equal(RemoteCallClient.BuildToken(payload, seed), RemoteCallClient.BuildToken(payload, seed));
        Assert.NotEqual(RemoteCallClient.BuildToken(payload, seed), RemoteCallClient.BuildToken(payload, Guid.NewGuid().ToString()));
        Assert.NotEqual(RemoteCallClient.BuildToken(payload, seed), RemoteCallClient.BuildToken(Encrypt("1", Key(seed, "3.0")), seed));
        Assert.ThrowsAny<CryptographicException>(() => RemoteCallClient.DecryptPayload(payload, Key(seed, "3.5"), 256));
    }

    // RunToolAsync names WPF types and can't run under Mono: the engine is run as it runs it, and its line read the same way.
    [Fact]
    public async Task TheEngineAnswersAFloatRunInTheProtocolTheAppReads()
    {
        var seed = Guid.NewGuid().ToString();
        var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenvatoEngine.exe"), "float " + seed + " WinCinebenchR15-United_States 1") { CreateNoWindow = true };

        var output = await ProcessEx.RunAsync(info, new CancellationTokenSource(TimeSpan.FromMinutes(1)).Token);
        var fields = output.StandardOutput.Single(e => e.StartsWith(StringDecoder.GetString(1563748721))).Substring(6).Split('|');

        Assert.Equal(RemoteCallClient.BuildToken(fields[0], seed), fields[2]);
        Assert.True(ulong.Parse(RemoteCallClient.DecryptPayload(fields[0], Key(seed, "3.0"), 256)) > 0);
        Assert.False(string.IsNullOrEmpty(fields[1]));
    }
}
