/*
 * Identifies the visitor and decides whether they are already bound. With SysType 1 it runs WeChat
 * web authorization: the first request has no code and is redirected to WeChat, which returns the
 * user here with a code that GetCredential exchanges for an openid. Credentials are cached by code
 * in a static dictionary shared by all requests. With SysType 2 or 3 the openid comes in the query
 * string, and a missing one is redirected to a configured callback. Every found openid is looked
 * up in w_user to set MobileBindState and UserType for the markup, then kept in the session.
 */
using Loogn.WeiXinSDK;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_Default : System.Web.UI.Page
{
    protected string strCustomerName = string.Empty;
    protected string strConfig = "0";
    protected string strOpenID = string.Empty;
    protected string MobileBindState = "0";
    protected string vSysType = "0";
    protected string strStudentModule = "0";
    protected string strHeadMasterModule = "0";
    protected string strFinanceModule = "0";
    protected int UserType = 0;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            DAL dals = new DAL();
            // The displayed name prefers DispSchoolName, then SchoolName, then SOFTUSEDW from
            // PRP_SYS_PARA. The database read runs even when a configured name wins.
            string strTmpCustomerName = ConfigHelper.GetValue("SchoolName");
            string strTmpDispCustomerName = ConfigHelper.GetValue("DispSchoolName");
            string strsoftusedw = dals.GetFieldByWhere("SOFTUSEDW", "PRP_SYS_PARA", "1", "1");
            string strtmpname = string.IsNullOrWhiteSpace(strTmpCustomerName) ? strsoftusedw : strTmpCustomerName;
            strCustomerName = string.IsNullOrWhiteSpace(strTmpDispCustomerName) ? strtmpname : strTmpDispCustomerName;
            strStudentModule = ConfigHelper.GetValue("StudentModule");
            strHeadMasterModule = ConfigHelper.GetValue("HeadMasterModule");
            strFinanceModule = ConfigHelper.GetValue("FinanceModule");

            vSysType = ConfigHelper.GetValue("SysType");
            if (vSysType == "1")
            {

                string strAppSecret = string.Empty;
                string strAppId = string.Empty;
                // Query-string keys are matched without regard to case, so the code parameter
                // WeChat appends is found under "Code".
                string strCCode = Request.QueryString["Code"];
                int iDomainType = Convert.ToInt32(Request.QueryString["ut"]);
                if (string.IsNullOrEmpty(strCCode))
                {
                    CCLog.Error("code为空没有通过权限页面");

                    strAppId = ConfigHelper.GetValue("APPID");

                    // The return address is this page on the current scheme and host, so after
                    // authorization the user comes back with a code and takes the else branch.
                    string strUrl2 = Request.Url.Scheme + "://" + Request.Url.Host + this.ResolveUrl("~/Phone/Default.aspx");
                    string strUrl = WeiXin.BuildWebCodeUrl(strAppId, HttpUtility.UrlEncode(strUrl2), "snsapi_base", "a-zA-Z0-9");
                    CCLog.Error("strUrl:" + strUrl);
                    Response.Redirect(strUrl);
                }
                else
                {
                    //开始根据CODE 取得OPENID
                    CCLog.Error("UserBind通过权限页面");

                    strAppSecret = ConfigHelper.GetValue("APPSECRET");
                    strAppId = ConfigHelper.GetValue("APPID");

                    // Fills strConfig with the JS-SDK signature. A failure is only logged inside
                    // GetConfig, and the openid lookup still runs.
                    GetConfig(strAppId, strAppSecret);//测试是否配置成功

                    WebCredential cred = GetCredential(strAppId, strAppSecret, strCCode);

                    CCLog.Error("strOpenID:" + cred.openid);

                    // When the exchange fails, GetCredential returns a credential with only its
                    // error set, so openid is empty and the branch below logs instead of querying.
                    strOpenID = cred.openid;

                    //通过openid搜寻一下有没有绑定账号
                    if (!string.IsNullOrWhiteSpace(strOpenID))
                    {

                        //判断此账号是否有绑定
                        bool sOpenIDIsexist = dals.GetFieldByWhere("w_user", "open_id", strOpenID);
                        if (sOpenIDIsexist)
                        {
                            MobileBindState = "1";
                            // Prefixing "0" makes a missing user_type parse as 0 instead of
                            // throwing, while "2" becomes "02" and so 2.
                            UserType = Convert.ToInt32("0" + dals.GetFieldByWhere("user_type", "w_user", "open_id", strOpenID));
                        }
                        else
                        {
                            UserType = 0;
                            MobileBindState = "0";
                        }
                    }
                    else
                    {
                        CCLog.Error("微信strOpenID不能为空!");
                    }
                }
            }
            else if (vSysType == "2")
            {
                // SysType 2 and 3 differ only in which callback setting a request without an
                // openid is sent to.
                strOpenID = Request.QueryString["openid"];
                //通过openid搜寻一下有没有绑定账号
                if (!string.IsNullOrWhiteSpace(strOpenID))
                {
                    //判断此账号是否有绑定
                    bool sOpenIDIsexist = dals.GetFieldByWhere("w_user", "open_id", strOpenID);
                    if (sOpenIDIsexist)
                    {
                        MobileBindState = "1";
                        UserType = Convert.ToInt32("0" + dals.GetFieldByWhere("user_type", "w_user", "open_id", strOpenID));
                    }
                    else
                    {
                        UserType = 0;
                        MobileBindState = "0";
                    }
                }
                else
                {
                    Response.Redirect(ConfigHelper.GetValue("DomainUrl") + ConfigHelper.GetValue("a_callBackUrl"));
                }
            }
            else if (vSysType == "3")
            {
                strOpenID = Request.QueryString["openid"];
                //通过openid搜寻一下有没有绑定账号
                if (!string.IsNullOrWhiteSpace(strOpenID))
                {
                    //判断此账号是否有绑定
                    bool sOpenIDIsexist = dals.GetFieldByWhere("w_user", "open_id", strOpenID);
                    if (sOpenIDIsexist)
                    {
                        MobileBindState = "1";
                        UserType = Convert.ToInt32("0" + dals.GetFieldByWhere("user_type", "w_user", "open_id", strOpenID));
                    }
                    else
                    {
                        UserType = 0;
                        MobileBindState = "0";
                    }
                }
                else
                {
                    Response.Redirect(ConfigHelper.GetValue("DomainUrl") + ConfigHelper.GetValue("d_callBackUrl"));
                }
            }
            //本次会话登录的openid, UserDel 只解除它的绑定
            Session["openid"] = strOpenID;
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
    }

    /// <summary>
    /// Signs the listed JS-SDK APIs for this app and serializes the sign package as JSON into
    /// strConfig for the page script. On any exception strConfig keeps its initial "0".
    /// </summary>
    private void GetConfig(string strAppId, string strAppSecret)
    {
        try
        {
            bool strDebug = false;
            WeChatJsSdk.SdkCore.JSSDK MySdk = new WeChatJsSdk.SdkCore.JSSDK(strAppId, strAppSecret, strDebug);
            var Sign = MySdk.GetSignPackage(WeChatJsSdk.SdkCore.JsApiEnum.onMenuShareAppMessage | WeChatJsSdk.SdkCore.JsApiEnum.onMenuShareQQ | WeChatJsSdk.SdkCore.JsApiEnum.startRecord | WeChatJsSdk.SdkCore.JsApiEnum.stopRecord | WeChatJsSdk.SdkCore.JsApiEnum.playVoice | WeChatJsSdk.SdkCore.JsApiEnum.pauseVoice | WeChatJsSdk.SdkCore.JsApiEnum.stopVoice | WeChatJsSdk.SdkCore.JsApiEnum.chooseImage | WeChatJsSdk.SdkCore.JsApiEnum.uploadImage | WeChatJsSdk.SdkCore.JsApiEnum.translateVoice | WeChatJsSdk.SdkCore.JsApiEnum.chooseWXPay);
            var jsonSerializer = new JavaScriptSerializer();
            strConfig = jsonSerializer.Serialize(Sign);
            CCLog.Error("strConfig" + strConfig);
        }
        catch (Exception ex)
        {
            CCLog.Error(ex);
        }
    }

    /// <summary>
    /// Sends a GET with a 20-second timeout and returns the stream, the content type and the text.
    /// JSON or text bodies are read fully into Item3 with a null stream. Any other body is copied
    /// in 4096-byte chunks into a MemoryStream that the caller then owns, with Item3 empty.
    /// </summary>
    public static Tuple<System.IO.Stream, string, string> HttpGet(string action)
    {
        var req = WebRequest.Create(action) as HttpWebRequest;
        req.Method = "GET";
        req.Timeout = 20000;
        var rsp = req.GetResponse() as HttpWebResponse;
        var rspStream = rsp.GetResponseStream();
        var ct = rsp.ContentType;
        if (ct.IndexOf("json") >= 0 || ct.IndexOf("text") >= 0)
        {
            using (StreamReader streamReader = new StreamReader(rspStream))
            {
                string ret = streamReader.ReadToEnd();
                return new Tuple<System.IO.Stream, string, string>(null, ct, ret);


            }
        }
        else
        {
            //文件流形式，就直接返回一个流
            //需要调用者自己写入文件或者读取。
            System.IO.Stream tmp = new System.IO.MemoryStream();
            byte[] bs = new byte[4096];
            int n = 0;
            while ((n = rspStream.Read(bs, 0, bs.Length)) != 0)
            {
                tmp.Write(bs, 0, n);
            }
            rspStream.Close();
            // Rewinding lets the caller read the copied body from its start.
            tmp.Position = 0;
            return new Tuple<System.IO.Stream, string, string>(tmp, ct, string.Empty);
        }

    }

    public ReturnCode error { get; set; }


    /// <summary>
    /// Returns WeChat credentials for an authorization code. A cached entry is reused until it is
    /// within 30 seconds of expiry and is then refreshed with its refresh_token; an unseen code is
    /// exchanged at TokenUrl. Any response containing "errcode" yields a new credential that
    /// carries only the parsed ReturnCode. Only successful responses are written to the cache.
    /// </summary>
    internal static WebCredential GetCredential(string appId, string appSecret, string code)
    {
        var jsonSerializer = new JavaScriptSerializer();
        WebCredential cred = null;
        if (creds.TryGetValue(code, out cred))
        {

            // With expires_in 7200, an entry is reused for 7170 seconds after add_time and
            // refreshed after that.
            if (cred.add_time.AddSeconds(cred.expires_in - 30) < System.DateTime.Now)
            {
                string json = HttpGet(string.Format(RefreshTokenUrl, appId, cred.refresh_token)).Item3;
                if (json.IndexOf("errcode") >= 0)
                {
                    // A failed refresh leaves the expired entry cached, so the next call for this
                    // code tries the refresh again.
                    cred = new WebCredential();
                    cred.error = jsonSerializer.Deserialize<ReturnCode>(json);
                }
                else
                {
                    cred = jsonSerializer.Deserialize<WebCredential>(json);
                    // add_time is set here because the expiry check above measures from it.
                    cred.add_time = System.DateTime.Now;
                    creds[code] = cred;
                }
                return cred;
            }
            else
            {
                return cred;
            }
        }
        string ret = HttpGet(string.Format(TokenUrl, appId, appSecret, code)).Item3;
        if (ret.IndexOf("errcode") >= 0)
        {
            cred = new WebCredential();
            cred.error = jsonSerializer.Deserialize<ReturnCode>(ret);
        }
        else
        {
            cred = jsonSerializer.Deserialize<WebCredential>(ret);
            cred.add_time = System.DateTime.Now;
            creds[code] = cred;
        }
        return cred;
    }

    /// <summary>
    /// Static, so credentials are shared across all requests and users for the life of the
    /// application. Entries are keyed by authorization code, and nothing here removes them.
    /// </summary>
    static ConcurrentDictionary<string, WebCredential> creds = new ConcurrentDictionary<string, WebCredential>();
    /// <summary>
    /// Built once, when the type is first used, from WxApiUrl. The placeholders are appId, secret
    /// and code, which GetCredential fills in.
    /// </summary>
    static string TokenUrl = ConfigHelper.GetValue("WxApiUrl") + "sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code";
    /// <summary>
    /// The placeholders are appId and the cached refresh_token.
    /// </summary>
    static string RefreshTokenUrl = ConfigHelper.GetValue("WxApiUrl") + "sns/oauth2/refresh_token?appid={0}&grant_type=refresh_token&refresh_token={1}";
}
