/*
 * Tests three small drive manager services, reaching the encryption class and the CSD constructor
 * through reflection because they are not public. Encrypt and Decrypt run file to file in a fresh
 * temporary folder that is removed afterwards. The CSD and name tests work on fixed byte arrays.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Valrolor.DriveManager.Service;
using Xunit;

namespace Tests
{
    // The plain services of the drive manager: file encryption, the SD card's CSD register and FS2020 names.
    public class DriveManagerServiceTests
    {
        [Fact]
        public void FileEncryptedOverALongerFileDecryptsToTheOriginal()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string clear = Path.Combine(dir, "clear.txt"), cipher = Path.Combine(dir, "cipher.bin"), back = Path.Combine(dir, "back.txt");
                File.WriteAllText(clear, "axis 1 parameters");
                // Both output files start as 4096 zero bytes, longer than the text, so the round
                // trip matches only if no leftover bytes remain.
                File.WriteAllBytes(cipher, new byte[4096]);
                File.WriteAllBytes(back, new byte[4096]);

                Type service = typeof(FS2020).Assembly.GetType("Valrolor.DriveManager.Service.EncryptDecrypt"); // internal
                Type[] files = { typeof(string), typeof(string), typeof(string) };
                service.GetMethod("Encrypt", files).Invoke(null, new object[] { clear, cipher, "pw" });
                service.GetMethod("Decrypt", files).Invoke(null, new object[] { cipher, back, "pw" });

                Assert.Equal("axis 1 parameters", File.ReadAllText(back));
            }
            finally
            {
                // The recursive delete removes the folder and its files even when an assertion
                // failed.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void CsdSizeMultiplierIsTheThreeBitField()
        {
            byte[] raw = new byte[16];
            raw[5] = 0x01; // C_SIZE_MULT bits 2..1 = 01
            raw[4] = 0x80; // C_SIZE_MULT bit 0 = 1
            // CSD's constructor is non-public, so the instance is created through Activator with
            // the 16 raw bytes.
            var csd = (CSD)Activator.CreateInstance(typeof(CSD), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { raw }, null);

            // The three bits combine as 0b011, which is 3.
            Assert.Equal(3, csd.CSizeMult);
        }

        [Fact]
        public void PaddedNameWithAccentsReadsWithoutTrailingZeros()
        {
            byte[] name = new byte[24];
            // "Übersicht" is 10 UTF-8 bytes, with Ü taking two, so 14 zero bytes follow. The read
            // must drop them and decode the two-byte letter.
            Encoding.UTF8.GetBytes("Übersicht").CopyTo(name, 0);

            Assert.Equal("Übersicht", FS2020.ByteArray2Str(name));
        }
    }
}
