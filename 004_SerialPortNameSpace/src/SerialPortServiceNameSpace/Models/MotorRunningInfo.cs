namespace SerialPortServiceNameSpace.Models
{
    /// <summary>
    /// Running info the motor streams while in running mode 1 (reply 0x18, layout in
    /// SerialPortService).
    /// </summary>
    public class MotorRunningInfo
    {
        public int 剩余电量 { get; set; }
        /// <summary>0 OFF, 1 ECO, 2 NORMAL, 3 SPORT, 4 TURBO, 51 SMART, 34 WALK.</summary>
        public int 档位 { get; set; }
        public bool 大灯 { get; set; }
        /// <summary>km/h</summary>
        public double 车速 { get; set; }
        /// <summary>rpm</summary>
        public int 踏频 { get; set; }
        /// <summary>N·m</summary>
        public double 力矩 { get; set; }
        /// <summary>V</summary>
        public double 电压 { get; set; }
        /// <summary>A</summary>
        public double 电流 { get; set; }
        /// <summary>℃</summary>
        public int 温度 { get; set; }
        /// <summary>rpm</summary>
        public int 电机转速 { get; set; }
        public int 故障码 { get; set; }
    }
}
