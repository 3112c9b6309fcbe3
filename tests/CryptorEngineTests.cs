/*
 * Checks that CryptorEngine.Decrypt gives back text produced by Encrypt, blank line included, and
 * throws on sixteen zero bytes in base64 and on text that is not base64.
 */
using System;
using Xunit;

namespace BrickPainter.Tests
{
    public class CryptorEngineTests
    {
        [Fact]
        public void DecryptGivesBackWhatEncryptMadeAndThrowsOnAnythingElse()
        {
            string text = "1,2,3\n\n4,5,6";
            Assert.Equal(text, CryptorEngine.Decrypt(CryptorEngine.Encrypt(text, true), true));
            Assert.ThrowsAny<Exception>(() => CryptorEngine.Decrypt(Convert.ToBase64String(new byte[16]), true));
            Assert.ThrowsAny<Exception>(() => CryptorEngine.Decrypt("not a cipher text", true));
        }
    }
}
