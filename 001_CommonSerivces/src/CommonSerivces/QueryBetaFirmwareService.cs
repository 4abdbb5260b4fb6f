/*
 * Looks up beta firmware for a model and code and returns the API's wrapped BetaFirmwareModel, or
 * null when anything throws.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace CommonSerivces
{
    public class QueryBetaFirmwareService
    {
        /// <summary>
        /// One client per service instance, shared by every Query call on it.
        /// </summary>
        RestClient client = new RestClient();

        /// <summary>
        /// The path puts code first, then model, so Query("M1", "C7") requests firTest/C7/M1; the
        /// status code is not checked.
        /// </summary>
        public RootObject<BetaFirmwareModel> Query(string model, string code)
        {
            try
            {
                //拼接参数
                RestRequest request = new RestRequest("http://webapi.example/api/firTest/" + code + "/" + model, Method.Get);
                //设定服务器的Token
                request.AddHeader("authorization", "Bearer " + LoginService.Token);
                //执行请求
                var response = client.Get(request);
                //获取响应结果，反序列化为结构体
                return JsonConvert.DeserializeObject<RootObject<BetaFirmwareModel>>(response.Content);
            }
            catch (Exception ex)
            {
                // Errors are logged and null is returned, so callers must null-check before
                // reading success or data.
                Log.Error(ex.ToString());
                return null;
            }
        }
    }

    public class BetaFirmwareModel
    {
        public string id { get; set; }
        public string firTestName { get; set; }
        public string firNumber { get; set; }
        public string autoModel { get; set; }
        public DateTime addTime { get; set; }
        public DateTime timeOut { get; set; }
        public string remarks { get; set; }
        public string reserveOne { get; set; }
        public string reserveTwo { get; set; }
        public string reserveThree { get; set; }
        public string errormessage { get; set; }
        /// <summary>
        /// Newtonsoft reads a byte[] from a base64 JSON string.
        /// </summary>
        public byte[] rawData { get; set; }
        public int ec { get; set; }
    }
}
