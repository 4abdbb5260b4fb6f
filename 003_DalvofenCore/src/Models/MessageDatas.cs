/*
 * Builds the byte frames the program sends to the attached devices. Fixed queries are properties,
 * and frames that carry a value are methods that append it to a fixed six-byte header. Each member
 * builds a new array on every call and keeps no state. In each frame here, the sixth byte equals
 * the number of bytes that follow it and the fourth byte is two more. A method that takes caller
 * data therefore gives a consistent frame only when that data has the length the header states.
 * SerialPortMessage pairs such a frame with an optional title.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvofen.Core.Models
{
    public class SerialPortMessage
    {
        public SerialPortMessage(string title, byte[] content)
        {
            Title = title;
            Content = content;
        }

        /// <summary>
        /// Leaves Title null.
        /// </summary>
        public SerialPortMessage(byte[] content)
        {
            Content = content;
        }

        public string Title { get; set; }
        public byte[] Content { get; set; }

    }
    public static class MessageDatas
    {

        #region 电池通讯协议

        #region 信息查询-------------------------------------------------------------------------------------

        #region 查询电池设计信息
        /// <summary>
        /// Queries carry no data: the fourth byte is 2, the sixth is 0, and nothing follows the
        /// header. Every query property below has this six-byte shape and differs only in its
        /// second and fifth bytes.
        /// </summary>
        public static byte[] 查询电池设计信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 2, 0x36, 0x00 };
            }
        }
        #endregion

        #region 查询电池版本信息

        public static byte[] 查询电池版本信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x33, 0x00 };
            }
        }
        #endregion

        #region 查询电池历史信息

        public static byte[] 查询电池历史信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x38, 0x00 };
            }
        }
        #endregion

        #region 查询电池生产信息

        public static byte[] 查询电池生产信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x37, 0x00 };
            }
        }
        #endregion
        #region 查询电池运行信息

        public static byte[] 查询电池运行信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x34, 0x00 };
            }
        }
        #endregion
        #endregion

        #region 复位电池指令

        public static byte[] 电池复位指令
        {
            get
            {
                // The header's 0x05 matches the five ASCII bytes of "RESET", giving an 11-byte
                // frame.
                return new List<byte>() { 0x07, 0x52, 0x16, 0x07, 0x42, 0x05 }.Concat(System.Text.Encoding.ASCII.GetBytes("RESET")).ToArray();
            }
        }
        #endregion
        #region 电池升级指令

        /// <summary>
        /// Announces a firmware transfer. The seven-character ASCII tag plus the four bytes of
        /// BitConverter.GetBytes(length) make the eleven (0x0B) bytes the header declares. The
        /// length is written in the machine's byte order, which is little-endian on x86 and x64.
        /// </summary>
        public static byte[] 电池升级指令(int length)
        {
            return new List<byte>() { 0x07, 0x52, 0x16, 0x0D, 0xA1, 0x0B }.Concat(System.Text.Encoding.ASCII.GetBytes("BMS_UPD")).Concat(BitConverter.GetBytes(length)).ToArray();
        }
        #endregion
        #region 电池升级数据

        /// <summary>
        /// Builds one firmware data frame. A constant 0x01 comes first, then num and allBags, each
        /// cut to its low two bytes in machine order, then data. The header's 0x85 (133) equals 1 +
        /// 2 + 2 + 128, so data should be one 128-byte packet, such as UpdateFile's indexer
        /// returns. Values above 65535 lose their upper bytes. Example: packet 3 of 300 gives 03 00
        /// 2C 01.
        /// </summary>
        public static byte[] 电池升级数据包(int num, int allBags, List<byte> data)
        {
            return new List<byte>() { 0x07, 0x52, 0x16, 0x87, 0xa3, 0x85, 0x01, BitConverter.GetBytes(num)[0], BitConverter.GetBytes(num)[1], BitConverter.GetBytes(allBags)[0], BitConverter.GetBytes(allBags)[1] }.Concat(data).ToArray();

        }
        #endregion
        #region 电池升级结束

        /// <summary>
        /// The motor, key and HMI end frames use these same bytes apart from the second.
        /// </summary>
        public static byte[] 电池升级结束
        {
            get { return new byte[] { 0x07, 0x52, 0x16, 0x03, 0xa4, 0x01, 0x04 }; }
        }
        #endregion

        #endregion

        #region 整车通讯协议

        #region OBC控制及查询-------------------------------------------------------------------------------------

        #region 查询CDL在线
        /// <summary>
        /// Unlike the grouped frames below, this query has 0xFF as its second byte.
        /// </summary>
        public static byte[] 查询CDL在线
        {
            get
            {
                return new byte[] { 0x07, 0xFF, 0x11, 0x02, 0x11, 0x00 };
            }
        }
        #endregion

        #region 系统开关

        /// <summary>
        /// The single appended byte, 0xF1 or 0xF0, is the one byte that the header's 0x01 declares.
        /// </summary>
        public static byte[] 系统开关(bool on_off)
        {
            List<byte> Message = new List<byte>() { 0x07, 0xFF, 0x16, 0x03, 0x22, 0x01 };

            if (on_off)
            {
                Message.Add(0xF1);
            }
            else
            {
                Message.Add(0xF0);
            }

            return Message.ToArray();
        }
        #endregion
        #endregion

        #region 电机

        #region 设置-------------------------------------------------------------------------------------

        #region 查询电机版本信息

        public static byte[] 查询电机版本信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x12, 0x00 };
            }
        }
        #endregion

        #region 自定义字符串1

        /// <summary>
        /// The three 自定义字符串 queries share one shape and differ only in the fifth byte: 0x13, 0x15
        /// and 0x17.
        /// </summary>
        public static byte[] 自定义字符串1
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x13, 0x00 };
            }
        }
        #endregion
        #region 自定义字符串2

        public static byte[] 自定义字符串2
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x15, 0x00 };
            }
        }
        #endregion
        #region 自定义字符串3

        public static byte[] 自定义字符串3
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x17, 0x00 };
            }
        }
        #endregion
        #region 查询电机用户参数

        public static byte[] 查询电机用户参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x1A, 0x00 };
            }
        }
        #endregion
        #region 查询电机用户参数2

        public static byte[] 查询电机用户参数2
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x30, 0x00 };
            }
        }
        #endregion
        #region 查询马达参数

        public static byte[] 查询马达参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x1C, 0x00 };
            }
        }

        #endregion

        #region OBC设定档位

        /// <summary>
        /// Unlike the other frames, this one has 0x31 and 0x0C as its second and third bytes. level
        /// and light follow as the two bytes the header's 2 declares, with no range check on
        /// either.
        /// </summary>
        public static byte[] OBC设定档位(byte level, byte light)
        {
            return new byte[] { 0x07, 0x31, 0x0C, 4, 0x30, 2, level, light };
        }
        #endregion
        #region 查询MIGIC马达参数

        public static byte[] 查询MIGIC马达参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x3A, 0x00 };
            }
        }
        #endregion
        #region 查询MIGIC整车信息

        public static byte[] 查询MIGIC整车信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x3C, 0x00 };
            }
        }
        #endregion
        #region 查询MIGIC控制器参数

        public static byte[] 查询MIGIC控制器参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x3E, 0x00 };
            }
        }
        #endregion

        #region 查询MIGIC传感器参数

        public static byte[] 查询MIGIC传感器参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x40, 0x00 };
            }
        }
        #endregion
        #region 查询MIGIC调试参数

        public static byte[] 查询MIGIC调试参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x45, 0x00 };
            }
        }
        #endregion
        #region 查询MIGIC踏频曲线

        /// <summary>
        /// torque_num and cadence_num are each followed by a 0x00, which fills the four bytes
        /// (0x04) the header declares and gives a 10-byte frame.
        /// </summary>
        public static byte[] 查询MIGIC踏频曲线(byte torque_num, byte cadence_num)
        {
            return new byte[] { 0x07, 0x51, 0x11, 0x06, 0x43, 0x04 }.Concat(new byte[] { torque_num, 0x00, cadence_num, 0x00 }).ToArray();
        }
        #endregion
        #region 写入Migic电机整车信息

        /// <summary>
        /// data is appended unchanged. The header declares 28 (0x1C) bytes, so only a 28-byte array
        /// yields a consistent frame, and a null array makes Concat throw.
        /// </summary>
        public static byte[] 写入Migic电机整车信息(byte[] data)
        {
            return new List<byte>() { 0x07, 0x51, 0x16, 0x1E, 0x3D, 0x1C }.Concat(data).ToArray();
        }
        #endregion

        #region 查询电机历史信息

        public static byte[] 查询电机历史信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x1E, 0x00 };
            }
        }
        #endregion

        #region 写入电机历史信息

        /// <summary>
        /// Serializes the four counters of info in the order ODO里程, ODO时间, TRIP里程, TRIP时间, 4 bytes
        /// each in machine order. Together they make the 16 bytes the header's 0x10 declares.
        /// Example: an ODO里程 of 1000 becomes E8 03 00 00.
        /// </summary>
        public static byte[] 写入电机历史信息(CyclingHistoryInfo info)
        {
            List<byte> list = new List<byte>();
            list = list.Concat(BitConverter.GetBytes(info.ODO里程)).ToList();
            list = list.Concat(BitConverter.GetBytes(info.ODO时间)).ToList();
            list = list.Concat(BitConverter.GetBytes(info.TRIP里程)).ToList();
            list = list.Concat(BitConverter.GetBytes(info.TRIP时间)).ToList();
            return new byte[] { 0x07, 0x51, 0x16, 0x12, 0x3B, 0x10 }.Concat(list).ToArray();
        }
        #endregion

        #region 查询电机生产信息

        public static byte[] 查询电机生产信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x1F, 0x00 };
            }
        }
        #endregion
        #region 查询电机骑行历史

        public static byte[] 查询电机骑行历史
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x2E, 0x00 };
            }
        }
        #endregion
        #region 查询电机力矩传感器零点信息

        public static byte[] 查询电机力矩传感器零点信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x20, 0x00 };
            }
        }
        #endregion
        #region 查询电机力矩传感器校正信息

        public static byte[] 查询电机力矩传感器校正信息
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x29, 0x00 };
            }
        }
        #endregion
        #region 查询电机三个力矩传感器零点值

        /// <summary>
        /// num is the single data byte (0x01) after the header, giving a 7-byte query. The
        /// calibration query below has the same shape with 0x33 as its fifth byte.
        /// </summary>
        public static byte[] 查询电机三个力矩传感器零点值(byte num)
        {
            return new byte[] { 0x07, 0x51, 0x11, 3, 0x32, 0x01, num };
        }
        #endregion
        #region 查询电机三个力矩传感器标定系数

        public static byte[] 查询电机三个力矩传感器标定系数(byte num)
        {
            return new byte[] { 0x07, 0x51, 0x11, 3, 0x33, 0x01, num };
        }
        #endregion
        #region 查询电机三个力矩传感器启动值

        public static byte[] 查询电机三个力矩传感器启动值
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x35, 0x00 };
            }
        }
        #endregion

        #region 查询调试参数

        /// <summary>
        /// Produces the same bytes as 查询MIGIC调试参数.
        /// </summary>
        public static byte[] 查询调试参数
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x45, 00 };
            }
        }
        #endregion
        #region 查询电机故障日志地址

        public static byte[] 查询电机故障日志地址
        {
            get
            {
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x52, 0x00 };
            }
        }
        #endregion
        #region 查询电池故障日志地址

        /// <summary>
        /// Although it sits among the motor regions, this query uses the same second byte, 0x52, as
        /// the battery frames.
        /// </summary>
        public static byte[] 查询电池故障日志地址
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x47, 0x00 };
            }
        }
        #endregion

        #region 写入电机用户参数

        /// <summary>
        /// Appends data as given. The header declares 32 (0x20) bytes, but unlike 写入电机用户参数2,
        /// nothing here pads or truncates the data.
        /// </summary>
        public static byte[] 写入电机用户参数(byte[] data)
        {
            return new List<byte>() { 0x07, 0x51, 0x16, 0x22, 0x1B, 0x20 }.Concat(data).ToArray();
        }
        #endregion

        #region 写入电机用户参数2

        /// <summary>
        /// Always emits exactly 32 data bytes after the header: a shorter array is padded with 0x00
        /// and a longer one is cut at 32. Example: a 20-byte array gets 12 zero bytes, for a
        /// 38-byte frame.
        /// </summary>
        public static byte[] 写入电机用户参数2(byte[] data)
        {
            List<byte> list = new List<byte>() { 0x07, 0x51, 0x16, 0x22, 0x31, 0x20 };
            for (int i = 0; i < 32; i++)
            {
                if (i < data.Length)
                {
                    list.Add(data[i]);
                }
                else
                {
                    list.Add(0x00);
                }
            }
            return list.ToArray();
        }
        #endregion
        #region 写入马达参数
        /// <summary>
        /// Uses the same padding rule as 写入电机用户参数2 but to 16 bytes, matching the header's 0x10. A
        /// 20-byte array loses its last 4 bytes, and the frame is always 22 bytes.
        /// </summary>
        public static byte[] 写入马达参数(byte[] data)
        {
            List<byte> list = new List<byte>() { 0x07, 0x51, 0x16, 0x12, 0x1D, 0x10 };
            for (int i = 0; i < 16; i++)
            {
                if (i < data.Length)
                {
                    list.Add(data[i]);
                }
                else
                {
                    list.Add(0x00);
                }
            }

            return list.ToArray();
        }
        #endregion
        #endregion

        #region 复位电机指令

        public static byte[] 电机复位指令
        {
            get
            {
                // Uses the same 11-byte RESET layout as the battery reset, with 0x25 as the fifth
                // byte. The key and HMI resets follow it with 0x62 and 0x81.
                return new List<byte>() { 0x07, 0x51, 0x16, 0x07, 0x25, 0x05 }.Concat(System.Text.Encoding.ASCII.GetBytes("RESET")).ToArray();
            }
        }
        #endregion
        #region 电机升级指令

        public static byte[] 电机升级指令(int length)
        {
            // The tag "MC _UPD" includes a space, which keeps it at seven characters. With the
            // four length bytes, the payload stays at the 0x0B (11) bytes the header declares.
            return new List<byte>() { 0x07, 0x51, 0x16, 0x0D, 0xA1, 0x0B }.Concat(System.Text.Encoding.ASCII.GetBytes("MC _UPD")).Concat(BitConverter.GetBytes(length)).ToArray();
        }
        #endregion
        #region 电机升级数据

        public static byte[] 电机升级数据包(int num, int allBags, List<byte> data)
        {
            // Uses the same packet layout as 电池升级数据包, including the two-byte truncation of num and
            // allBags.
            return new List<byte>() { 0x07, 0x51, 0x16, 0x87, 0xa3, 0x85, 0x01, BitConverter.GetBytes(num)[0], BitConverter.GetBytes(num)[1], BitConverter.GetBytes(allBags)[0], BitConverter.GetBytes(allBags)[1] }.Concat(data).ToArray();
        }
        #endregion
        #region 电机升级结束

        public static byte[] 电机升级结束
        {
            get { return new byte[] { 0x07, 0x51, 0x16, 0x03, 0xa4, 0x01, 0x04 }; }
        }
        #endregion

        #region 调整电机转速
        /// <summary>
        /// Clamps value to 0..100 before Convert.ToByte, so Convert never receives an out-of-range
        /// value. Example: 150 is sent as 100 (0x64), and -5 is sent as 0.
        /// </summary>
        public static byte[] 调整电机转速(int value)
        {
            if (value > 100)
            {
                value = 100;
            }
            if (value < 0)
            {
                value = 0;
            }
            return new List<byte>() { 0x07, 0x51, 0x16, 0x03, 0x2C, 0x01, Convert.ToByte(value) }.ToArray();
        }

        public static byte[] 电机控制指令(byte Gear, byte Light)
        {
            // Gear and Light are the two bytes the header's 0x02 declares, and neither is
            // range-checked.
            return new List<byte>() { 0x07, 0x51, 0x16, 0x04, 0x28, 0x02, Gear, Light }.ToArray();
        }

        public static byte[] 电机工作模式(byte mode)
        {
            return new List<byte>() { 0x07, 0x51, 0x16, 0x03, 0x19, 0x01, mode }.ToArray();
        }
        #endregion

        #region 查询电机故障日志
        public static byte[] 查询电机故障日志(byte[] datas)
        {
            // datas is appended unchanged. The header declares 8 bytes, so an 8-byte array gives a
            // 14-byte frame.
            return new List<byte>() { 0x07, 0x51, 0x11, 0x0A, 0x2D, 0x08 }.Concat(datas).ToArray();
        }
        #endregion
        #endregion

        #region 按键-------------------------------------------------------------------------------------

        #region 查询按键版本信息
        public static byte[] 查询按键版本信息
        {
            get
            {
                return new byte[] { 0x07, 0x53, 0x11, 0x02, 0x54, 0x00 };
            }
        }
        #endregion

        #region 复位按键指令

        public static byte[] 按键复位指令
        {
            get
            {
                return new List<byte>() { 0x07, 0x53, 0x16, 0x07, 0x62, 0x05 }.Concat(System.Text.Encoding.ASCII.GetBytes("RESET")).ToArray();
            }
        }
        #endregion
        #region 按键升级指令

        /// <summary>
        /// type + "_UPD" must be seven ASCII characters, so type must be three characters for the
        /// 0x0B count to hold. Encoding.ASCII turns any non-ASCII character in type into '?'.
        /// </summary>
        public static byte[] 按键升级指令(int length, string type)
        {
            return new List<byte>() { 0x07, 0x53, 0x16, 0x0D, 0xA1, 0x0B }.Concat(System.Text.Encoding.ASCII.GetBytes(type + "_UPD")).Concat(BitConverter.GetBytes(length)).ToArray();
        }
        #endregion

        #region 一体式码表升级指令

        /// <summary>
        /// Yields the same frame as 按键升级指令(length, "OBC").
        /// </summary>
        public static byte[] 一体式码表升级指令(int length)
        {
            return new List<byte>() { 0x07, 0x53, 0x16, 0x0D, 0xA1, 0x0B }.Concat(System.Text.Encoding.ASCII.GetBytes("OBC_UPD")).Concat(BitConverter.GetBytes(length)).ToArray();
        }
        #endregion

        #region 按键升级数据
        public static byte[] 按键升级数据包(int num, int allBags, List<byte> data)
        {
            // Uses the same packet layout as 电池升级数据包.
            return new List<byte>() { 0x07, 0x53, 0x16, 0x87, 0xa3, 0x85, 0x01, BitConverter.GetBytes(num)[0], BitConverter.GetBytes(num)[1], BitConverter.GetBytes(allBags)[0], BitConverter.GetBytes(allBags)[1] }.Concat(data).ToArray();
        }
        #endregion
        #region 按键升级结束

        public static byte[] 按键升级结束
        {
            get { return new byte[] { 0x07, 0x53, 0x16, 0x03, 0xa4, 0x01, 0x04 }; }
        }
        #endregion

        #region 按键测试模式

        /// <summary>
        /// Appends the four ASCII bytes "STAR" to enter or "STOP" to leave, matching the header's
        /// 0x04 for a 10-byte frame. 屏幕测试模式 builds the display's frame the same way.
        /// </summary>
        public static byte[] 按键测试模式(bool enter)
        {
            List<byte> Message = new List<byte>() { 0x07, 0x53, 0x16, 0x06, 0x55, 0x04 };
            if (enter)
            {
                Message = Message.Concat(System.Text.Encoding.ASCII.GetBytes("STAR")).ToList();
            }
            else
            {
                Message = Message.Concat(System.Text.Encoding.ASCII.GetBytes("STOP")).ToList();
            }
            return Message.ToArray();

        }
        #endregion
        #region 一体式码表用户参数默认配置

        public static byte[] OBC查询出厂默认配置
        {
            get
            {
                return new byte[] { 0x07, 0x53, 0x11, 0x02, 0x64, 0x00 };
            }
        }
        public static byte[] 写入OBC用户参数默认配置(byte[] data)
        {
            // data is appended without checking it against the 16 bytes (0x10) the header
            // declares. 写入HMI用户参数默认配置 follows the same rule.
            return new byte[] { 0x07, 0x53, 0x16, 0x12, 0x65, 0x10 }.Concat(data).ToArray();
        }
        #endregion
        #endregion

        #region 显示屏-------------------------------------------------------------------------------------

        #region 查询HMI版本信息
        public static byte[] 查询HMI版本信息
        {
            get
            {
                return new byte[] { 0x07, 0x54, 0x11, 0x02, 0x73, 0x00 };
            }
        }
        #endregion

        #region 复位显示屏指令

        public static byte[] HMI复位指令
        {
            get
            {
                return new List<byte>() { 0x07, 0x54, 0x16, 0x07, 0x81, 0x05 }.Concat(System.Text.Encoding.ASCII.GetBytes("RESET")).ToArray();
            }
        }
        #endregion
        #region 显示屏升级指令

        public static byte[] HMI升级指令(int length)
        {
            // Uses the same announcement layout as 电池升级指令, with the tag "HMI_UPD".
            return new List<byte>() { 0x07, 0x54, 0x16, 0x0D, 0xA1, 0x0B }.Concat(System.Text.Encoding.ASCII.GetBytes("HMI_UPD")).Concat(BitConverter.GetBytes(length)).ToArray();
        }
        #endregion
        #region 显示屏升级数据
        public static byte[] HMI升级数据包(int num, int allBags, List<byte> data)
        {
            return new List<byte>() { 0x07, 0x54, 0x16, 0x87, 0xa3, 0x85, 0x01, BitConverter.GetBytes(num)[0], BitConverter.GetBytes(num)[1], BitConverter.GetBytes(allBags)[0], BitConverter.GetBytes(allBags)[1] }.Concat(data).ToArray();
        }
        #endregion
        #region 显示屏升级结束

        public static byte[] HMI升级结束
        {
            get { return new byte[] { 0x07, 0x54, 0x16, 0x03, 0xa4, 0x01, 0x04 }; }
        }
        #endregion
        #region 显示屏用户参数默认配置
        public static byte[] 查询HMI用户参数默认配置
        {
            get
            {
                return new byte[] { 0x07, 0x54, 0x11, 0x02, 0x75, 0x00 };
            }
        }
        public static byte[] 写入HMI用户参数默认配置(byte[] data)
        {
            return new byte[] { 0x07, 0x54, 0x16, 0x12, 0x76, 0x10 }.Concat(data).ToArray();
        }
        #endregion

        #region 显示屏测试模式

        public static byte[] 屏幕测试模式(bool enter)
        {
            List<byte> Message = new List<byte>() { 0x07, 0x54, 0x16, 0x06, 0x82, 0x04 };
            if (enter)
            {
                Message = Message.Concat(System.Text.Encoding.ASCII.GetBytes("STAR")).ToList();
            }
            else
            {
                Message = Message.Concat(System.Text.Encoding.ASCII.GetBytes("STOP")).ToList();
            }
            return Message.ToArray();

        }
        #endregion
        #endregion
        #endregion

        #region 查询标签信息
        public static byte[] 查询电机标签信息
        {
            get
            {
                // Produces the same bytes as 查询MIGIC整车信息.
                return new byte[] { 0x07, 0x51, 0x11, 0x02, 0x3C, 0x00 };
            }
        }
        public static byte[] 查询码表标签信息
        {
            get
            {
                return new byte[] { 0x07, 0x53, 0x11, 0x02, 0x67, 0x00 };
            }
        }
        public static byte[] 查询电池标签信息
        {
            get
            {
                return new byte[] { 0x07, 0x52, 0x11, 0x02, 0x45, 0x00 };
            }
        }
        #endregion

        #region 查询故障日志
        public static byte[] 查询电池故障日志(byte[] datas)
        {
            // Follows the same rule as 查询电机故障日志: datas should be the 8 bytes the header declares,
            // which gives a 14-byte frame.
            return new List<byte>() { 0x07, 0x52, 0x11, 0x0A, 0x43, 0x08 }.Concat(datas).ToArray();
        }
        #endregion

    }
}
