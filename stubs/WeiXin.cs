// Stand-in for the Loogn.WeiXinSDK WeChat library, which can't be had here: the members that the
// site calls, as an HTTP client of the WeChat API at the WxApiUrl setting.
using System;
using System.Configuration;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Loogn.WeiXinSDK
{
    public class Credential
    {
        public string appid { get; set; }
        public string access_token { get; set; }
        public int expires_in { get; set; }
    }

    public static class WeiXin
    {
        static string tokenUrl;
        static string globalAppId;
        static string globalAppSecret;
        static Action<Credential> saveToken;
        static Func<string, string> readToken;

        internal static string ApiUrl
        {
            get { return ConfigurationManager.AppSettings["WxApiUrl"]; }
        }

        internal static string Get(string url)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return client.DownloadString(url);
            }
        }

        static string Post(string url, JObject data)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                return client.UploadString(url, data.ToString());
            }
        }

        /// <summary>Sets the endpoint that access tokens are taken from.</summary>
        public static void GetWxToken(string url)
        {
            tokenUrl = url;
        }

        public static void ConfigGlobalCredential(string appId, string appSecret)
        {
            globalAppId = appId;
            globalAppSecret = appSecret;
        }

        public static void ConfigAccessTokenCache(Action<Credential> save, Func<string, string> read)
        {
            saveToken = save;
            readToken = read;
        }

        public static string BuildWebCodeUrl(string appId, string redirectUri, string scope, string state)
        {
            return string.Format("{0}connect/oauth2/authorize?appid={1}&redirect_uri={2}&response_type=code&scope={3}&state={4}#wechat_redirect",
                ApiUrl, appId, redirectUri, scope, state);
        }

        /// <summary>The cached token where the cache has one, else a fresh one, which is saved to the cache.</summary>
        public static string GetAccessToken(string appId, string appSecret)
        {
            string token = readToken == null ? "" : readToken(appId);
            if (!string.IsNullOrEmpty(token))
            {
                return token;
            }
            string url = (tokenUrl ?? ApiUrl + "cgi-bin/token")
                + string.Format("?grant_type=client_credential&appid={0}&secret={1}", Uri.EscapeDataString(appId), Uri.EscapeDataString(appSecret));
            JObject json = JObject.Parse(Get(url));
            if (json["access_token"] == null)
            {
                throw new Exception("access token refused: " + json.ToString());
            }
            var credential = new Credential { appid = appId, access_token = (string)json["access_token"], expires_in = (int)json["expires_in"] };
            if (saveToken != null)
            {
                saveToken(credential);
            }
            return credential.access_token;
        }

        /// <summary>Asks for the template id of template_id_short; returns the platform's JSON answer.</summary>
        public static string GetMsgTemplateID(JObject data)
        {
            return Post(ApiUrl + "cgi-bin/template/api_add_template?access_token=" + GetAccessToken(globalAppId, globalAppSecret), data);
        }

        public static JObject SendMsgTemplate(JObject data)
        {
            return JObject.Parse(Post(ApiUrl + "cgi-bin/message/template/send?access_token=" + GetAccessToken(globalAppId, globalAppSecret), data));
        }
    }
}
