// Stand-in for the WeChat platform (access tokens, OAuth sign-in, template messages, jsapi
// tickets) and for the Alipay and DingTalk sign-in pages, which can't be reached here. It keeps
// its state in memory and answers in WeChat's JSON shapes.
// Usage: WeiXinServer.exe <port> <DomainUrl of the site>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json.Linq;

class Program
{
    static readonly Dictionary<string, string> accessTokens = new Dictionary<string, string>();  // token -> appid
    static readonly Dictionary<string, string> codes = new Dictionary<string, string>();         // OAuth code -> openid
    static readonly Dictionary<string, string> refreshTokens = new Dictionary<string, string>(); // refresh token -> openid
    static readonly Dictionary<string, string> templates = new Dictionary<string, string>();     // short id -> template id
    static readonly JArray messages = new JArray();
    static string lastTicket;
    static string domainUrl;

    static void Main(string[] args)
    {
        domainUrl = args[1];
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("WeChat platform stand-in on port " + args[0]);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    static string NewId()
    {
        return Guid.NewGuid().ToString("N");
    }

    static JObject Error(int code, string message)
    {
        return new JObject(new JProperty("errcode", code), new JProperty("errmsg", message));
    }

    static void Handle(HttpListenerContext context)
    {
        var q = context.Request.QueryString;
        string path = context.Request.Url.AbsolutePath;
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        JObject answer;
        switch (path)
        {
            case "/cgi-bin/token":
                // Here any non-empty appid and secret get a token; the WeChat platform also checks
                // the secret against the appid and refuses a wrong pair.
                if (string.IsNullOrEmpty(q["appid"]) || string.IsNullOrEmpty(q["secret"]))
                {
                    answer = Error(41002, "appid or secret missing");
                    break;
                }
                string token = NewId();
                accessTokens[token] = q["appid"];
                // Tokens stay valid for the life of the process here, although expires_in reports
                // 7200 seconds, after which WeChat's tokens lapse.
                answer = new JObject(new JProperty("access_token", token), new JProperty("expires_in", 7200));
                break;
            case "/connect/oauth2/authorize":
                // appid, scope and redirect_uri are taken unchecked here, whereas WeChat refuses a
                // redirect_uri outside the domain set for the app. The codes issued here never
                // expire, whereas WeChat's lapse after a short time.
                if (SignInPage(context))
                {
                    return;
                }
                string code = NewId();
                codes[code] = q["openid"];
                string redirect = q["redirect_uri"];
                Redirect(context, redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code + "&state=" + HttpUtility.UrlEncode(q["state"]));
                return;
            case "/alipay/signin":
            case "/dingtalk/signin":
                if (!SignInPage(context))
                {
                    Redirect(context, domainUrl + "Phone/Default.aspx?openid=" + HttpUtility.UrlEncode(q["openid"]));
                }
                return;
            case "/sns/oauth2/access_token":
                string openid;
                // Only the code is checked here; WeChat also requires appid and secret and checks
                // them.
                if (q["code"] == null || !codes.TryGetValue(q["code"], out openid))
                {
                    answer = Error(40029, "invalid code");
                    break;
                }
                codes.Remove(q["code"]);
                answer = UserToken(openid);
                break;
            case "/sns/oauth2/refresh_token":
                if (q["refresh_token"] == null || !refreshTokens.TryGetValue(q["refresh_token"], out openid))
                {
                    answer = Error(40030, "invalid refresh_token");
                    break;
                }
                answer = UserToken(openid);
                break;
            case "/cgi-bin/template/api_add_template":
                if (!accessTokens.ContainsKey(q["access_token"] ?? ""))
                {
                    answer = Error(40001, "invalid credential");
                    break;
                }
                string shortId = (string)JObject.Parse(body)["template_id_short"];
                if (!templates.ContainsKey(shortId))
                {
                    templates[shortId] = NewId();
                }
                answer = Error(0, "ok");
                answer["template_id"] = templates[shortId];
                break;
            case "/cgi-bin/message/template/send":
                if (!accessTokens.ContainsKey(q["access_token"] ?? ""))
                {
                    answer = Error(40001, "invalid credential");
                    break;
                }
                // Any body is kept and counted as sent, without the touser and template_id checks
                // that WeChat makes.
                messages.Add(JObject.Parse(body));
                answer = Error(0, "ok");
                answer["msgid"] = messages.Count;
                break;
            case "/cgi-bin/ticket/getticket":
                if (!accessTokens.ContainsKey(q["access_token"] ?? ""))
                {
                    answer = Error(40001, "invalid credential");
                    break;
                }
                answer = Error(0, "ok");
                lastTicket = NewId();
                answer["ticket"] = lastTicket;
                answer["expires_in"] = 7200;
                break;
            case "/stand-in/state":
                // For checks: the messages kept, the templates, the number of access tokens issued and the last jsapi ticket.
                answer = new JObject(new JProperty("messages", messages), new JProperty("templates", JObject.FromObject(templates)),
                    new JProperty("tokens", accessTokens.Count), new JProperty("ticket", lastTicket));
                break;
            default:
                context.Response.StatusCode = 404;
                return;
        }
        byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString());
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }

    static JObject UserToken(string openid)
    {
        string refresh = NewId();
        refreshTokens[refresh] = openid;
        return new JObject(new JProperty("access_token", NewId()), new JProperty("expires_in", 7200),
            new JProperty("refresh_token", refresh), new JProperty("openid", openid), new JProperty("scope", "snsapi_base"));
    }

    static void Redirect(HttpListenerContext context, string url)
    {
        context.Response.StatusCode = 302;
        context.Response.RedirectLocation = url;
    }

    /// <summary>Until the person has said who signs in, shows the one-field sign-in page and returns true.</summary>
    static bool SignInPage(HttpListenerContext context)
    {
        var q = context.Request.QueryString;
        if (!string.IsNullOrEmpty(q["openid"]))
        {
            return false;
        }
        var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>登录</title></head><body><form method=\"get\">");
        foreach (string key in q.AllKeys)
        {
            html.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\">", HttpUtility.HtmlAttributeEncode(key), HttpUtility.HtmlAttributeEncode(q[key]));
        }
        html.Append("<label>openid <input name=\"openid\"></label> <button type=\"submit\">登录</button></form></body></html>");
        byte[] bytes = Encoding.UTF8.GetBytes(html.ToString());
        context.Response.ContentType = "text/html; charset=utf-8";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        return true;
    }
}
