/*
 * Logs a user in against the web API and stores the session in static properties (Token, Password,
 * UserID, UserData) that the other services here read. An hourly timer renews the session. Login
 * first posts the credentials to get a token, then calls the user endpoint with that token to load
 * the profile. UserData is set only when both calls go through. RegisterUser stands apart and
 * sends no token. Because the state is static, the latest login, including a timer renewal,
 * applies to the whole process.
 */
using static Dalvofen.Core.Global;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Net;

namespace CommonSerivces
{
    public class LoginService
    {
        private const string API_LOGIN = "http://webapi.dalvofen.example/api/login/accounts";
        private const string API_USER = "http://webapi.dalvofen.example/api/user";
        private const string API_REGISTER = "http://webapi.dalvofen.example/api/desktopapp/user";

        /// <summary>
        /// Set from the login reply before the profile request is made, so it keeps the new value
        /// even if that second request then fails.
        /// </summary>
        public static string Token { get; set; }

        public static string Password { get; set; }
        public static Guid UserID { get; set; }
        public static UserData UserData { get; set; }


        /// <summary>
        /// Posts the registration fields as JSON with no authorization header. A transport error
        /// returns its exception text as Message and a thrown exception returns "fail". Otherwise
        /// the server's reply is returned as parsed.
        /// </summary>
        public RootObject<object> RegisterUser(string user, string pass, string Name, string Address, string Phone, string country, string realname)
        {
            try
            {
                var client = new RestClient();
                var request = new RestRequest(API_REGISTER, Method.Post);
                request.AddHeader("accept", "*/*");

                request.AddJsonBody(new
                {
                    UserName = user,
                    Password = pass,
                    ShopName=Name,
                    ShopAddress=Address ,
                    PhoneNumber=Phone,
                    RealName = realname,
                    Country = country,
                });
                var response = client.Post(request);
                if (response.ErrorException != null)
                {
                    return new RootObject<object>() {success = false, Message = response.ErrorException.ToString() }; 
                }
            
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<object>>(response.Content);
                return result;
            }
            catch (Exception e)
            {
                return new RootObject<object>() { success = false,Message = "fail"};
            }
        }

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="user">用户名</param>
        /// <param name="pass">密码</param>
        /// <returns>是否登录成功</returns>
        public RootobjectNoMsg<UserData> Login(string user, string pass, bool isGetToken = false)
        {
            // Failure Messages fall into two groups. ACCOUNT_UNDER_REVIEW, NOT_STUDY,
            // USER_DISABLED and passwrong come from 404 replies. connectfail comes from any other
            // transport error, a failed profile request or an exception.
            try
            {
                var client = new RestClient();
                var request = new RestRequest(API_LOGIN, Method.Post);

                request.AddJsonBody(new
                {
                    UserName = user,
                    Password = pass,
                });
                var response = client.Post(request);
                if (response.ErrorException != null)
                {
                    // A 404 that carries an ErrorException is matched against fixed marker texts
                    // in the body, in the order written, so the first match decides. If no marker
                    // matches, it is treated as a wrong password.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        if (response.Content.Contains("账户正在审核中"))
                        {
                            return new RootobjectNoMsg<UserData>() { success = false, Message = "ACCOUNT_UNDER_REVIEW" };
                        }else if (response.Content.Contains("没有完成学习考核"))
                        {
                            // Reads data.userid from the reply and stores it even though the login
                            // fails. UserID then points at this user while Token and UserData
                            // still hold whatever an earlier session left.
                            UserID = Guid.Parse(JObject.Parse(response.Content).Value<JObject>("data").Value<string>("userid"));
                            return new RootobjectNoMsg<UserData>() { success = false, Message = "NOT_STUDY" };
                        }else if (response.Content.Contains("已被禁用"))
                        {
                            return new RootobjectNoMsg<UserData>() { success = false, Message = "USER_DISABLED" };

                        }
                        return new RootobjectNoMsg<UserData>() { success = false, Message = "passwrong" };

                    }
                    else
                    {
                        return new RootobjectNoMsg<UserData>() { success = false, Message = "connectfail" };
                    }

                }
                // A 404 without an ErrorException is also reported as bad credentials.
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return new RootobjectNoMsg<UserData>() { success = false, Message = "passwrong" };
                }
                // The token is read from the top level of the login reply and sent as the bearer
                // header of the profile request that follows.
                var result = JObject.Parse(response.Content);
                var token = result.Value<string>("token");
                Token = token;
                Password = pass;
                var userRequest = new RestRequest(API_USER, Method.Get);
                userRequest.AddHeader("authorization", "Bearer " + token);
                var userResponse = client.Get(userRequest);
                if (userResponse.ErrorException != null)
                {
                    return new RootobjectNoMsg<UserData>() { success = false, Message = "connectfail" };
                }

                var userResult = Newtonsoft.Json.JsonConvert.DeserializeObject<RootobjectNoMsg<UserData>>(userResponse.Content);
                UserID = userResult.data.id;
                UserData = userResult.data;
                
                // The timer calls Login with isGetToken true, so a renewal never starts a new
                // timer. A normal login restarts the timer with these credentials.
                if (!isGetToken)
                {
                    StartRefreshTokenTimer(user,pass);
                }
                    return userResult;
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
                return new RootobjectNoMsg<UserData>() { success = false, Message = "connectfail" };
            }
        }


        /// <summary>
        /// Holds the single live renewal timer. It is static, so it is shared by every LoginService
        /// instance.
        /// </summary>
        private static System.Timers.Timer refreshTokenTimer;

        /// <summary>
        /// One timer re-logs the latest user in every hour; a new login disposes the one before.
        /// </summary>
        public static void StartRefreshTokenTimer(string user,string password)
        {
            refreshTokenTimer?.Dispose();
            var timer = refreshTokenTimer = new System.Timers.Timer();
            // The interval is in milliseconds: 60 × 60 × 1000 = 3,600,000, which is one hour.
            // AutoReset keeps its default of true, so the timer repeats. System.Timers.Timer
            // raises Elapsed on a thread-pool thread, so the static session properties are
            // rewritten off the caller's thread.
            timer.Interval = 60 * 60 * 1000;
            timer.Elapsed += (s, e) =>
            {
                // Each tick makes a fresh LoginService and ignores the result. A renewal that
                // fails before a token arrives leaves the previous Token in place.
                new LoginService().Login(user, password,true);
            };
            timer.Start();
        }
    }
}
