/*
 * Describes a user record, with its category and company as nested objects, in the shape
 * Newtonsoft binds from JSON. Guid properties need valid GUID text, or deserialization fails.
 */
using System;

namespace CommonSerivces
{
    public class UserData
    {
        public Guid id { get; set; }
        public string userName { get; set; }
        public string name { get; set; }
        public string passWord { get; set; }
        public Guid userCategoryId { get; set; }
        public Guid userPermissionId { get; set; }
        public Guid companyId { get; set; }
        public int state { get; set; }
        public DateTime userAddTime { get; set; }
        public Guid addUserId { get; set; }
        public string userCategoryName { get; set; }
        /// <summary>
        /// companyName and companySn also appear inside company, and nothing here keeps the two
        /// copies in step.
        /// </summary>
        public string companyName { get; set; }
        public string companySn { get; set; }
        public Usercategory userCategory { get; set; }
        public Company company { get; set; }
    }

    public class Usercategory
    {
        public Guid id { get; set; }
        public string userCategoryName { get; set; }

        /// <summary>
        /// These are typed object, so Newtonsoft leaves JSON arrays or objects here as JToken
        /// values for callers to cast.
        /// </summary>
        public object menusIdList { get; set; }
        public object userPermissionIdList { get; set; }
        public DateTime addTime { get; set; }
    }

    public class Company
    {
        public Guid id { get; set; }
        public Guid companyCategoryId { get; set; }
        public string companyName { get; set; }
        public string companySn { get; set; }
        public string companyAddress { get; set; }
        public string companyTel { get; set; }
        public int companyState { get; set; }
        public DateTime companyAddTime { get; set; }
        public Guid addUserId { get; set; }
        /// <summary>
        /// These object fields likewise hold raw JToken data or null.
        /// </summary>
        public object shops { get; set; }
        public object oemBrand { get; set; }
        public object oemEbikeStyles { get; set; }
        public object ebikes { get; set; }
        public object products { get; set; }
        public object companyCategory { get; set; }
    }
}
