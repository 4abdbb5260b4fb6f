/*
 * A string-keyed map of arbitrary values; it adds nothing to Dictionary.
 */
using System.Collections.Generic;

namespace SerialPortNameSpace.Models
{
    public class MeterDetailInfo : Dictionary<string, object>
    {
    }
}
