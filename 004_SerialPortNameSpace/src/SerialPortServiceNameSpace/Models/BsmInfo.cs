namespace SerialPortServiceNameSpace.Models
{
    /// <summary>Battery running info (reply 0x34).</summary>
    public class BsmInfo
    {
        public int 电芯温度 { get; set; }
        public int 充满容量 { get; set; }
        public int 电压 { get; set; }
        public int 剩余电量 { get; set; }
        public int 平均电流 { get; set; }
        public int 剩余容量 { get; set; }
    }
}
