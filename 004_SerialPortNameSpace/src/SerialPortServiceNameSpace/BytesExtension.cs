/*
 * Extension methods that turn raw serial-frame bytes into numbers, hex text and printable strings,
 * parse hex text back into bytes, and map single status bytes or packed bit fields to display
 * text. Every method is a static extension on IEnumerable<byte>, byte, string or int, so each call
 * stands alone and can be chained, for example slicing a frame with LINQ and calling BytesToInt on
 * the slice. Only HexStringToBytes reaches outside its arguments, writing to the global Log when
 * an input length does not fit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static Dalvofen.Core.Global;

namespace SerialPortServiceNameSpace
{
    public static class BytesExtension
    {
        /// <summary>
        /// 将数据位数组转为Int型
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static int BytesToInt(this IEnumerable<byte> bytes)
        {
            // Bytes are read little-endian: index 0 is least significant, so {0x34, 0x12} gives
            // 0x1234 (4660), and an empty input gives 0.
            var arrays = bytes.ToArray();
            int length = arrays.Length;
            int value = 0;
            for (int i = length - 1; i >= 0; i--)
            {
                value += (arrays[i] << (8 * i));
            }
            return value;
        }

        /// <summary>
        /// 将字节数据转为Hex格式字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string BytesToHex(this IEnumerable<byte> bytes)
        {
            // BitConverter writes uppercase pairs joined by '-', which become spaces, so {0x0A,
            // 0xFF} gives "0A FF" and an empty input gives an empty string.
            return BitConverter.ToString(bytes.ToArray()).Replace("-", " ");
        }

        /// <summary>
        /// 将Byte数组转换为字符串类型,遇到'.'结束
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string BytesToStr(this IEnumerable<byte> bytes)
        {
            var arrays = bytes.ToArray();
            int length = arrays.Length;
            string str = "";
            for (int i = 0; i < length; i++)
            {
                // Stops at the first '.' and drops it; 0x00, space and 0xFF are skipped as
                // padding, and each other byte maps straight to the char with the same code, with
                // no multi-byte decoding, so {0x31, 0x00, 0x2E, 0x32} gives "1".
                if (arrays[i] == 0x2E)
                {
                    return str;
                }
                if (arrays[i] != 0x00 && arrays[i] != 0x20 && arrays[i] != 0xFF)
                {
                    str += (char)arrays[i];
                }
            }
            return str;
        }

        /// <summary>
        /// 将Byte数组转换为字符串类型,不结束
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string BytesToStrWithPoint(this IEnumerable<byte> bytes)
        {
            var arrays = bytes.ToArray();
            int length = arrays.Length;
            string str = "";
            for (int i = 0; i < length; i++)
            {
                // Same padding filter as BytesToStr but keeps every '.', so {0x31, 0x2E, 0x32,
                // 0xFF} gives "1.2".
                if (arrays[i] != 0x00 && arrays[i] != 0x20 && arrays[i] != 0xFF)
                {
                    str += (char)arrays[i];
                }
            }
            return str;
        }

        /// <summary>
        /// Hex字符串转换为字节
        /// </summary>
        /// <param name="hexStr"></param>
        /// <param name="Flag_Space">是否需要空格</param>
        /// <returns></returns>
        public static byte[] HexStringToBytes(this string hexStr, bool Flag_Space = false)
        {
            // Null or empty input returns an empty array; one leading "0x" or "0X" is removed
            // before the length checks.
            if (string.IsNullOrEmpty(hexStr)) return new byte[] { };
            //去掉前面的0X
            if (hexStr.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hexStr = hexStr.Remove(0, 2);

            int hexStrLength = hexStr.Length;
            int byteLength = 0;
            //带空格
            if (Flag_Space)
            {
                // Spaced form takes three characters per byte, and the last byte may omit its
                // separator: "0A 1B 2C" has 8 characters, so (8 + 1) / 3 = 3 bytes. A length of 3n
                // + 1 is logged and leaves byteLength at 0, so an empty array comes back.
                if (hexStrLength % 3 == 0)
                {
                    byteLength = hexStrLength / 3;
                }
                else if (hexStrLength % 3 == 2)
                {
                    byteLength = (hexStrLength + 1) / 3;
                }
                else
                {
                    Log.Error("Please insert space for adjacent bytes！", "Tips");
                }

                byte[] bytes = new byte[byteLength];

                for (int i = 0; i < byteLength; i++)
                {
                    // Only the two hex digits at each three-character step are read, and the
                    // separator character itself is never checked; byte.Parse throws
                    // FormatException on a non-hex digit.
                    bytes[i] = byte.Parse(hexStr.Substring(i * 3, 2), NumberStyles.HexNumber);
                }
                return bytes;
            }

            if (!Flag_Space)
            {
                // An odd length is logged but not rejected: integer division drops the last
                // character, so "0A1" yields {0x0A}.
                if (hexStrLength % 2 == 1)
                {
                    Log.Error("Please remove the space between adjacent bytes！", "Tips");
                }
                byteLength = hexStrLength / 2;

                byte[] bytes = new byte[byteLength];

                for (int i = 0; i < byteLength; i++)
                {
                    // Unspaced form: "0A1B" gives {0x0A, 0x1B}.
                    bytes[i] = byte.Parse(hexStr.Substring(i * 2, 2), NumberStyles.HexNumber);
                }
                return bytes;
            }
            return new byte[] { };
        }

        /// <summary>
        /// 0x55表示'不支持'
        /// 0xAAh表示'支持'
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToSupposedText(this byte data)
        {
            switch (data)
            {
                case 0x55:
                    return "不支持";

                case 0xAA:
                    return "支持";
            }
            // In this and the following text mappers, an unmatched value returns a prefix plus the
            // byte as two uppercase hex digits, so 0x07 ends in "07".
            return "未知数据" + data.ToString("X2");
        }

        /// <summary>
        /// 常规增压模式设置
        /// 0x01表示'正常'
        /// 0x02表示'柔和'
        /// 0x03表示'强劲'
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToBootModeText(this byte data)
        {
            switch (data)
            {
                case 0x01:
                    return "正常";

                case 0x02:
                    return "柔和";

                case 0x03:
                    return "强劲";
            }
            return "未知数据" + data.ToString("X2");
        }

        /// <summary>
        /// 增压速度感应来源设置
        /// 0x55表示'仅车轮触发'16进制0x55,10进制85
        /// 0xAA表示'车轮+踏频估算'，16进制0xAA,10进制170 
        /// 0xEE表示通讯获取，16进制0xEE,10进制238  
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToBootSpeedSensorSourceText(this byte data)
        {
            switch (data)
            {
                case 0x55:
                    return "车轮触发";

                case 0xAA:
                    return "踏频估算";

                case 0xEE:
                    return "通讯获取";
            }
            return "未知数据" + data.ToString("X2");
        }

        /// <summary>
        /// 尾灯工作模式设置
        /// 0x01表示'连接尾灯强制常亮'
        /// 0x02表示'连接尾灯电量闪烁'
        /// 0x03表示'连接刹车强制常亮'
        /// 0x04表示'连接刹车电量闪烁'
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToLightWorkModeText(this byte data)
        {
            switch (data)
            {
                case 0x01:
                    return "连接尾灯 刹车高亮";

                case 0x02:
                    return "连接尾灯 刹车闪烁";

                case 0x03:
                    return "连接刹车 刹车高亮";

                case 0x04:
                    return "连接刹车 刹车闪烁";
            }
            return "未知数据" + data.ToString("X2");
        }

        /// <summary>
        /// 尾灯额定电源电压设置
        /// 0x06表示'6V系统'
        /// 12表示'12V系统'
        /// 0xFF表示'随电池电压系统'
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToLightVoltageText(this byte data)
        {
            switch (data)
            {
                case 0x06:
                    return "6V";

                // 12 is decimal, which is 0x0C, unlike the hex labels around it.
                case 12:
                    return "12V";

                case 0xFF:
                    return "随电池电压";
            }
            return "未知数据" + data.ToString("X2");
        }

        /// <summary>
        /// msb 表示自动变速器当前模式,
        /// lsb 表示变速器使能状态
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToTransmissionText(this byte data)
        {
            // Shifting right by 5 leaves the top three bits, 0–7. For example, 0x40 gives 0b010,
            // and 0xF0 (no transmission) gives 0b111.
            switch (data >> 5)
            {
                // Only the patterns 001, 010, 100 and 111 are named; 000, 011, 101 and 110 fall to
                // the unknown text, which prints the whole byte, low five bits included.
                case 0b001:
                    return "关机模式/初始化";

                case 0b010:
                    return "手动模式";

                case 0b100:
                    return "自动模式";

                case 0xF0 >> 5:
                    return "无变速器";
            }
            return "未知数据" + data.ToString("X2");
        }


        /// <summary>
        /// Bit15 保护方式
        /// Bit12~Bit13 保护延时
        /// Bit0~Bit10 欠压保护电压 0.1V
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToUndervoltageProtectionText(this int data)
        {
            // Bit 15 and above go to msb, bits 12–13 to delay and bits 0–10 to voltage, while bits
            // 11 and 14 are ignored. 0x9190 gives msb 1, delay 1 printed as 1 * 10 + 5 = 15, and
            // voltage 0x190 = 400, printed raw rather than scaled by 0.1 V.
            int msb = data >> 15;
            int delay = ((data >> 12) & (0x0003));
            int voltage = data & (0x07FF);
            return $"保护方式 {msb} 保护延时{(delay * 10 + 5)} 欠压保护电压{voltage}";
        }

        /// <summary>
        /// bit7	限功率状态标志位	0未限功率 1 限功率;
        /// Bit0~6	当前请求功率	瞬时值(Watt);
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToCurrentlimitingText(this byte data)
        {
            // 0xB2 splits into flag 1 and requested power 0x32 = 50.
            int msb = data >> 7;
            int value = data & (0x7F);
            return $"标志 {msb} 值{value}";
        }

        /// <summary>
        /// Bit11起	分频系数	0:÷100 1:÷10000
        /// Bit0~Bit11	额定功率	0: X 1:2^x W
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string ByteToMotorPower(this int data)
        {
            // msb takes bit 11 and up, while the mask keeps bits 0–11, so bit 11 shows in both:
            // 0x0A05 gives msb 1 and a value printed in hex with at least two digits as "A05".
            int msb = data >> 11;
            int value = data & (0xFFF);
            return $"分频系数{msb} 额定功率{value.ToString("X2")}";
        }
    }
}
