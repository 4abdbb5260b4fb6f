using System.Collections.Generic;
using System.Linq;

namespace SerialPortServiceNameSpace.Models
{
    /// <summary>
    /// The 8 bytes of motor parameters 2 (query 0x30, write 0x31): roll offset (2), pitch offset
    /// (2), attitude sensor, tail light mode, front light voltage, tail light voltage.
    /// </summary>
    public class MotorUserInfoTwo
    {
        readonly byte[] data;

        public MotorUserInfoTwo(List<byte> bytes)
        {
            data = bytes.Concat(new byte[8]).Take(8).ToArray();
        }

        public byte[] GetBytes() => data.ToArray();
    }
}
