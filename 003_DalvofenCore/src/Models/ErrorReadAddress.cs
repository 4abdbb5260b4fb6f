namespace Dalvofen.Core.Models
{
    /// <summary>
    /// 多段地址错误码读取
    /// </summary>
    public class ErrorReadAddress
    {
        /// <summary>
        /// 起始位置(3Byte)
        /// </summary>
        public string StartAddress { get; set; } = string.Empty;
        /// <summary>
        /// 结束位置(3Byte)
        /// </summary>
        public string EndAddress { get; set; } = string.Empty;
    }
}
