using System;
using System.Security.Cryptography;
using System.Text;

internal static partial class RemoteCallClient
{
    /// <summary>
    ///     Lowercase hex SHA-256 of the UTF-8 text.
    /// </summary>
    public static string ReadText(string text)
    {
        using (var sha = SHA256.Create())
        {
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            var builder = new StringBuilder(hash.Length * 2);
            foreach (var b in hash)
            {
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }
    }

    public static string BuildToken(string payload, string seed)
    {
        return ReadText(seed + payload).Substring(0, 16);
    }

    /// <summary>
    ///     Decrypts base64 of (16-byte IV + AES-CBC/PKCS7 ciphertext) with the base64 key.
    /// </summary>
    public static string DecryptPayload(string cipherText, string key, int keySize)
    {
        var data = Convert.FromBase64String(cipherText);

        using (var aes = Aes.Create())
        {
            aes.KeySize = keySize;
            aes.Key = Convert.FromBase64String(key);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            var iv = new byte[16];
            Array.Copy(data, iv, 16);
            aes.IV = iv;

            using (var decryptor = aes.CreateDecryptor())
            {
                var plain = decryptor.TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
