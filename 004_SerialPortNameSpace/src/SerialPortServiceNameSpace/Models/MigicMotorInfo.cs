using System.Collections.Generic;
using System.Linq;

namespace SerialPortServiceNameSpace.Models
{
    /// <summary>
    /// The 28 bytes of MIGIC vehicle info (query 0x3C, write 0x3D): max assist speed, boot mode,
    /// tire perimeter, perimeter adjustment, then 24 bytes kept as read.
    /// </summary>
    public class MigicMotorInfo
    {
        readonly byte[] data;

        public MigicMotorInfo(List<byte> bytes)
        {
            data = bytes.Concat(new byte[28]).Take(28).ToArray();
        }

        public int 助力最大限速 => data[0];
        public int 启动模式 => data[1];
        public int 轮胎周长 => data[2];
        public int 周长微调值 => data[3];

        public void SetValue(int maxSpeed, int bootMode, int tirePerimeter, int adjustment)
        {
            data[0] = (byte)maxSpeed;
            data[1] = (byte)bootMode;
            data[2] = (byte)tirePerimeter;
            data[3] = (byte)(sbyte)adjustment;
        }

        public byte[] GetBytes() => data.ToArray();
    }
}
