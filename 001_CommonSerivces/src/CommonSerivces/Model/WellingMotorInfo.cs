/*
 * Holds string-to-string key/value pairs for a motor, with one dictionary per named section.
 */
using System.Collections.Generic;

namespace CommonSerivces.Model
{
    public class WellingMotorInfo
    {
        public Dictionary<string, string> 马达信息 { get; set; }
        public Dictionary<string, string> 整车信息 { get; set; }

        public Dictionary<string, string> 控制器参数 { get; set; }
        public Dictionary<string, string> 传感器参数 { get; set; }
        public Dictionary<string, string> 历史信息 { get; set; }
        public Dictionary<string, string> 调试参数 { get; set; }
        public Dictionary<string, string> 出厂信息 { get; set; }

        public Dictionary<string, string> 骑行历史 { get; set; }

        /// <summary>
        /// Only this dictionary is created up front; the others stay null until assigned, so adding
        /// to them first needs a new dictionary.
        /// </summary>
        public Dictionary<string, string> 助力参数 { get; set; } = new Dictionary<string, string>();
    }
}
