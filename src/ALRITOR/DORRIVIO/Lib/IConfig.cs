/*
 * Declares the settings a payment client reads through an implementing class: merchant
 * credentials, the API certificate and its password, the result-notification URL, the server IP, a
 * proxy address, and report and log levels. Every setting is a parameterless getter, so where the
 * values come from is left to the implementation.
 */
namespace ALRITOR.DORRIVIO.Lib
{
    /**
     * 配置账号信息，请参考文档（提供的WxPayConf_pub.cs)
     */
    public interface IConfig
    {
        //=======【基本信息设置】=====================================
        /* 微信公众号信息配置
        * APPID：绑定支付的APPID（必须配置）
        * MCHID：商户号（必须配置）
        * KEY：商户支付密钥，参考开户邮件设置（必须配置）
        * APPSECRET：公众帐号secert（仅JSAPI支付的时候需要配置）
        */
        string GetAppID();
        string GetMchID();
        string GetKey();
        string GetAppSecret();

        //=======【证书路径设置】=====================================
        /* 证书路径,注意应该填写绝对路径（仅退款、撤销订单时需要，可登录商户平台下载，
        * API证书下载地址：https://pay.weixin.qq.com/index.php/account/api_cert，下载之前需要安装商户操作证书）
         */
        string GetSSlCertPath();
        /// <summary>
        /// Password that opens the certificate at GetSSlCertPath, meant to be set together with
        /// that path.
        /// </summary>
        string GetSSlCertPassword();

        //=======【支付结果通知url】=====================================
        /* 支付结果通知回调url，用于商户接收支付结果
        */
        string GetNotifyUrl();

        //=======【商户系统后台机器IP】=====================================
        /* 此参数可手动配置也可在程序中自动获取
        */
        string GetIp();


        //=======【代理服务器设置】===================================
        /* 默认IP和端口号分别为0.0.0.0和0，此时不开启代理（如有需要才设置）
        */
        string GetProxyUrl();

        //=======【上报信息配置】===================================
        /* 测速上报等级，0.关闭上报; 1.仅错误时上报; 2.全量上报
        */
        int GetReportLevel();

        //=======【日志级别】===================================
        /* 日志等级，0.不输出日志；1.只输出错误信息; 2.输出错误和正常信息; 3.输出错误信息、正常信息和调试信息
        */
        int GetLogLevel();
    }
}
