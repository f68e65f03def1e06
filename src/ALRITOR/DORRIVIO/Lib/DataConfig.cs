/*
 * Supplies the payment settings behind IConfig. Merchant key, merchant number, app id, app secret
 * and notify URL are read from AppSettings on each call rather than held in fields. The
 * certificate path, request IP, proxy, report level and log level are fixed values in code. A key
 * missing from AppSettings makes its getter return null.
 */
using System;
using System.Web;
using System.Configuration;

namespace ALRITOR.DORRIVIO.Lib
{
    public class DataConfig : IConfig
    {
        #region 用于公众号支付定义配置常量
        public DataConfig()
        {
        }
        #endregion

        #region 与微信加密有关的秘钥

        /**
         * 商户支付密钥Key
         */
        public String GetKey()
        {
            
            return System.Configuration.ConfigurationManager.AppSettings["KEY"];

        }

        #endregion

        #region 接口配置

        /**
         * 商户号
         */
        public String GetMchID()
        {
            return System.Configuration.ConfigurationManager.AppSettings["MCHID"];

        }

        /**
         * 支付结果通知回调url
         */
        public String GetNotifyUrl()
        {
            // Joins the two settings with no separator, so one of them must supply the slash: a
            // DomainUrl ending in "/" plus a NOTIFY_URL of "notify.aspx" gives the full address. A
            // missing key concatenates as an empty string.
            return System.Configuration.ConfigurationManager.AppSettings["DomainUrl"] + System.Configuration.ConfigurationManager.AppSettings["NOTIFY_URL"];
        }



        #endregion

        #region 账号信息

        /**
        * 微信公众号身份的唯一标识。审核通过后，在微信发送的邮件中查看
        */
        public String GetAppID()
        {
            return System.Configuration.ConfigurationManager.AppSettings["APPID"];
        }

        /**
         * JSAPI接口中获取openid，审核后在公众平台开启开发模式后可查看
         */
        public String GetAppSecret()
        {
            return System.Configuration.ConfigurationManager.AppSettings["APPSECRET"];
        }

        /**
         * 商户支付证书路径
         */
        public String GetSSlCertPath()
        {
            // A relative path, not read from configuration, so it resolves against whatever base
            // directory the caller combines it with.
            return "DORRIVIO/cert/apiclient_cert.p12";
        }

        /**
         * 商户支付证书密码
         */
        public String GetSSlCertPassword()
        {
            // Reads the MCHID setting, the same value GetMchID returns, and hands it back as the
            // certificate password.
            return System.Configuration.ConfigurationManager.AppSettings["MCHID"];
        }

        

        #endregion

        #region 联调信息

        /**
         * 发起请求的Ip地址
         */
        public String GetIp()
        {
            return "8.8.8.8";
        }

        /**
         * HTTP 代理服务器地址，如果你是公司用户，需要改为公司的代理服务器地址（得问公司网管要）
         */
        public String GetProxyUrl()
        {
            return "http://10.152.18.220:8080";
        }

        /**
         * 上报等级，0.关闭上报; 1.仅错误出错上报; 2.全量上报
         */
        public int GetReportLevel()
        {
            return 1;
        }

        /**
         * 日志等级，0.不输出日志；1.只输出错误信息; 2.输出错误和正常信息; 3.输出错误信息、正常信息和调试信息
         */
        public int GetLogLevel()
        {
            return 2;
        }

        #endregion
    }
}
