/*
 * On a button click, sends a fixed fee-reminder template message through the WeiXin SDK.
 * Configuration supplies the app credentials and a short template id. The handler first registers
 * the credentials globally, then requests the full template id. Only when that reply reports
 * errcode 0 does it build and send the message. Missing credentials are logged and nothing is
 * sent.
 */
using Loogn.WeiXinSDK;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class Phone_Test : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// All three settings are read up front, and the short template id goes into the request body
    /// even when the credentials turn out to be missing, in which case it is never used.
    /// </summary>
    protected void Button1_Click(object sender, EventArgs e)
    {
        string appId = ConfigHelper.GetValue("APPID");
        string appSecret = ConfigHelper.GetValue("APPSECRET");
        string strMubanId = ConfigHelper.GetValue("MubanId");

        JObject jData_params = new JObject(
                 new JProperty("template_id_short", strMubanId)
             );

        // Both credentials must be non-blank; a blank template id is not checked here and goes to
        // the template request as is.
        if (!string.IsNullOrWhiteSpace(appId) && !string.IsNullOrWhiteSpace(appSecret))
        {
            //调用微信设置全局变量方法
            WeiXin.ConfigGlobalCredential(appId, appSecret);



            //微信推送消息模版
            string strMsgTemplate = WeiXin.GetMsgTemplateID(jData_params);

            // The template reply is parsed as JSON and errcode is read as text before conversion.
            // A reply with errcode 0 and a template_id field is the only path that leads to a
            // send.
            JObject JdataMuban = JObject.Parse(strMsgTemplate);
            long rtErrCode = Convert.ToInt64(JdataMuban["errcode"].ToString());
            if (rtErrCode == 0)
            {
                // Every data entry carries the same colour; first, keyword1 to keyword3 and remark
                // are the fields the template fills.
                JObject jData = new JObject(
                     new JProperty("touser", "OPENID_PLACEHOLDER"),
                     new JProperty("template_id", JdataMuban["template_id"].ToString()),//模板ID
                     new JProperty("url", ""),
                     new JProperty("data",
                         new JObject(
                             new JProperty("first",
                                 new JObject(
                                     new JProperty("value", "示例学院提醒您的孩子欠费了"),
                                     new JProperty("color", "#173177")
                                 )
                             ),
                             new JProperty("keyword1",
                                 new JObject(
                                     new JProperty("value", "张三"),
                                     new JProperty("color", "#173177")
                                 )
                             ),
                             new JProperty("keyword2",
                                 new JObject(
                                     new JProperty("value", "学费"),
                                     new JProperty("color", "#173177")
                                 )
                             ),
                             new JProperty("keyword3",
                                 new JObject(
                                     new JProperty("value", "-300元"),
                                     new JProperty("color", "#173177")
                                 )
                             ),
                             new JProperty("remark",
                                         new JObject(
                                             new JProperty("value", "请您及时缴费"),
                                             new JProperty("color", "#173177")
                                         )
                                     )
                         )
                    )
                 );

                JObject retdata = WeiXin.SendMsgTemplate(jData);
            }
        }
        else
        {
            CCLog.Error("推送消息未找到此用户appId和appSecret");
        }
    }
}
