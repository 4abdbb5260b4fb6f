/*
 * Reads the accessory order history of the logged-in user and maps it onto OrderLogModel, with
 * nested User and Accessory records. It depends on LoginService's static UserData and Token, so it
 * works only after a successful login. It does not catch errors: a transport failure is thrown to
 * the caller.
 */
using CommonSerivces;
using RestSharp;
using System;
using System.Collections.Generic;

namespace CommonService
{
    public class OrderPartsService
    {
        /// <summary>
        /// Rebuilt on every read from LoginService.UserData.userName, so it follows whichever user
        /// logged in last. If UserData is null, reading it throws NullReferenceException.
        /// </summary>
        public static string QueryOrderLogApi => "http://api.dalvofen.example/api/accessoryOrders?addedBy=" + LoginService.UserData.userName;
        public RootObject<List<OrderLogModel>> QueryLog()
        {
            var client = new RestClient();
            var request = new RestRequest(QueryOrderLogApi, Method.Get);
            request.AddHeader("authorization", "Bearer " + LoginService.Token);
            var response = client.Get(request);
            if (response.ErrorException != null)
            {
                // The response's exception is thrown to the caller, so callers of QueryLog must
                // handle failures themselves.
                throw response.ErrorException;
            }
            // Any reply without an ErrorException is deserialized the same way, whatever its
            // status. An error body therefore fills only the RootObject fields it happens to
            // match.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<List<OrderLogModel>>>(response.Content);

        }


    }

    /// <summary>
    /// One order entry. Fields typed object accept any JSON value. accessories binds a JSON array,
    /// and accessoryOrderAddTime must parse as a date.
    /// </summary>
    public class OrderLogModel
    {
        public string id { get; set; }
        public string userId { get; set; }
        public string orderNumber { get; set; }
        public object basicInfo { get; set; }
        public string motorModel { get; set; }
        public string motorSN { get; set; }
        public object meterModel { get; set; }
        public object meterSN { get; set; }
        public string recipient { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
        public string shippingAddress { get; set; }
        public object postalCode { get; set; }
        public string addedBy { get; set; }
        public string remarks { get; set; }
        public User user { get; set; }
        public DateTime accessoryOrderAddTime { get; set; }
        public Accessory[] accessories { get; set; }
    }

    /// <summary>
    /// state is an int and userAddTime a DateTime. A JSON value of another type in either field
    /// makes the whole reply fail to deserialize.
    /// </summary>
    public class User
    {
        public string id { get; set; }
        public string userName { get; set; }
        public string passWord { get; set; }
        public string userCategoryId { get; set; }
        public string userPermissionId { get; set; }
        public string companyId { get; set; }
        public int state { get; set; }
        public DateTime userAddTime { get; set; }
        public string addUserId { get; set; }
        public string shopName { get; set; }
        public string shopAddress { get; set; }
        public string realName { get; set; }
        public string phoneNumber { get; set; }
        public string postcode { get; set; }
        public object userImgUrl { get; set; }
        public bool isEmail { get; set; }
        public bool isStudy { get; set; }
        public string country { get; set; }
        public object cityName { get; set; }
        public object customOne { get; set; }
        public object customTwo { get; set; }
        public object customThree { get; set; }
        public object userCategory { get; set; }
        public object company { get; set; }
        public object products { get; set; }
    }


    public class Accessory
    {
        public string id { get; set; }
        public string accessoryOrderId { get; set; }
        public object materialCode { get; set; }
        public string accessoryName { get; set; }
        public object model { get; set; }
        public object specification { get; set; }
        public int quantity { get; set; }
        public object imageUrl { get; set; }
    }
}
