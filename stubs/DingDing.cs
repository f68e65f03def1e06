// Plain stand-in for the DingTalk SDK, which can't be had here: it keeps the credential and the
// token cache that the site configures at start, and calls no DingTalk server.
using System;

namespace DingTalk.Json
{
    public class Credential
    {
        public string appid { get; set; }
        public string access_token { get; set; }
        public int expires_in { get; set; }
    }
}

namespace DingTalk.Sdk
{
    using DingTalk.Json;

    public static class DingDing
    {
        static string corpId;
        static string corpSecret;
        static Action<Credential> saveToken;
        static Func<string, string> readToken;

        public static void ConfigGlobalCredential(string corpId, string corpSecret)
        {
            DingDing.corpId = corpId;
            DingDing.corpSecret = corpSecret;
        }

        public static void ConfigAccessTokenCache(Action<Credential> save, Func<string, string> read)
        {
            saveToken = save;
            readToken = read;
        }
    }
}
