using System.Security.Cryptography;
using System.Text;

namespace Alvario.Crypto
{
    public static class CryptoHelper
    {
        private const string RandomChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        /// <summary>
        /// The MD5 hash of the UTF-8 bytes of the given text, as 32 lower-case hex digits.
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// A random string of the given length made of letters and digits.
        /// </summary>
        public static string GetRandomString(int length)
        {
            var builder = new StringBuilder(length);
            for (int i = 0; i < length; i++)
            {
                builder.Append(RandomChars[RandomNumberGenerator.GetInt32(RandomChars.Length)]);
            }

            return builder.ToString();
        }
    }
}
