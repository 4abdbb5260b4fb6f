namespace Dalvofen.Client.Views
{
    /// <summary>
    /// Record sent when a motor is swapped. The properties are plain strings with no logic, so
    /// every value comes from the caller. unitCategory is the exception: it starts as "MC" unless
    /// the caller overwrites it.
    /// </summary>
    public class ChangeMotorInfo
    {
        /// <summary>
        /// 电机用户ID：maintainer_info的id
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 电机识别号：frameNumber
        /// </summary>
        public string frameNumber { get; set; }

        /// <summary>
        /// 原SN码：oldSN
        /// </summary>
        public string oldSN { get; set; }

        /// <summary>
        /// 原电机型号：oldModel
        /// </summary>
        public string oldModel { get; set; }

        /// <summary>
        /// 替换的SN码：newSN
        /// </summary>
        public string newSN { get; set; }

        /// <summary>
        /// 单位类别（共15个）：unitCategory
        /// </summary>
        public string unitCategory { get; set; } = "MC";

        /// <summary>
        /// 自动生成的流水号
        /// </summary>
        public string orderNumber { get; set; }

        /// <summary>
        /// 电机参数配置：newConfigParams
        /// </summary>
        public string newConfigParams { get; set; }

        /// <summary>
        /// 软件版本属性：newSoftwareVersion
        /// </summary>
        public string newSoftwareVersion { get; set; }

        /// <summary>
        /// 定制信息：newCustomizationInfo
        /// </summary>
        public string newCustomizationInfo { get; set; }
    }
}
