/*
 * A concurrent dictionary from string keys to object values that adds no members.
 */
using System.Collections.Concurrent;

namespace Dalvofen.Core.Models
{
    public class WellingMotorDetailInfo : ConcurrentDictionary<string, object>
    {
        public WellingMotorDetailInfo() { }

    }
}
