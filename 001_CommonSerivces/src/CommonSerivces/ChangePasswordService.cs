/*
 * Talks to the web API to change a password, check an email and reset a password with a code. Each
 * call builds its own RestClient and reads the bearer Token and UserID that LoginService keeps in
 * static state after Login, so Login must have run first. Each network method catches every
 * exception and returns false or a failed RootObject instead of throwing. GetMd5Dec is a separate
 * helper that hashes a string to lowercase hex.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using static CommonSerivces.LoginService;

namespace CommonSerivces
{
	public class ChangePasswordService
	{
		private const string ChangePwdAPI = "http://webapi.dalvofen.example/api/usersPassword/";
		private const string QueryEmailExistAPI = "http://webapi.dalvofen.example/api/emailCode/";
		private const string FindChangeMyPasswordAPI = "http://webapi.dalvofen.example/api/findChangeMyPassword/";

		/// <summary>
		/// Sends an array with one replace operation on /passWord, addressed by the logged-in
		/// UserID. Only a 204 No Content reply counts as success; a transport error, any other
		/// status or an exception yields false.
		/// </summary>
		public bool ChangePassword(string newPassword)
		{
			try
			{
				var client = new RestClient();
				var request = new RestRequest(ChangePwdAPI + UserID, Method.Get);
				request.AddHeader("authorization", "Bearer " + Token);
				request.AddJsonBody(new List<object>() { new {path="/passWord",op="replace",value=newPassword} });
				var response = client.Patch(request);
				if (response.ErrorException != null)
				{
					return false;
				}
				if (response.StatusCode != System.Net.HttpStatusCode.NoContent)
				{
					return false;
				}
			}
			catch (Exception e)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the server's success flag for this email. False also covers a transport error, a
		/// non-200 status or an exception, so false alone cannot tell "not present" from "request
		/// failed".
		/// </summary>
		public bool QueryEmailExist(string email)
		{
			try
			{
				var client = new RestClient();
				var request = new RestRequest(QueryEmailExistAPI + email, Method.Get);
				request.AddHeader("authorization", "Bearer " + Token);
				var response = client.Post(request);
				if (response.ErrorException != null)
				{
					return false;
				}
				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					return false;
				}
			
				var result = Newtonsoft.Json.JsonConvert.DeserializeObject<RootobjectNoMsg<object>>(response.Content);
				return result.success;
			}
			catch (Exception e)
			{
				return false;
			}
		}

		


		/// <summary>
		/// A transport error and a thrown exception both come back as INVAILD_VERIFY_CODE, so
		/// callers see that message whatever failed. Otherwise the server's body is returned as
		/// parsed, with its own success flag and message.
		/// </summary>
		public RootObject<object> FindChangeMyPassword(string code, string email, string newPassword)
		{
			try
			{
				var client = new RestClient();
				var request = new RestRequest(FindChangeMyPasswordAPI + code + "/" + email, Method.Post);
				request.AddHeader("authorization", "Bearer " + Token);
				request.AddJsonBody(new List<object>() { new {path="/password",op="replace",value=newPassword} });
				var response = client.Patch(request);
				if (response.ErrorException != null)
				{
					return new RootObject<object>() { success = false, Message = "INVAILD_VERIFY_CODE" };
				}
				var result = Newtonsoft.Json.JsonConvert.DeserializeObject<RootObject<object>>(response.Content);
				return result;
			}
			catch (Exception e)
			{
				return new RootObject<object>() { success = false, Message = "INVAILD_VERIFY_CODE" };
			}
		}

		

		/// <summary>
		/// Each of the 16 MD5 bytes becomes two hex digits (byte 0x0A gives "0a"), so the result is
		/// 32 characters. Any exception, such as a null input, gives an empty string.
		/// </summary>
		public static string GetMd5Dec(string myString)
		{
			try
			{
				MD5 md5 = new MD5CryptoServiceProvider();
				byte[] bytValue, bytHash;
				bytValue = System.Text.Encoding.UTF8.GetBytes(myString);
				bytHash = md5.ComputeHash(bytValue);
				StringBuilder sTemp = new StringBuilder();


				for (int i = 0; i < bytHash.Length; i++)
				{

					sTemp.Append(bytHash[i].ToString("x2"));

				}
				return sTemp.ToString().ToLower();
			}
			catch
			{
				return "";
			}
		}
	}
}
