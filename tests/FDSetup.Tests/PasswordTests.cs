/*
 * Checks the password file written by Password.EncryptAndSavePswdStr. The file holds an
 * eight-character signature, a 16-bit length of the rest, then the password as UTF-16 encrypted
 * with AES-CBC under the 32-byte key from BIOS\Password.key and a zero IV. Each test writes a
 * random key and a temporary data file, and Dispose deletes both. The other tests cover a password
 * that is too long and a missing key file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace FDSetup.Tests
{
    // The password file the flash tool reads: written with the key file that ships beside the flash tool.
    public class PasswordTests : IDisposable
    {
        /// <summary>
        /// The key file sits under the test's base directory, where the flash tool's folder would
        /// be.
        /// </summary>
        private readonly string keyFile = Path.Combine(AppContext.BaseDirectory, "BIOS", "Password.key");
        private readonly string dataFile = Path.GetTempFileName();
        private readonly byte[] key = RandomNumberGenerator.GetBytes(32);

        public PasswordTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(keyFile));
            File.WriteAllBytes(keyFile, key);
        }

        public void Dispose()
        {
            File.Delete(keyFile);
            File.Delete(dataFile);
        }

        private static SecureString Secure(string text)
        {
            SecureString secure = new SecureString();
            foreach (char c in text) secure.AppendChar(c);
            return secure;
        }

        [Fact]
        public void FileHoldsSignatureLengthAndThePasswordEncrypted()
        {
            Password.EncryptAndSavePswdStr(Secure("Adm1n-pässword"), dataFile);

            byte[] file = File.ReadAllBytes(dataFile);
            Assert.Equal("_HPPW12_", Encoding.ASCII.GetString(file, 0, 8));
            int length = BitConverter.ToUInt16(file, 8);
            // The length counts only the encrypted bytes after the ten-byte header.
            Assert.Equal(file.Length - 10, length);

            using Aes aes = Aes.Create();
            aes.Key = key;
            // DecryptCbc removes PKCS7 padding. "Adm1n-pässword" is 14 characters, 28 bytes of
            // UTF-16, padded to 32, so the length field is 32 and the file is 42 bytes.
            byte[] plain = aes.DecryptCbc(file.Skip(10).ToArray(), new byte[16]);
            Assert.Equal("Adm1n-pässword", Encoding.Unicode.GetString(plain));
        }

        [Fact]
        public void PasswordTooLongForTheFileIsRefused()
        {
            // 24 characters, 48 bytes of UTF-16, are refused with this message instead of being
            // written.
            CryptographicException ex = Assert.Throws<CryptographicException>(() => Password.EncryptAndSavePswdStr(Secure(new string('x', 24)), dataFile));
            Assert.Equal("Data is too long", ex.Message);
        }

        [Fact]
        public void MissingKeyFileCannotBeParsed()
        {
            // With the key file gone, the key cannot be read and the write fails before any file
            // is made.
            File.Delete(keyFile);
            CryptographicException ex = Assert.Throws<CryptographicException>(() => Password.EncryptAndSavePswdStr(Secure("pw"), dataFile));
            Assert.Equal("Unable to parse key", ex.Message);
        }
    }
}
