/*
 * Plain holder for seven motor identity strings; they are independent, unvalidated and null until
 * set.
 */
namespace SerialPortNameSpace.Models
{
    public class MotorInfo
    {
        public string Model { get; set; }
        public string FW { get; set; }
        public string SN { get; set; }
        public string HW { get; set; }
        public string CustomerID { get; set; }
        public string BikeID { get; set; }
        public string Tag { get; set; }
    }
}
