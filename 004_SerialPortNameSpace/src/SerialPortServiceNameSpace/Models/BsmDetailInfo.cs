using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SerialPortServiceNameSpace.Models
{
    /// <summary>Battery details by block name ("电池历史信息" …), each as name/value pairs.</summary>
    public class BsmDetailInfo : ConcurrentDictionary<string, Dictionary<string, string>>
    {
    }
}
