namespace Dalvofen.Core
{
    /// <summary>
    /// No explicit values are assigned, so reordering members changes their underlying integers.
    /// </summary>
    public enum MotorType
    {
        /// <summary>
        /// 经典马达
        /// </summary>
        Dalvofen_Classic,
        /// <summary>
        /// 魔纪马达
        /// </summary>
        Dalvofen_MIGIC,
        /// <summary>
        /// 轮毂马达
        /// </summary>
        Dalvofen_HubMotor,
        Can,
        MagicWithoutBattery,
        MigicMotorG04
    }
}
