/*
 * Asks the web API whether a product model and serial number are authorized, and reduces every
 * outcome to a bool.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;

namespace CommonSerivces
{
    public class ProductAuthorizationService
    {
        const string QueryAPI = "http://webapi.example/api/productModels/";

        public bool IsAuthorized(string model, string sn)
        {
            //拼接参数
            try
            {
                using RestClient client = new RestClient();
                // model and sn become two path segments; for example, X1 and 42 give
                // productModels/X1/42.
                var request = new RestRequest(QueryAPI + model + "/" + sn, Method.Get);
                //设定服务器的Token
                request.AddHeader("authorization", "Bearer " + LoginService.Token);
                RestResponse response = client.Get(request);
                if (response.ErrorException != null)
                {
                    return false;
                }
                // Any status other than 200, even another 2xx, counts as not authorized.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return false;
                }
                var result = JsonConvert.DeserializeObject<RootobjectNoMsg<object>>(response.Content);
                // A null deserialized result throws here, and the catch turns that into false.
                if (!result.success)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
