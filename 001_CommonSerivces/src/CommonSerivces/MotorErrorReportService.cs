/*
 * Sends motor error reports to the web API, pages through a user's submitted reports, fetches
 * feedback for one report and files complaints. Each method builds its own RestClient in a using
 * declaration, so the client is disposed when its scope ends. Each method adds a bearer header
 * from LoginService.Token, read at call time. The methods handle failure differently: SendReport
 * and Complaint log and return success false, while QueryReports and QueryFeedback throw the
 * response's ErrorException to the caller.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;

namespace CommonSerivces
{
    public class MotorErrorReportService
    {
        const string Api = "http://webapi.example/api/oemErrorReports";
        const string QueryListAPI = "http://webapi.example/api/oemErrorReports/addUser/";
        const string QueryFeedbackAPI = "http://webapi.example/api/oemErrorFeedback/oemErrorReport/";

        const string ComplaintAPI = "http://webapi.example/api/complaints";

        public RootobjectNoMsg<object> SendReport(MotorErrorReq Data)
        {
            try
            {
                using RestClient client = new RestClient();
                var request = new RestRequest(Api, Method.Get);
                //设定服务器的Token
                request.AddHeader("authorization", "Bearer " + LoginService.Token);
                var jsonStr = JsonConvert.SerializeObject(Data);
                request.AddParameter("application/json", jsonStr, ParameterType.RequestBody);
                // client.Post sends the request with the POST verb, even though it was built with
                // Method.Get.
                RestResponse response = client.Post(request);
                if (response.ErrorException != null)
                {
                    throw response.ErrorException;
                }
                var result = JsonConvert.DeserializeObject<RootobjectNoMsg<object>>(response.Content);
                return result;
            }
            catch (Exception ex)
            {
                // Thrown ErrorExceptions and JSON errors land here alike; the caller sees only
                // success false with data null, and the details go to the log.
                Log.Error(ex.ToString());
                return new RootobjectNoMsg<object>() { success = false };
            }
        }

        public RootobjectNoMsg<ErrorReportedRoot> QueryReports(string userID, int current)
        {
            using RestClient client = new RestClient();
            var request = new RestRequest(QueryListAPI + userID, Method.Get);
            //设定服务器的Token
            request.AddHeader("authorization", "Bearer " + LoginService.Token);
            // Current passes the caller's value and PageSize is fixed at 10, so callers cannot
            // change the page size.
            request.AddParameter("Current", current);
            request.AddParameter("PageSize", 10);
            RestResponse response = client.Get(request);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
            var result = JsonConvert.DeserializeObject<RootobjectNoMsg<ErrorReportedRoot>>(response.Content);
            return result;
        }

        public RootobjectNoMsg<List<Oemerrorfeedback>> QueryFeedback(string reportID)
        {
            using RestClient client = new RestClient();
            var request = new RestRequest(QueryFeedbackAPI + reportID, Method.Get);
            //设定服务器的Token
            request.AddHeader("authorization", "Bearer " + LoginService.Token);
            RestResponse response = client.Get(request);
            if (response.ErrorException != null)
            {
                throw response.ErrorException;
            }
            // Deserializes data directly as a list of Oemerrorfeedback, the same shape nested in
            // ErrorReportedData.
            var result = JsonConvert.DeserializeObject<RootobjectNoMsg<List<Oemerrorfeedback>>>(response.Content);
            return result;
        }

        public RootobjectNoMsg<bool> Complaint(Guid OemErrorReportId, string UserAccount, string ComplaintContent)
        {

            using RestClient client = new RestClient();
            var request = new RestRequest(ComplaintAPI, Method.Get);
            //设定服务器的Token
            request.AddHeader("authorization", "Bearer " + LoginService.Token);
            // The anonymous object's property names become the JSON keys OemErrorReportId,
            // UserAccount and ComplaintContent.
            request.AddJsonBody(new
            {
                OemErrorReportId = OemErrorReportId,
                UserAccount = UserAccount,
                ComplaintContent = ComplaintContent
            }, "application/json");
            RestResponse response = client.Post(request);
            if (response.ErrorException != null)
            {
                Log.Error(response.ErrorException.ToString());
                return new RootobjectNoMsg<bool>() { success = false };
            }
            // success reflects only whether ErrorException was set; the status code and response
            // body are not read.
            return new RootobjectNoMsg<bool>() { success = true };
        }
    }
}
