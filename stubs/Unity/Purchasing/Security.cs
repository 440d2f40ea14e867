// Stand-in for Unity IAP (UnityEngine.Purchasing.Security): receipt validation. No store key is
// made, so the tangles hold none and every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) {}
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    public class CrossPlatformValidator
    {
        readonly string appId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appId)
        {
            this.appId = appId;
        }

        // A receipt's signature cannot be checked without a key, so none is accepted.
        public object[] Validate(string receipt)
        {
            throw new IAPSecurityException("no store key is held, so the receipt for " + appId + " cannot be verified");
        }
    }
}
