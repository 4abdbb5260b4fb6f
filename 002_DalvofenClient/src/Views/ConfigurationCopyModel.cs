/*
 * Turns a text listing of "name,number" pairs into a ConfigurationCopyModel of byte lists and
 * strings. Generate looks up each labelled value through getConfigValue, which returns the digits
 * after "name,". Each value goes into the lists as either one byte or as two little-endian bytes
 * from intTobyte, in a fixed order. The customer, bike and model strings come from separate line
 * matches. Any field that is absent or has no digits makes Generate throw, so a partial listing
 * yields no model.
 */
using static Dalvofen.Core.Global;
using SerialPortServiceNameSpace.Models;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dalvofen.Client.Views
{
    class ConfigurationCopyModel
    {
        public MotorUserInfo MotorUserInfo { get; set; }
        public MotorUserInfoTwo MotorUserInfoTwo { get; set; }
        public List<byte> MotorParams { get; set; }
        public string SN { get; set; }
        public string BikeID { get; set; }
        public string CustomerID { get; set; }
        public string Model { get; set; }

        /// <summary>
        /// Parses the whole listing in one pass. The order of Add and AddRange calls sets each
        /// value's byte position in the lists handed to the MotorUserInfo and MotorUserInfoTwo
        /// constructors, so reordering or dropping a line shifts every later byte.
        /// </summary>
        public static ConfigurationCopyModel Generate(string text)
        {
            var result = new ConfigurationCopyModel();

            // Two one-byte values, two-byte 停机时间, 24 one-byte values, then two-byte 低压保护 and two
            // one-byte values make 32 bytes. Convert.ToByte throws OverflowException for any value
            // above 255.
            var configGroup0 = new List<byte>();
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "指拨模式")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "启动模式")));
            configGroup0.AddRange(intTobyte(getConfigValue(text, "停机时间")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "限速值")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "下降速度")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "前飞")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "后飞")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "限流")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "温度预警")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "温度保护")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "码表")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "轮胎周长")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "系列号")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "ECO增益")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "ECO加速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "NORM增益")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "NORM加速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "SPORT增益")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "SPORT加速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "TURBO增益")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "TURBO加速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "SMART增益")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "SMART加速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "车速级数")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "踏频启动")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "速度信号来源")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "周长微调")));
            configGroup0.AddRange(intTobyte(getConfigValue(text, "低压保护")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "推行限速")));
            configGroup0.Add(Convert.ToByte(getConfigValue(text, "推行转速")));
            result.MotorUserInfo = new MotorUserInfo(configGroup0);

            // Two two-byte angle offsets followed by four one-byte values make 8 bytes.
            var configGroup1 = new List<byte>();
            configGroup1.AddRange(intTobyte(getConfigValue(text, "横滚角零偏")));
            configGroup1.AddRange(intTobyte(getConfigValue(text, "俯仰角零偏")));
            configGroup1.Add(Convert.ToByte(getConfigValue(text, "姿态传感器")));
            configGroup1.Add(Convert.ToByte(getConfigValue(text, "尾灯模式")));
            configGroup1.Add(Convert.ToByte(getConfigValue(text, "前灯电压")));
            configGroup1.Add(Convert.ToByte(getConfigValue(text, "尾灯电压")));
            result.MotorUserInfoTwo = new MotorUserInfoTwo(configGroup1);

            // The dot skips one separator character. The rest of the line, without its line
            // break ("\r\n" or "\n"), splits on "-", so
            // "A12-B7" gives CustomerID "A12" and BikeID "B7". A value without "-" throws on
            // parts[1]. Without the line, both stay null.
            var match = Regex.Match(text, @"软件属性.([^\r\n]*)");
            if (match.Success)
            {
                var parts = match.Groups[1].Value.Split("-");
                result.CustomerID = parts[0];
                result.BikeID = parts[1];

            }

            // As with 软件属性, the dot skips one separator and the rest of the line, without its line
            // break, becomes Model. Without a match Model stays null.
            match = Regex.Match(text, @"型号.([^\r\n]*)");
            if (match.Success)
            {
                result.Model = match.Groups[1].Value;
            }

            // Six two-byte values and one byte for 额定电压 make 13 bytes.
            result.MotorParams = new List<byte>();

            result.MotorParams.AddRange(intTobyte(getConfigValue(text, "额定功率")));
            // The name is used as a regex, where the brackets form a character class. That class
            // matches any single character among 额, 定, |, 空 and 载, followed by 转速.
            result.MotorParams.AddRange(intTobyte(getConfigValue(text, @"[额定|空载]转速")));
            result.MotorParams.AddRange(intTobyte(getConfigValue(text, "定子电阻")));
            result.MotorParams.AddRange(intTobyte(getConfigValue(text, "定子Lq")));
            result.MotorParams.AddRange(intTobyte(getConfigValue(text, "定子Ld")));
            result.MotorParams.AddRange(intTobyte(getConfigValue(text, "反电动势")));
            result.MotorParams.Add(Convert.ToByte(getConfigValue(text, "额定电压")));



            return result;
        }

        /// <summary>
        /// Keeps only the low 16 bits, low byte first. 300 (0x012C) gives {0x2C, 0x01}. 70000
        /// (0x11170) gives {0x70, 0x11}, and -1 gives {0xFF, 0xFF}.
        /// </summary>
        private static List<byte> intTobyte(int value)
        {
            byte v1 = (byte)(value & 0xFF);
            byte v2 = (byte)(value >> 8 & 0xFF);
            return new List<byte>(){ v1, v2 };
        }

        /// <summary>
        /// Only the first match counts. If the name is absent, or "," is followed by no digits, the
        /// group value is empty and Convert.ToInt32 throws FormatException. The error is logged and
        /// rethrown to Generate's caller.
        /// </summary>
        private static int getConfigValue(string text, string name)
        {
            try
            {
                // The name is inserted as regex text, not escaped, so any metacharacters in it act
                // as pattern syntax.
                var value = Regex.Match(text, name + @",(\d*)").Groups[1].Value;
                Log.Verbose(name + "  "+value);
                return Convert.ToInt32(value);
            }
            catch (Exception e)
            {

                Log.Error(e.ToString());
                throw;
            }
        }
    }
}
