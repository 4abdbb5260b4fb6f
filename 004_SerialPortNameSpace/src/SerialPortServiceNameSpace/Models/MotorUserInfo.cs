using System.Collections.Generic;
using System.Linq;

namespace SerialPortServiceNameSpace.Models
{
    /// <summary>
    /// The 32 user-parameter bytes of the motor (query 0x1A, write 0x1B), in the order
    /// ConfigurationCopyModel builds them. Fields the screens do not edit keep their bytes.
    /// </summary>
    public class MotorUserInfo
    {
        readonly byte[] data;

        public MotorUserInfo(List<byte> bytes)
        {
            data = bytes.Concat(new byte[32]).Take(32).ToArray();
        }

        public int 启动模式 => data[1];
        /// <summary>Bit 7 is a flag, bits 0 to 6 the speed limit in km/h.</summary>
        public int speedlimit => data[4];
        public int 轮胎周长 => data[12];
        public int ECO助力比增益 => data[14];
        public int ECO加速度增益 => data[15];
        public int NORM助力比增益 => data[16];
        public int NORM加速度增益 => data[17];
        public int SPORT助力比增益 => data[18];
        public int SPORT加速度增益 => data[19];
        public int TURBO助力比增益 => data[20];
        public int TURBO加速度增益 => data[21];
        public int SMART助力比增益 => data[22];
        public int SMART加速度增益 => data[23];
        public int 周长微调值 => data[27];

        /// <summary>
        /// gains holds the ten gains in the order ECO assist, ECO acceleration, NORM …, SMART.
        /// The flag bit of the speed limit byte is kept.
        /// </summary>
        public void SetValue(int maxSpeed, int bootMode, int tirePerimeter, int adjustment, List<int> gains)
        {
            data[4] = (byte)((data[4] & 0x80) | (maxSpeed & 0x7F));
            data[1] = (byte)bootMode;
            data[12] = (byte)tirePerimeter;
            data[27] = (byte)(sbyte)adjustment;
            for (int i = 0; i < gains.Count && i < 10; i++)
                data[14 + i] = (byte)gains[i];
        }

        public byte[] GetBytes() => data.ToArray();
    }
}
