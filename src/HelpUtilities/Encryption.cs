using System;
using System.Security.Cryptography;
using System.Text;

namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities
{
    public class Encryption
    {
        private static readonly Encryption sInstance = new Encryption();

        public static Encryption GetInstance()
        {
            return sInstance;
        }

        /// <summary>
        /// Encrypts the number for the current user with the OS's data protection, as Base64 text.
        /// </summary>
        public string GetEncryptedLicenseNumber(string licenseNumber)
        {
            byte[] encrypted = ProtectedData.Protect(Encoding.UTF8.GetBytes(licenseNumber), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encrypted);
        }
    }
}
