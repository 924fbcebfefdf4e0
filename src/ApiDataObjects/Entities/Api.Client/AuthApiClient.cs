/*
 * Defines an API client for utauthorizeddb records with a token-taking Login that opens an
 * HttpHelper on the client's URI and address and returns false.
 */
using System;
using System.Net.Http;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using TELVILIO.Crypto;
using UT.Models;
using TELVILIO.Utils;
using System.Management;
using TELVILIO.DATA.Common;

namespace TELVILIO.ApiClient
{
    public class AuthApiClient : ApiAccess<utauthorizeddb, AuthApiClient>
    {
        public bool Login(string token)
        {
            using (var request = new HttpHelper(Uri, Address))
            {
                var action = new { action = (utaction)null, response = (utaction)null };


                var resp = JsonConvert.DeserializeAnonymousType("", action);

                return false;
            }
        }

    }
}
