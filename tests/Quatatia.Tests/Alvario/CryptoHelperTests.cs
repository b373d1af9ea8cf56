/*
 * Checks that hashing text gives a lower-case hex digest and that random strings keep the asked
 * length.
 */
using Alvario.Crypto;
using Xunit;

namespace Quatatia.Tests.Alvario
{
    public class CryptoHelperTests
    {
        [Fact]
        public void CreateMD5GivesTheLowerCaseHexDigestOfTheText()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", CryptoHelper.CreateMD5("abc"));
        }

        [Fact]
        public void GetRandomStringGivesLettersAndDigitsOfTheAskedLength()
        {
            string random = CryptoHelper.GetRandomString(16);

            Assert.Equal(16, random.Length);
            // The anchored pattern rejects any character outside ASCII letters and digits.
            Assert.Matches("^[a-zA-Z0-9]+$", random);
        }
    }
}
