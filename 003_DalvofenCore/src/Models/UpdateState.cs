namespace Dalvofen.Core.Models
{
    /// <summary>
    /// These are firmware update stages. The last two values are final outcomes.
    /// </summary>
    public enum UpdateState
    {
        /// <summary>
        /// 等待设备进入boot状态
        /// </summary>
        WaitForBoot,
        /// <summary>
        /// 正在更新
        /// </summary>
        Updating,
        /// <summary>
        /// 更新完成
        /// </summary>
        UpdateCompleted,
        /// <summary>
        /// 更新失败
        /// </summary>
        UpdateFailed,
    }
}
