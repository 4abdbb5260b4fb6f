/*
 * Plain holder for four identity strings, all null until set.
 */
namespace SerialPortNameSpace.Models
{
    public class PBUInfo
    {
        public string Model { get; set; }
        public string FW { get; set; }
        public string SN { get; set; }
        public string HW { get; set; }
    }
}
