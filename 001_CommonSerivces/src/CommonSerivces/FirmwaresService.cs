/*
 * Fetches the firmware list for a device model and posts unit update history, both authenticated
 * with LoginService's static bearer Token. The other classes are JSON data shapes. FirmwareData is
 * what GetFirmwares deserializes into. MotorData and FileEntityList nest inside
 * OldUpdateEntityRoot's dictionary. UpdateLogReq is the UploadLog body and also marks most of its
 * properties with CsvExport labels.
 */
using Dalvofen.Core.Attributes;
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonSerivces.LoginService;

namespace CommonSerivces
{
    public class FirmwaresService
    {
        private const string FirmwaresAPI = "http://webapi.dalvofen.example/api/firmwares/";

        /// <summary>
        /// Builds the path mode/customerID/bikeID. For example, mode "A&amp;B C" with default ids
        /// turns "&amp;" into "_" and drops spaces, giving "A_BC/TC011000/ms0000".
        /// </summary>
        public List<FirmwareData> GetFirmwares(string mode,string customerID = "TC011000", string bikeID = "ms0000")
        {
            try
            {
                var client = new RestClient();
                mode = mode.Replace("&", "_").Replace(" ", string.Empty);
				// Null or empty ids fall back to the same defaults as the optional parameters, so
				// passing "" behaves like omitting the argument.
				if (string.IsNullOrEmpty(customerID))
				{
					customerID = "TC011000";
				}
				if (string.IsNullOrEmpty(bikeID))
				{
					bikeID = "ms0000";
				}
                mode = mode + "/" + customerID + "/" + bikeID;
                var request = new RestRequest(FirmwaresAPI + mode, Method.Get);
                request.AddHeader("authorization", "Bearer " + Token);
                var response = client.Get(request);
                // No status or error check happens before parsing. If the body yields a null
                // result or null data, the following access throws into the catch, which logs the
                // error and returns null.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<RootobjectNoMsg<List<FirmwareData>>>(response.Content);

                // An empty list is also reported as null, so a single null check covers no
                // firmware, failed requests and unusable replies alike.
                if (!result.data.Any())
                {
                    return null;
                }
                return result.data;
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
                return null!;
            }
        }
        /// <summary>
        /// Unlike GetFirmwares this has no try/catch, so anything the request throws reaches the
        /// caller. The result is RestSharp's IsSuccessful: true only for a completed request with a
        /// 2xx status.
        /// </summary>
        public bool UploadLog(string companyid, UpdateLogReq req)
        {
            // The company id goes into the path, while req carries its own companyId inside the
            // JSON body.
            string api =  $"http://webapi.dalvofen.example/api/unitUpHistory/company/{companyid}";
			var client = new RestClient();
			var request = new RestRequest(api, Method.Post);
			request.AddHeader("authorization", "Bearer " + Token);
            request.AddJsonBody(req);
            var response = client.Post(request);
            return response.IsSuccessful;
		}
    }
   

    /// <summary>
    /// Property names follow the JSON field names as written. productCategoryName is typed object,
    /// so it accepts any JSON value.
    /// </summary>
    public class FirmwareData
    {
        public string id { get; set; }
        public string models { get; set; }
        public string customerCodes { get; set; }
        public string bikeCodes { get; set; }
        public string firmwareVer { get; set; }
        public string firmwareUrl { get; set; }
        public object productCategoryName { get; set; }
        public string productCategoryId { get; set; }
        public string stingOne { get; set; }
    }
    public class FileEntityList
    {
        public string id { get; set; }
        public string entityId { get; set; }
        public string entityType { get; set; }
        public object fileContentType { get; set; }
        public object fileExtension { get; set; }
        public int fileSize { get; set; }
        public string fileName { get; set; }
        public string filePath { get; set; }
        public object createTime { get; set; }
        public object createBy { get; set; }
        public object updateTime { get; set; }
        public object updateBy { get; set; }
        public object delFlag { get; set; }
        public object remark { get; set; }
        public object fileType { get; set; }
        public object fileMd5 { get; set; }
        public object createName { get; set; }
        public object updateName { get; set; }
        public object folderPath { get; set; }
        public object uid { get; set; }
        public object name { get; set; }
        public string status { get; set; }
        public object url { get; set; }
    }

    public class MotorData
    {
        public string id { get; set; }
        public string createTime { get; set; }
        public string createBy { get; set; }
        public string createName { get; set; }
        public string updateTime { get; set; }
        public object updateBy { get; set; }
        public string updateName { get; set; }
        public object entityId { get; set; }
        public object entityType { get; set; }
        public object fileType { get; set; }
        public object files { get; set; }
        public object filesVideo { get; set; }
        public List<FileEntityList> fileEntityList { get; set; }
        public object fileEntityListVideo { get; set; }
        public object fileEntityIds { get; set; }
        public object fileEntityIdsVideo { get; set; }
        public string versionName { get; set; }
        public string versionNumber { get; set; }
        public object versionType { get; set; }
        public object fitCity { get; set; }
        public object fitCountry { get; set; }
        public object image { get; set; }
        public object pathFile { get; set; }
        public object fileSize { get; set; }
        public string delFlag { get; set; }
        public string status { get; set; }
        public string remark { get; set; }
        public object selectedFitCountry { get; set; }
        public object selectedFitType { get; set; }
    }




    /// <summary>
    /// result maps each key to a list of MotorData. It starts as an empty dictionary, so it is null
    /// only if the JSON sets it to null.
    /// </summary>
    public class OldUpdateEntityRoot
    {
        public bool success { get; set; }
        public string message { get; set; }
        public int code { get; set; }
        public long timestamp { get; set; }
        public Dictionary<string, List<MotorData>> result { get; set; } = new Dictionary<string, List<MotorData>>();
    }
    /// <summary>
    /// The same type is read back by PelnenixService.GetPelnenixUpdateLog. Its property names
    /// therefore have to match both the upload body and the history reply. companyId, UpCode and
    /// UpCategory carry no CsvExport label.
    /// </summary>
    public class UpdateLogReq
    {
        public string companyId { get; set; }
        [CsvExport("UnitType")]
        public string unitCategoryName { get; set; }
        [CsvExport("Model")]
        public string unitModel { get; set; }
        [CsvExport("SN")]
        public string unitSN { get; set; }
        [CsvExport("OldVersion")]
        public string unitOldVer { get; set; }
        [CsvExport("NewVersion")]
        public string unitNewVer { get; set; }
        [CsvExport("Email")]
        public string email { get; set; }
        [CsvExport("UpdateTime")]
        public DateTime addTime { get; set; }
        public string? UpCode { get; set; }
        public string? UpCategory { get; set; }

    }
    
}
