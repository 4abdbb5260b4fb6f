/*
 * Fetches all documents for one language from the web API and maps them onto Rootobject and Datum.
 * Each MeasureService keeps one RestClient and reuses it for every GetALL call, and no
 * authorization header is sent.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace CommonSerivces
{
    public class MeasureService
    {
        RestClient Client = new RestClient();


        /// <summary>
        /// 获取全部文档 1 中文 其他 英文
        /// </summary>
        /// <returns></returns>
        public Rootobject GetALL(int languageIndex)
        {
            string languageString = "";
            // Only 1 picks the 中文 path segment; any other value, such as 0 or 2, picks english.
            if (languageIndex == 1)
            {
                languageString = "中文";
            }
            else
            {
                languageString = "english";
            }
            string url = "http://webapi.example/api/troubleshooting/language/" + languageString;
            RestRequest request = new RestRequest(url, Method.Get);
            var response = Client.Get(request);
            // There is no try/catch here, so deserialization errors propagate to the caller, and
            // the caller must check the body's success flag.
            return JsonConvert.DeserializeObject<Rootobject>(response.Content);
        }
    }

    public class Rootobject
    {
        public bool success { get; set; }
        public Datum[] data { get; set; }
    }

    public class Datum
    {
        public string id { get; set; }
        public string tittle { get; set; }
        public string content { get; set; }
        public DateTime addTime { get; set; }
        public DateTime editTime { get; set; }
        public object addUser { get; set; }
        public string editUser { get; set; }
        public string keyWords { get; set; }
        public string shootingOne { get; set; }
        public string shootingTwo { get; set; }
        public string shootingThree { get; set; }
    }
}
