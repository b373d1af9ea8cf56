/*
 * Hashes strings into hex identifiers: an MD5 digest as lowercase hex, and a per-device SHA-512
 * digest of the Unity device identifier joined with a fixed string.
 */
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    public static class EncodingUtils
    {
        public static string GetMd5Sum(string str)
        {
            // Encode the string
            byte[] buffer = Encoding.ASCII.GetBytes(str);

            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(buffer);
            // The sixteen hash bytes become 32 lowercase hex characters once the dashes are
            // removed.
            return System.BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }

        /// <summary>
        /// Gets the unique device identifier.
        /// Uses a combination of SystemInfo.deviceUniqueIdentifier and staticString.
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueDeviceIdentifier()
        {
            string staticString = "DEVICE_ID_SALT_PLACEHOLDER";
            string identifier = SystemInfo.deviceUniqueIdentifier + staticString;

            HashAlgorithm sha = new SHA512Managed();
            // The 64-byte digest becomes 128 uppercase hex characters, since BitConverter emits
            // uppercase.
            identifier = System.BitConverter.ToString(sha.ComputeHash(Encoding.ASCII.GetBytes(identifier))).Replace("-", string.Empty);

            return identifier;
        }
    }
}
