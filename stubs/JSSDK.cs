// Stand-in for the WeChatJsSdk library, which can't be had here: the JS-SDK configuration that
// wx.config takes, signed with SHA1 over a jsapi ticket as WeChat documents it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Loogn.WeiXinSDK;
using Newtonsoft.Json.Linq;

namespace WeChatJsSdk.SdkCore
{
    [Flags]
    public enum JsApiEnum
    {
        onMenuShareAppMessage = 1,
        onMenuShareQQ = 2,
        startRecord = 4,
        stopRecord = 8,
        playVoice = 16,
        pauseVoice = 32,
        stopVoice = 64,
        chooseImage = 128,
        uploadImage = 256,
        translateVoice = 512,
        chooseWXPay = 1024
    }

    public class SignPackage
    {
        public bool debug { get; set; }
        public string appId { get; set; }
        public long timestamp { get; set; }
        public string nonceStr { get; set; }
        public string signature { get; set; }
        public string[] jsApiList { get; set; }
    }

    public class JSSDK
    {
        readonly string appId;
        readonly string appSecret;
        readonly bool debug;

        public JSSDK(string appId, string appSecret, bool debug)
        {
            this.appId = appId;
            this.appSecret = appSecret;
            this.debug = debug;
        }

        /// <summary>The configuration for the current page's URL, with the APIs named by the flags.</summary>
        public SignPackage GetSignPackage(JsApiEnum apis)
        {
            string token = WeiXin.GetAccessToken(appId, appSecret);
            string ticket = (string)JObject.Parse(WeiXin.Get(WeiXin.ApiUrl + "cgi-bin/ticket/getticket?type=jsapi&access_token=" + token))["ticket"];
            string url = HttpContext.Current.Request.Url.AbsoluteUri.Split('#')[0];
            long timestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            string nonceStr = Guid.NewGuid().ToString("N").Substring(0, 16);
            string plain = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}", ticket, nonceStr, timestamp, url);
            var sb = new StringBuilder();
            using (var sha1 = SHA1.Create())
            {
                foreach (byte b in sha1.ComputeHash(Encoding.UTF8.GetBytes(plain)))
                {
                    sb.Append(b.ToString("x2"));
                }
            }
            var list = new List<string>();
            foreach (JsApiEnum api in Enum.GetValues(typeof(JsApiEnum)))
            {
                if ((apis & api) != 0)
                {
                    list.Add(api.ToString());
                }
            }
            return new SignPackage { debug = debug, appId = appId, timestamp = timestamp, nonceStr = nonceStr, signature = sb.ToString(), jsApiList = list.ToArray() };
        }
    }
}
