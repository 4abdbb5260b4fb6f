/*
 * Checks a firmware image whose first 128 bytes form a header of fixed fields and whose last 4
 * bytes hold a CRC32 of the bytes between them. ValidateBinFile copies the header, logs each
 * field, then runs three checks in order and returns false at the first one that fails. First it
 * compares the stored CRC32 with one computed over the body. Next it rebuilds a 32-byte code from
 * that CRC through two DES encryptions and compares it with header bytes 48-79. Last it compares a
 * 16-byte XOR of header bytes 0-111 with bytes 112-127. The helpers keep no state, so calls do not
 * depend on each other.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace Dalvofen.Core.Models
{
    /// <summary>
    /// Every member is static, and the two key constants are used in sequence by ValidateBinFile,
    /// first DesKey1 and then DesKey2.
    /// </summary>
    public class BinFileValidator
    {
        // 校验信息的长度为128字节
        private const int VerificationInfoLength = 128;
        // DES 密钥，根据固件实际情况替换
        private const string DesKey1 = "DESKEY01";
        /// <summary>
        /// Used for the second encryption, which takes the output of the first encryption as its
        /// input.
        /// </summary>
        private const string DesKey2 = "DESKEY02";

        /// <summary>
        /// 验证Dalvofen固件Bin文件的完整性。
        /// </summary>
        /// <param name="fileBytes">bin文件的字节数组</param>
        /// <returns>若校验通过，返回true，否则返回false</returns>
        public static bool ValidateBinFile(byte[] fileBytes)
        {
            // A null array throws here, and an array of 0 to 127 bytes is rejected before any
            // field is read.
            if (fileBytes.Length < VerificationInfoLength)
            {
                Global.Log.Information("文件长度不足128字节，无法进行校验。");
                return false;
            }

            // 提取前128字节的校验信息
            byte[] verificationInfo = new byte[VerificationInfoLength];
            Array.Copy(fileBytes, 0, verificationInfo, 0, VerificationInfoLength);

            // 1. 固件帧头 (0-15字节)
            byte[] frameHeader = new byte[16];
            Array.Copy(verificationInfo, 0, frameHeader, 0, 16);
            Global.Log.Information($"帧头: {BitConverter.ToString(frameHeader).Replace("-", " ")}");

            // 2. 产品型号 (16-31字节)
            byte[] productModelBytes = new byte[16];
            Array.Copy(verificationInfo, 16, productModelBytes, 0, 16);
            string productModel = GetAsciiString(productModelBytes);
            Global.Log.Information($"产品型号: {productModel}");


            // 3. 版本信息 (32-47字节)
            byte[] versionInfoBytes = new byte[16];
            Array.Copy(verificationInfo, 32, versionInfoBytes, 0, 16);
            string versionInfo = GetAsciiString(versionInfoBytes);
            Global.Log.Information($"版本信息: {versionInfo}");

            // 4. 获取固件校验码 (48-79字节)
            byte[] firmwareChecksum = new byte[32];
            Array.Copy(verificationInfo, 48, firmwareChecksum, 0, 32);
            Global.Log.Information($"固件校验码: {BitConverter.ToString(firmwareChecksum).Replace("-", " ")}");

            // 5. 校验预留部分 (80-111字节)
            byte[] reserved = new byte[32];
            Array.Copy(verificationInfo, 80, reserved, 0, 32);
            // The all-0xFF test of bytes 80-111 is only logged and never changes the return value.
            bool isReservedFilled = true;
            foreach (byte b in reserved)
            {
                if (b != 0xFF)
                {
                    isReservedFilled = false;
                    break;
                }
            }
            Global.Log.Information($"预留部分填充正确: {isReservedFilled}");

            // 6. 获取帧校验码 (112-127字节)
            byte[] frameChecksum = new byte[16];
            Array.Copy(verificationInfo, 112, frameChecksum, 0, 16);
            Global.Log.Information($"帧校验码存储值: {BitConverter.ToString(frameChecksum).Replace("-", " ")}");

            // ---------------------- 数据完整性验证 ---------------------- //

            // 读取最后4个字节作为固件的CRC32校验码
            if (fileBytes.Length < VerificationInfoLength + 4)
            {
                // Files of 128 to 131 bytes return here, so 132 bytes is the smallest length that
                // goes on, and it leaves an empty body between the header and the CRC.
                Global.Log.Information("文件长度不足，无法获取固件CRC32校验码。");
                return false;
            }

            byte[] crcBytes = new byte[4];
            Array.Copy(fileBytes, fileBytes.Length - 4, crcBytes, 0, 4);
            // BitConverter reads in the platform's byte order, so on a little-endian machine the
            // trailing bytes 01 02 03 04 give x = 0x04030201.
            uint x = BitConverter.ToUInt32(crcBytes);
            Global.Log.Information($"固件CRC32校验码 (x): 0x{x:X8}");

            // 计算帧头与末尾4字节之间固件的CRC32，须与存储值一致
            uint crc = System.IO.Hashing.Crc32.HashToUInt32(fileBytes.AsSpan(VerificationInfoLength, fileBytes.Length - VerificationInfoLength - 4));
            // The span starts after the header and stops before the trailing CRC; for a 132-byte
            // file it is empty, the computed CRC32 is 0, and so x must be 0 to pass.
            if (crc != x)
            {
                Global.Log.Information($"固件CRC32校验失败，计算值: 0x{crc:X8}");
                return false;
            }

            // 计算CRC32的取反: y = ~x
            uint y = ~x;
            Global.Log.Information($"固件CRC32校验码取反 (y): 0x{y:X8}");

            // 组合数据 (x 和 y 拼接, 小端模式)
            byte[] combineData = BitConverter.GetBytes(((ulong)y << 32) | x);
            // The ulong puts y in the high half and x in the low half, so GetBytes writes x first
            // and then y; for example, x = 0x12345678 and y = 0xEDCBA987 give 78 56 34 12 87 A9 CB
            // ED on a little-endian machine.
            Global.Log.Information($"组合后的数据 (x << 32) + y: {BitConverter.ToString(combineData).Replace("-", " ")}");

            // 第一次DES加密
            byte[] z1 = DESEncrypt(combineData, DesKey1);
            Global.Log.Information($"DES加密结果 z1: {BitConverter.ToString(z1).Replace("-", " ")}");

            // 第二次DES加密
            byte[] z2 = DESEncrypt(z1, DesKey2);
            // z2 encrypts z1 and not the combined data, so a change to either key also changes z2.
            Global.Log.Information($"DES加密结果 z2: {BitConverter.ToString(z2).Replace("-", " ")}");

            // 构造固件校验码: z = [z1, z2, 16个0xFF]
            byte[] firmwareChecksumCalculated = new byte[32];
            // Only 8 bytes of each DES result are used, filling bytes 0-15; the stored code must
            // also have 0xFF in bytes 16-31 for the comparison to succeed.
            Array.Copy(z1, 0, firmwareChecksumCalculated, 0, 8);
            Array.Copy(z2, 0, firmwareChecksumCalculated, 8, 8);
            for (int i = 16; i < 32; i++)
            {
                firmwareChecksumCalculated[i] = 0xFF;
            }
            Global.Log.Information($"计算得到的固件校验码: {BitConverter.ToString(firmwareChecksumCalculated).Replace("-", " ")}");

            // 比较存储的固件校验码与计算得到的
            bool firmwareChecksumValid = CompareBytes(firmwareChecksum, firmwareChecksumCalculated);
            Global.Log.Information($"固件校验码验证: {(firmwareChecksumValid ? "成功" : "失败")}");

            // Stopping here means the frame checksum is checked only after both the CRC and the
            // DES-derived code match.
            if (!firmwareChecksumValid)
            {
                return false;
            }

            // ---------------------- 帧校验码验证 ---------------------- //

            // 获取固件校验信息 (0-111字节)
            byte[] firmwareChecksumData = new byte[112];
            // Bytes 0-111 include the firmware code at 48-79, so the frame checksum also covers
            // the DES-derived value.
            Array.Copy(verificationInfo, 0, firmwareChecksumData, 0, 112);

            // 计算帧校验码
            byte[] frameChecksumCalculated = CalculateFrameChecksum(firmwareChecksumData);
            Global.Log.Information($"计算得到的帧校验码: {BitConverter.ToString(frameChecksumCalculated).Replace("-", " ")}");

            // 比较存储的帧校验码与计算得到的
            bool frameChecksumValid = CompareBytes(frameChecksum, frameChecksumCalculated);
            Global.Log.Information($"帧校验码验证: {(frameChecksumValid ? "成功" : "失败")}");

            return frameChecksumValid;
        }

        /// <summary>
        /// 将ASCII字节数组转换为字符串
        /// </summary>
        private static string GetAsciiString(byte[] bytes)
        {
            // ASCII字符串可能包含以0xFF填充的部分
            int endIndex = Array.IndexOf(bytes, (byte)0xFF);
            // The field ends at the first 0xFF byte, or uses all 16 bytes if there is none; for
            // example, "V1.2.." followed by 0xFF becomes "V1.2" once TrimEnd drops the trailing
            // dots, and any byte above 0x7F before that point decodes as '?'.
            if (endIndex < 0)
            {
                endIndex = bytes.Length;
            }
            return System.Text.Encoding.ASCII.GetString(bytes, 0, endIndex).TrimEnd('.');
        }

        /// <summary>
        /// 比较两个字节数组是否相同
        /// </summary>
        private static bool CompareBytes(byte[] a, byte[] b)
        {
            // Arrays of different lengths count as unequal; otherwise the loop returns at the
            // first byte that differs.
            if (a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 使用DES加密的ECB模式，PKCS7填充，取前8字节
        /// </summary>
        private static byte[] DESEncrypt(byte[] data, string key)
        {
            // DES needs an 8-byte key, so the key string must encode to exactly 8 ASCII bytes or
            // the Key setter throws.
            using (var des = new DESCryptoServiceProvider())
            {
                des.Key = System.Text.Encoding.ASCII.GetBytes(key);
                des.IV = new byte[8]; // ECB模式不使用IV
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;

                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                    // With PKCS7, an 8-byte input gains a whole padding block and gives 16 bytes;
                    // since ECB encrypts each block on its own, the first 8 bytes are the cipher
                    // of the input block alone.
                    cs.FlushFinalBlock();
                    byte[] encrypted = ms.ToArray();
                    // 取加密结果的前8字节
                    byte[] firstEightBytes = new byte[8];
                    // PKCS7 output is never shorter than one 8-byte block, even for empty input,
                    // so this copy always has 8 bytes to take.
                    Array.Copy(encrypted, 0, firstEightBytes, 0, 8);
                    return firstEightBytes;
                }
            }
        }

        /// <summary>
        /// 计算帧校验码: 前112字节按16字节分为7组，依次异或
        /// </summary>
        private static byte[] CalculateFrameChecksum(byte[] data)
        {
            // Callers must pass exactly 112 bytes, which is 7 blocks of 16; ValidateBinFile always
            // passes a fresh 112-byte copy.
            if (data.Length != 112)
                throw new ArgumentException("数据长度必须为112字节以计算帧校验码。");

            // Starting from zeros makes the result the XOR of all 7 blocks; for example, if byte 0
            // of block 0 is 0x0F, byte 0 of block 1 is 0xF0 and every other byte is zero, then
            // result byte 0 is 0xFF.
            byte[] result = new byte[16];

            for (int i = 0; i < 7; i++)
            {
                byte[] block = new byte[16];
                Array.Copy(data, i * 16, block, 0, 16);
                // Each pass gets a new array from XORBytes, which replaces result, so the block
                // arrays are never changed.
                result = XORBytes(result, block);
            }

            return result;
        }

        /// <summary>
        /// 对两个等长字节数组进行异或运算
        /// </summary>
        private static byte[] XORBytes(byte[] a, byte[] b)
        {
            // Arrays of different lengths throw rather than being cut short;
            // CalculateFrameChecksum always passes two 16-byte arrays.
            if (a.Length != b.Length)
                throw new ArgumentException("XOR操作的两个数组长度必须相同。");

            byte[] result = new byte[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                result[i] = (byte)(a[i] ^ b[i]);
            }
            return result;
        }
    }
}
