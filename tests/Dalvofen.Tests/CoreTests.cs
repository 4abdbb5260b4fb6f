using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Dalvofen.Core;
using Dalvofen.Core.Models;
using Xunit;

namespace Dalvofen.Tests
{
    public class CoreTests
    {
        /// <summary>Builds a firmware image the way the validator reads one: a 128-byte header,
        /// a body and a trailing CRC-32 of the body whose DES pair stands in the header.</summary>
        public static byte[] MakeValidImage(int bodyLength)
        {
            var image = new byte[128 + bodyLength];
            new Random(7).NextBytes(image);
            Array.Copy("MODEL-X".Select(c => (byte)c).ToArray(), 0, image, 16, 7);
            uint crc = System.IO.Hashing.Crc32.HashToUInt32(image.AsSpan(128, bodyLength - 4));
            BitConverter.GetBytes(crc).CopyTo(image, image.Length - 4);
            byte[] pair = BitConverter.GetBytes(((ulong)~crc << 32) | crc);
            byte[] z1 = Des(pair, "DESKEY01");
            byte[] z2 = Des(z1, "DESKEY02");
            Array.Copy(z1, 0, image, 48, 8);
            Array.Copy(z2, 0, image, 56, 8);
            for (int i = 64; i < 112; i++) image[i] = 0xFF;
            for (int i = 0; i < 16; i++)
            {
                byte x = 0;
                for (int g = 0; g < 7; g++) x ^= image[g * 16 + i];
                image[112 + i] = x;
            }
            return image;
        }

        static byte[] Des(byte[] data, string key)
        {
            using var des = DES.Create();
            des.Key = System.Text.Encoding.ASCII.GetBytes(key);
            return des.EncryptEcb(data, PaddingMode.PKCS7).Take(8).ToArray();
        }

        [Fact]
        public void BinFileValidator_AcceptsWellFormedImage_RejectsShortOrChanged()
        {
            var image = MakeValidImage(300);
            Assert.True(BinFileValidator.ValidateBinFile(image));
            Assert.False(BinFileValidator.ValidateBinFile(image.Take(100).ToArray()));

            var header = (byte[])image.Clone();
            header[3] ^= 0x01;
            Assert.False(BinFileValidator.ValidateBinFile(header));
            var body = (byte[])image.Clone();
            body[^1] ^= 0x01;
            Assert.False(BinFileValidator.ValidateBinFile(body));
            var firmware = (byte[])image.Clone();
            firmware[200] ^= 0x01;
            Assert.False(BinFileValidator.ValidateBinFile(firmware));
        }

        [Fact]
        public void UpdateFile_NumbersPacketsFromOne_PadsLast_AndDropsHeaderOnlyWhenValidated()
        {
            var image = MakeValidImage(300);
            var file = new UpdateFile(image.ToList());
            Assert.True(file.Validated);
            Assert.Equal(4, file.Bags);
            Assert.Equal(image.Take(128), file[1]);
            Assert.Equal(image.Skip(384).Concat(Enumerable.Repeat((byte)0xFF, 84)), file[4]);

            file.RemoveCheckHeader();
            Assert.Equal(300, file.Count);
            Assert.Equal(3, file.Bags);
            Assert.Equal(image.Skip(128).Take(128), file[1]);

            var plain = new UpdateFile(Enumerable.Range(0, 200).Select(i => (byte)i).ToList());
            Assert.False(plain.Validated);
            plain.RemoveCheckHeader();
            Assert.Equal(200, plain.Count);
            Assert.Equal(2, plain.Bags);
        }

        [Fact]
        public void Config_SaveThenLoad_ReturnsWhatWasSaved()
        {
            string saved = File.Exists(Global.ConfigPath) ? File.ReadAllText(Global.ConfigPath) : null;
            try
            {
                new Config { Language = "JP", Theme = "#112233", SavedLoginInfo = "abc", DriverInstalled = true }.Save();
                var loaded = Config.Load();
                Assert.Equal(("JP", "#112233", "abc", true), (loaded.Language, loaded.Theme, loaded.SavedLoginInfo, loaded.DriverInstalled));
            }
            finally
            {
                if (saved == null) File.Delete(Global.ConfigPath); else File.WriteAllText(Global.ConfigPath, saved);
            }
        }
    }
}
