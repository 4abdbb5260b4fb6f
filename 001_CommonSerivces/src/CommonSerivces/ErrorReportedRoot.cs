/*
 * Describes the paged list of submitted error reports that MotorErrorReportService.QueryReports
 * deserializes, with each report carrying its feedback entries. Newtonsoft's default binding
 * matches property names to JSON keys case-insensitively, so renaming a property changes which key
 * fills it.
 */
using System;

namespace CommonSerivces
{
    public class ErrorReportedRoot
    {
        /// <summary>
        /// Holds one page of reports; total, pageSize and current describe the paging the server
        /// returned.
        /// </summary>
        public ErrorReportedData[] list { get; set; }
        public int total { get; set; }
        public int pageSize { get; set; }
        public int current { get; set; }
    }

    public class ErrorReportedData
    {
        public string id { get; set; }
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
        /// Null when the JSON omits it; QueryFeedback fetches the same Oemerrorfeedback shape
        /// separately for one report.
        /// </summary>
        public Oemerrorfeedback[] oemErrorFeedbacks { get; set; }
    }

    public class Oemerrorfeedback
    {
        public string id { get; set; }
        public string oemErrorReportId { get; set; }
        public int state { get; set; }
        public string oemFeedback { get; set; }
        public DateTime addtime { get; set; }
        public string addUser { get; set; }
        public string realName { get; set; }
    }
}
