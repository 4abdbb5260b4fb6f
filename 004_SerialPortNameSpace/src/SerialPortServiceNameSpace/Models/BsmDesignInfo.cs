namespace SerialPortServiceNameSpace.Models
{
    /// <summary>Battery design info (reply 0x36).</summary>
    public class BsmDesignInfo
    {
        public int Design_Capcity { get; set; }
        public int Design_Voltage { get; set; }
        public string Cell_Model { get; set; }
    }
}
