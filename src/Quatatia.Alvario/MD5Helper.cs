using Alvario.Crypto;

namespace Quatatia.Alvario
{
    public static class MD5Helper
    {
        /// <summary>
        /// The MD5 hash of the given text as 32 lower-case hex digits (as the server checks it).
        /// </summary>
        public static string CalculateHash(string input)
        {
            return CryptoHelper.CreateMD5(input);
        }
    }
}
