/*
 * Looks up a product model name through the web API and returns its category details as ModelData.
 * Every failure, whether an exception or a null deserialization, yields success false instead of
 * throwing.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace CommonSerivces
{
    /// <summary>
    /// 查询机型服务
    /// </summary>
    public class QueryModelService
    {
        const string QueryAPI = "http://webapi.example/api/productCategories/productModelName/";
        public RootobjectNoMsg<ModelData> IsBelongToDalvofen(string model)
        {
            //拼接参数
            try
            {
                RestClient client = new RestClient();
                // Only the text before the first '&' is sent, trimmed, so "A10 & B" becomes "A10";
                // a null model throws here and ends in the catch.
                if (model.Contains("&"))
                {
                    model = model.Split('&')[0].Trim();
                }
                var request = new RestRequest(QueryAPI + model, Method.Get);
                //设定服务器的Token
                request.AddHeader("authorization", "Bearer " + LoginService.Token);
                RestResponse response = client.Get(request);
                var result = JsonConvert.DeserializeObject<RootobjectNoMsg<ModelData>>(response.Content);
                // A null result is replaced with success false, so this method never returns null.
                if (result == null)
                {
                    return new RootobjectNoMsg<ModelData>() { success = false };
                }
                return result;
            }
            catch (Exception ex)
            {
                return new RootobjectNoMsg<ModelData>() { success = false };
            }
        }
    }

    public class ModelData
    {
        public string message { get; set; }
        public string productCategoryName { get; set; }
        public string keyNumName { get; set; }
        public string productModel { get; set; }
        /// <summary>
        /// productBaudRate and isReady are ints, so non-numeric JSON for them makes deserialization
        /// throw and the method return success false.
        /// </summary>
        public int productBaudRate { get; set; }
        public object specifications { get; set; }
        public string productImgUrl { get; set; }
        public string productAdaptation { get; set; }
        public int isReady { get; set; }
        public string productFeature { get; set; }
    }
}
