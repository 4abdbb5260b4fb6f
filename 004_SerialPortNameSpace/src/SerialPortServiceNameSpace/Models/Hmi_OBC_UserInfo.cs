using System.Collections.Generic;
using System.Linq;

namespace SerialPortServiceNameSpace.Models
{
    /// <summary>
    /// The 16 default bytes of the HMI (query 0x75, write 0x76) and the OBC (query 0x64, write
    /// 0x65): show range, unit, boot mode, head light icon, brightness level (from 1), show battery
    /// percentage, then 10 bytes kept as read.
    /// </summary>
    public class Hmi_OBC_UserInfo
    {
        readonly byte[] data;

        public Hmi_OBC_UserInfo(List<byte> bytes)
        {
            data = bytes.Concat(new byte[16]).Take(16).ToArray();
        }

        public int 显示续航 => data[0];
        public int 显示单位 => data[1];
        public int 启动模式设置 => data[2];
        public int 显示大灯图标 => data[3];
        public int 亮度等级 => data[4];
        public int 显示电量百分比 => data[5];

        public void SetValue(int showRange, int unit, int bootMode, int lightIcon, int brightness, int showBattery)
        {
            data[0] = (byte)showRange;
            data[1] = (byte)unit;
            data[2] = (byte)bootMode;
            data[3] = (byte)lightIcon;
            data[4] = (byte)brightness;
            data[5] = (byte)showBattery;
        }

        public byte[] GetBytes() => data.ToArray();
    }
}
