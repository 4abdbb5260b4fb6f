/*
 * Calls the third-party e-bike endpoints: adding and removing bike models, posting production log
 * entries, and reading models, production logs and unit update history. Every method is static and
 * async and reads LoginService.Token at call time. Only HTTP 200 counts as success; any other
 * reply is logged through Log.Error and reported as false or null. The add and production log
 * posts share PelnenixAddModelReq as their body. Reads return PelnenixModelReq rows or
 * UpdateLogReq, and both types mark most properties with CsvExport labels.
 */
using CommonSerivces;
using Dalvofen.Core.Attributes;
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System.Net;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CommonService
{
    public class PelnenixService
    {
        /// <summary>
        /// AddUrlSegment fills the {companyId} placeholder from the Guid. The body is serialized
        /// with Newtonsoft here and attached as raw JSON, so its field names are exactly
        /// PelnenixAddModelReq's property names.
        /// </summary>
        public static async Task<bool> PelnenixAddModelReq(Guid companyid,PelnenixAddModelReq reqBody) 
        {
            var client = new RestClient("http://api.dalvofen.example");
            var request = new RestRequest("/api/thirdPartyEbikeModel/company/{companyId}", Method.Post);
            request.AddUrlSegment("companyId", companyid);
            string jsonObject = JsonConvert.SerializeObject(reqBody);
            request.AddParameter("application/json", jsonObject, ParameterType.RequestBody);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                // When the response carries no exception, meaning the request completed but the
                // status was not 200, a fixed message is logged instead.
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return false;
            }
        }
        /// <summary>
        /// Sends the same body type and follows the same steps as PelnenixAddModelReq, but posts to
        /// the production logs route under the company in the path.
        /// </summary>
        public static async Task<bool> PelnenixBindReq(Guid companyid, PelnenixAddModelReq reqBody)
        {
            var client = new RestClient("http://api.dalvofen.example");
            var request = new RestRequest("/api/thirdPartyProductionLogs/company/{companyId}", Method.Post);
            request.AddUrlSegment("companyId", companyid);
            string jsonObject = JsonConvert.SerializeObject(reqBody);
            request.AddParameter("application/json", jsonObject, ParameterType.RequestBody);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return false;
            }
        }
        /// <summary>
        /// Deletes a model by its string id in the path. Any status other than 200 counts as
        /// failure, including other 2xx codes such as 204.
        /// </summary>
        public static async Task<bool> PelnenixRemoveModelReq(string id)
        {
            var client = new RestClient("http://api.dalvofen.example");
            var request = new RestRequest("/api/thirdPartyEbikeModel/{thirdPartyEbikeModelId}", Method.Delete);
            request.AddUrlSegment("thirdPartyEbikeModelId", id);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return false;
            }
        }
        /// <summary>
        /// On 200 the body is unwrapped from RootObject and its data list returned. That list is
        /// null if the JSON has no data; null also signals any non-200 reply.
        /// </summary>
        public static async Task<List<PelnenixModelReq>?> GetPelnenixBikeModels()
        {
            var client = new RestClient();
            var request = new RestRequest("http://api.dalvofen.example/api/thirdPartyEbikeModel", Method.Get);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                var root = JsonConvert.DeserializeObject<RootObject<List<PelnenixModelReq>>>(resObject.Content);
            
                return root.data;
            }
            else
            {
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return null;
            }
        }
        /// <summary>
        /// starttime and endtime are put into the path as the caller formatted them. Results are
        /// the same PelnenixModelReq rows that the model list uses.
        /// </summary>
        public static async Task<List<PelnenixModelReq>?> GetPelnenixBikeLog(string companyid, string starttime, string endtime)
        {
            var client = new RestClient();
            var request = new RestRequest("http://api.dalvofen.example/api/thirdPartyProductionLogs/company/{companyId}/startTime/{startTime}/endTime/{endTime}?pagesize=9999999", Method.Get);
            request.AddUrlSegment("companyId", companyid);
            request.AddUrlSegment("startTime", starttime);
            request.AddUrlSegment("endTime", endtime);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                var root = JsonConvert.DeserializeObject<RootObject<List<PelnenixModelReq>>>(resObject.Content);
                return root.data;
            }
            else
            {
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return null;
            }
        }
        public static async Task<List<UpdateLogReq>?> GetPelnenixUpdateLog(string starttime, string endtime)
        {
            var client = new RestClient();
            var request = new RestRequest("http://api.dalvofen.example/api/unitUpHistory/company/{companyId}/startTime/{startTime}/endTime/{endTime}?pagesize=9999999", Method.Get);
            // The company segment is a fixed GUID parsed here rather than a parameter. This method
            // always reads that one company's update history, whatever company the caller belongs
            // to.
            request.AddUrlSegment("companyId", Guid.Parse("30066d01-231e-4f07-6049-08dc10bdd591"));
            request.AddUrlSegment("startTime", starttime);
            request.AddUrlSegment("endTime", endtime);
            request.AddHeader("Authorization", "Bearer " + LoginService.Token);
            var resObject = await client.ExecuteAsync(request);
            if (resObject.StatusCode == HttpStatusCode.OK)
            {
                var root = JsonConvert.DeserializeObject<RootObject<List<UpdateLogReq>>>(resObject.Content);
                return root.data;
            }
            else
            {
                Log.Error(resObject.ErrorException?.ToString() ?? "请求无异常，但http返回未成功");
                return null;
            }
        }
    }
    /// <summary>
    /// Rows returned by both the model list and the production log query. Only properties marked
    /// CsvExport carry a column label. The ids, the firmware names and URLs, the first battery's
    /// firmware fields and all second-battery fields have none.
    /// </summary>
    public class PelnenixModelReq
    {
        public string? id { get; set; }
        public Guid companyId { get; set; }
        [CsvExport("Date")]
        public DateTime addTime { get; set; }
        [CsvExport("User")]
        public string? addUser { get; set; }
        [CsvExport("Frame Number")]
        public string? frameNumber { get; set; }
        [CsvExport("E-bike Model")]
        public string? ebikeModel { get; set; }
        [CsvExport("Motor Model")]
        public string? motorModel { get; set; }
        [CsvExport("Motor SN")]
        public string? motorSn { get; set; }
        public string? motorFirmwareName { get; set; }
        [CsvExport("Motor Firmware Ver")]
        public string? motorFirmwareVer { get; set; }
        public string? motorFirmwareUrl { get; set; }
        [CsvExport("Display Model")]
        public string? displayModel { get; set; }
        [CsvExport("Display SN")]
        public string? displaySn { get; set; }
        public string? displayFirmwareName { get; set; }
        [CsvExport("Display Firmware Ver")]
        public string? displayFirmwareVer { get; set; }
        public string? displayFirmwareUrl { get; set; }
        [CsvExport("Battery Model")]
        public string? bmsModelFirst { get; set; }
        [CsvExport("Battery SN")]
        public string? bmsSnFirst { get; set; }
        public string? bmsFirmwareNameFirst { get; set; }
        public string? bmsFirmwareVerFirst { get; set; }
        public string? bmsModelSecond { get; set; }
        public string? bmsSnSecond { get; set; }
        public string? bmsFirmwareNameSecond { get; set; }
        public string? bmsFirmwareVerSecond { get; set; }
    }
    /// <summary>
    /// Body for the add and production log posts. It mirrors PelnenixModelReq without id and
    /// without CsvExport labels. Its companyId is sent in the JSON separately from the companyId
    /// placed in the URL.
    /// </summary>
    public class PelnenixAddModelReq
    {
        public Guid companyId { get; set; }
        public DateTime addTime { get; set; }
        public string? addUser { get; set; }
        public string? frameNumber { get; set; }
        public string? ebikeModel { get; set; }
        public string? motorModel { get; set; }
        public string? motorSn { get; set; }
        public string? motorFirmwareName { get; set; }
        public string? motorFirmwareVer { get; set; }
        public string? motorFirmwareUrl { get; set; }
        public string? displayModel { get; set; }
        public string? displaySn { get; set; }
        public string? displayFirmwareName { get; set; }
        public string? displayFirmwareVer { get; set; }
        public string? displayFirmwareUrl { get; set; }
        public string? bmsModelFirst { get; set; }
        public string? bmsSnFirst { get; set; }
        public string? bmsFirmwareNameFirst { get; set; }
        public string? bmsFirmwareVerFirst { get; set; }
        public string? bmsModelSecond { get; set; }
        public string? bmsSnSecond { get; set; }
        public string? bmsFirmwareNameSecond { get; set; }
        public string? bmsFirmwareVerSecond { get; set; }
    }
}
