/*
 * Sets the shared connection string at startup, then configures token handling based on the
 * SysType setting. For "1" it requests a WeChat token from a URL built from two settings. For "3"
 * it sets DingTalk corporate credentials. In both cases it registers a save callback and a
 * lookup-by-appid callback that keep the access token in the database through DAL. Other SysType
 * values configure no token handling.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Configuration;
using System.Security.Cryptography;


using DynamicUpdate;

using DingTalk.Json;
using DingTalk.Sdk;

using Loogn.WeiXinSDK;
using System.Text.RegularExpressions;

  
  
namespace ASP
{
	/// <summary>
	/// ASP.NET calls these event handlers, and only Application_Start and
	/// Application_PreRequestHandlerExecute contain code.
	/// </summary>
	public class global_asax : System.Web.HttpApplication
	{
        //初始化访问令牌
        private void Application_Start(object sender, EventArgs e)
        {
            //全局的连接字符串
            DynamicUpdate.DynamicUpdate.ConnStr = ConfigurationManager.AppSettings["ConnString"];
            //后台系统类型
            string sysType = ConfigHelper.GetValue("SysType");
            //如果是微信系统
            if (sysType == "1")
            {
                // The two settings are joined directly with no separator, so one of them must
                // supply the slash between domain and path.
                string grantUrl = ConfigHelper.GetValue("DomainUrl") + ConfigHelper.GetValue("GetTokenUrl");
                WeiXin.GetWxToken(grantUrl);

                WeiXin.ConfigAccessTokenCache(credential =>
                    {
                        DAL d = new DAL();
                        // The stored expiry falls 30 seconds before the reported lifetime ends;
                        // with expires_in 7200 the saved time is now plus 7170 seconds.
                        d.SaveWechatToken(credential.appid, credential.access_token, UtilHelper.FromDateTime(DateTime.Now.AddSeconds(credential.expires_in - 30)));
                    },
                   appid =>
                    {
                        DAL d = new DAL();
                        DataSet aSet = d.GetWechatToken(appid);

                        // Only the first matching row is read; when the appid has no row, an empty
                        // string is returned to the caller in place of a token.
                        if (aSet.Tables["w_wechat_token"].Rows.Count > 0)
                        {
                            string token = Convert.ToString(aSet.Tables["w_wechat_token"].Rows[0]["access_token"]);

                            return token;
                        }
                        else
                        {
                            return "";
                        }
                    });
            }
            else if (sysType == "3")
            {
                // The DingTalk path reuses the same table and DAL methods as WeChat, so both kinds
                // of token are stored and looked up by appid in one place.
                DingDing.ConfigGlobalCredential(DingConfig.ECorpId, DingConfig.ECorpSecret);

                DingDing.ConfigAccessTokenCache(credential =>
                {
                    DAL d = new DAL();
                    d.SaveWechatToken(credential.appid, credential.access_token, UtilHelper.FromDateTime(DateTime.Now.AddSeconds(credential.expires_in - 30)));
                },
                appid =>
                {
                    DAL d = new DAL();
                    DataSet aSet = d.GetWechatToken(appid);

                    if (aSet.Tables["w_wechat_token"].Rows.Count > 0)
                    {
                        string token = Convert.ToString(aSet.Tables["w_wechat_token"].Rows[0]["access_token"]);

                        return token;
                    }
                    else
                    {
                        return "";
                    }
                });
            }
        }

        private void Application_End(object sender, EventArgs e)
        {

        }

        private void Application_Error(object sender, EventArgs e)
        {

        }

        private void Session_Start(object sender, EventArgs e)
        {
        }

        private void Session_End(object sender, EventArgs e)
        {

        }

        private void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
        {
            //取脚本文件
            string scriptName = Request.ServerVariables["SCRIPT_NAME"].ToLower();

            if (scriptName.EndsWith("aspx") || scriptName.EndsWith("ashx"))
            {
                Regex.IsMatch(scriptName, ".*/Ui/wechat/.*");
            }
        }
	}
}
