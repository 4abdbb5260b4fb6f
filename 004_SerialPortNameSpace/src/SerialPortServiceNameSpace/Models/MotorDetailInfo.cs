namespace SerialPortServiceNameSpace.Models
{
    /// <summary>The classic motor's details: the members of CommonSerivces.Model.MotorInfo.</summary>
    public class MotorDetailInfo : CommonSerivces.Model.MotorInfo
    {
    }
}
