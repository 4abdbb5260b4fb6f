namespace Dalvofen.Core.Models
{
    /// <summary>
    /// 骑行历史【16 bytes】
    /// </summary>
    public class CyclingHistoryInfo
    {
        /// <summary>
        /// ODO里程：(1m)
        /// </summary>
        public int ODO里程 { get; set; }
        /// <summary>
        /// ODO时间：(1s)
        /// </summary>
        public int ODO时间 { get; set; }
        /// <summary>
        /// TRIP 里程：(1m)
        /// </summary>
        public int TRIP里程 { get; set; }
        /// <summary>
        /// TRIP 时间：(1s)
        /// </summary>
        public int TRIP时间 { get; set; }
    }
}
