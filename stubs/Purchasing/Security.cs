// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security) and the obfuscated store keys it
// generates into the project (GooglePlayTangle, AppleTangle). Only receipts the stand-in store issued for a paid
// purchase validate.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }

        DateTime purchaseDate { get; }

        string transactionID { get; }
    }

    internal class StandInPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; set; }

        public DateTime purchaseDate { get; set; }

        public string transactionID { get; set; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Throws IAPSecurityException unless the stand-in store issued this exact receipt.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            StandInStore.IssuedReceipt issued = StandInStore.FindReceipt(unityIAPReceipt);
            if (issued == null)
            {
                throw new IAPSecurityException("The receipt was not issued by the store.");
            }
            return new IPurchaseReceipt[]
            {
                new StandInPurchaseReceipt
                {
                    productID = issued.ProductId,
                    purchaseDate = issued.PurchaseDate,
                    transactionID = issued.TransactionId,
                },
            };
        }
    }

    /// <summary>The Google Play public key, obfuscated (the stand-in store signs nothing, so it is empty).</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    /// <summary>The Apple root certificate, obfuscated (the stand-in store signs nothing, so it is empty).</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
