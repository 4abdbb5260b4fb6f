/*
 * Bundles UserName, Password, Language, Token and an ID Guid for a login exchange.
 */
using System;

namespace CommonSerivces.Model
{
    public class LoginArgs
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public int Language { get; set; }
        public string Token { get; set; }
        public Guid ID { get; set; }
    }
}
