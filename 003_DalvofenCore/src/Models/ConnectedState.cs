namespace Dalvofen.Core.Models
{
    /// <summary>
    /// These are outcomes of a connect attempt, listed from the earliest failing stage to full
    /// success.
    /// </summary>
    public enum ConnectedState
    {
        /// <summary>
        /// 指定端口不存在
        /// </summary>
        COM_NOT_FOUND,
        /// <summary>
        /// 端口打开失败
        /// </summary>
        COM_OPEN_FAILED,
        /// <summary>
        /// 连接成功，但获取设备数据失败
        /// </summary>
        MOTOR_QUERY_FAILED,
        /// <summary>
        /// 正常连接
        /// </summary>
        SUCCESS,
    }
}
