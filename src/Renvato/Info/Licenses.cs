namespace Renvato.Info
{
    public class FingerprintedLicense : LicensedProduct
    {
        public FingerprintedLicense(string[] fields)
        {
            string diskFingerprint = RemoteCallClient.ReadText(SystemInfo.GetDiskSerial());
            if (RemoteCalls.RemoteFlagCheck(fields[0]) && RemoteCalls.RemoteAssign(fields[1], fields[2]) && fields[3] == StringDecoder.GetString(1563739581) && diskFingerprint == fields[4] && RemoteCalls.RemoteListCheck(fields))
            {
                productKey = fields[0];
            }
        }
    }

    public class ActivationLicense : LicensedProduct
    {
        public ActivationLicense(string[] fields)
        {
            string diskFingerprint = RemoteCallClient.ReadText(SystemInfo.GetDiskSerial());
            if (RemoteCalls.RemoteFlagCheck(fields[0]) && RemoteCalls.RemoteAssign(fields[1], fields[2]) && fields[3] == StringDecoder.GetString(1563739575) && diskFingerprint == fields[4] && RemoteCalls.RemoteListCheck(fields))
            {
                productKey = fields[0];
            }
        }
    }

    public class UnboundLicense : LicensedProduct
    {
        public UnboundLicense(string[] fields)
        {
            if (RemoteCalls.RemoteFlagCheck(fields[0]) && RemoteCalls.RemoteAssign(fields[1], fields[2]) && fields[3] == StringDecoder.GetString(1563739552) && RemoteCalls.RemoteListCheck(fields))
            {
                productKey = fields[0];
            }
        }
    }

    public class None : LicensedProduct
    {
        public None()
        {
            productKey = string.Empty;
        }
    }
}
