/*
 * Request body for SendReport, which serializes it whole with JsonConvert's default settings, so
 * each property name becomes its JSON key as written.
 */
using System;
using System.Collections.Generic;

namespace CommonSerivces
{
    public class MotorErrorReq
    {
        /// <summary>
        /// Unlike the other fields, this key starts upper-case, and the server receives it as
        /// InputSource.
        /// </summary>
        public int InputSource { get; set; }
       
        public string errorReportSn { get; set; }
        public DateTime addTime { get; set; }
        public string companyName { get; set; }
        public string companySn { get; set; }
        public string companyId { get; set; }
        public string addUserId { get; set; }
        public string addUser { get; set; }
        public string userCategroy { get; set; }
        public string model { get; set; }
        public string motorSn { get; set; }
        public string hardwareVersion { get; set; }
        public string softwareVersion { get; set; }

        public string errorData { get; set; }

        public string contacts { get; set; }
        public string contactsNumber { get; set; }
        public string notes { get; set; }

        /// <summary>
        /// 工具读取的马达数据
        /// </summary>
        public string motorInfo { get; set; }
        /// <summary>
        /// These three are typed object, so Newtonsoft writes whatever runtime value is assigned,
        /// and a null is written as JSON null.
        /// </summary>
        public object motorRunningInfo { get; set; }
        public object meterInfo { get; set; }
        public object batteryInfo { get; set; }
        /// <summary>
        /// Each AttachmentInfo is serialized with its Name, Path and Url.
        /// </summary>
        public List<AttachmentInfo> attachments { get; set; }
        public string errorReporType { get; set; }
        public string errorCategory { get; set; }
    }
}
