using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Renvato.Info
{
    /// <summary>
    ///     A licence read from the licence file; productKey stays empty unless every check passed.
    /// </summary>
    public abstract class LicensedProduct
    {
        public string productKey { get; protected set; } = string.Empty;

        public string Serial { get; internal set; }

        public string Email { get; internal set; }
    }

    /// <summary>
    ///     Reads and checks the licence file that LoginWindow writes.
    ///     Format (UTF-8, one line): key|email|serial|type|diskFingerprint|signature, where key and serial are
    ///     "text.signature" and every signature is the maker's RSA (SHA-256, base64) signature.
    /// </summary>
    public static class RemoteCalls
    {
        /// <summary>
        ///     The maker's public key (RSA XML) that signs licences. It is not part of this repository,
        ///     so no signature verifies and every licence is refused.
        /// </summary>
        private static readonly string MakerPublicKey = null;

        public static LicensedProduct GetRemoteService()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), StringDecoder.GetString(1563739543), StringDecoder.GetString(1563739527));
            string[] fields;
            try
            {
                if (!File.Exists(file))
                {
                    return new None();
                }

                fields = File.ReadAllText(file, Encoding.UTF8).Trim().Split('|');
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new None();
            }

            if (fields.Length != 6)
            {
                return new None();
            }

            LicensedProduct licence;
            if (fields[3] == StringDecoder.GetString(1563739581))
            {
                licence = new FingerprintedLicense(fields);
            }
            else if (fields[3] == StringDecoder.GetString(1563739575))
            {
                licence = new ActivationLicense(fields);
            }
            else if (fields[3] == StringDecoder.GetString(1563739552))
            {
                licence = new UnboundLicense(fields);
            }
            else
            {
                return new None();
            }

            // A refused licence keeps no identity, so nothing shows it as licensed.
            if (!string.IsNullOrEmpty(licence.productKey))
            {
                licence.Email = fields[1];
                licence.Serial = fields[2];
            }

            return licence;
        }

        /// <summary>
        ///     The key is "text.signature" signed by the maker.
        /// </summary>
        public static bool RemoteFlagCheck(string key)
        {
            return IsSigned(key, string.Empty);
        }

        /// <summary>
        ///     The serial is "text.signature" signed by the maker together with the email it was issued to.
        /// </summary>
        public static bool RemoteAssign(string email, string serial)
        {
            return !string.IsNullOrEmpty(email) && IsSigned(serial, "|" + email);
        }

        /// <summary>
        ///     The last field is the maker's signature of the others joined by '|'.
        /// </summary>
        public static bool RemoteListCheck(string[] fields)
        {
            return fields != null && fields.Length > 1 && Verify(string.Join("|", fields, 0, fields.Length - 1), fields[fields.Length - 1]);
        }

        private static bool IsSigned(string value, string boundTo)
        {
            int dot = string.IsNullOrEmpty(value) ? -1 : value.LastIndexOf('.');
            return dot > 0 && Verify(value.Substring(0, dot) + boundTo, value.Substring(dot + 1));
        }

        private static bool Verify(string data, string signature)
        {
            if (string.IsNullOrEmpty(MakerPublicKey) || string.IsNullOrEmpty(signature))
            {
                return false;
            }

            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(MakerPublicKey);
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(data), CryptoConfig.MapNameToOID("SHA256"), Convert.FromBase64String(signature));
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return false;
            }
        }
    }
}
