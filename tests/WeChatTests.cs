/*
 * Drives the running site through the Site helpers and checks the effects in the database, in the
 * page text, in the log file and in the counters and records read from Site.StandIn(). Each test
 * seeds its own user or deletes rows before it acts. Counters are read just before the action, so
 * the asserts check the increase rather than absolute totals.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>The start, the home page and the template message through the running site and the WeChat platform stand-in, and the sign-in of each SysType.</summary>
public class WeChatTests
{
    /// <summary>
    /// Read once and used both as the key of the w_wechat_token row and as the expected appId in
    /// the page's JS config.
    /// </summary>
    static readonly string AppId = Site.Setting("APPID");

    [Fact]
    public void StartKeepsTheAccessTokenInWechatTokenAndTakesItFromThere()
    {
        Site.Bind("oWxToken", 1, "S-TOK", "冯二");
        // Removing the stored row forces the first sign-in to request a token, raising the count
        // by one. The second sign-in must reuse the row, so the count and token stay unchanged.
        Site.Sql("delete from w_wechat_token where appid=?", AppId);
        int issued = (int)Site.StandIn()["tokens"];
        Site.SignIn("oWxToken");
        Assert.Equal(issued + 1, (int)Site.StandIn()["tokens"]);
        string token = (string)Site.Query("select access_token from w_wechat_token where appid=?", AppId).Rows[0][0];
        Site.SignIn("oWxToken");
        Assert.Equal(issued + 1, (int)Site.StandIn()["tokens"]);
        Assert.Equal(token, (string)Site.Query("select access_token from w_wechat_token where appid=?", AppId).Rows[0][0]);
    }

    [Fact]
    public void SignInShowsTheBindStateAndUserTypeWithASignedJsConfig()
    {
        Site.Bind("oWxHead", 2, "T-WX", "陈校长");
        string url;
        string html = Site.SignIn("oWxHead", out url);
        Assert.Contains("openid: oWxHead", html);
        Assert.Contains("绑定状态: 1 用户类型: 2", html);

        // The signature is recomputed from the ticket, the config's nonceStr and timestamp, and
        // the final URL that SignIn returned. The keys are in alphabetical order and joined by
        // '&'.
        var config = JObject.Parse(Site.Find(html, @"var wxConfig = (\{.*?\});"));
        string plain = string.Format("jsapi_ticket={0}&noncestr={1}&timestamp={2}&url={3}",
            Site.StandIn()["ticket"], config["nonceStr"], config["timestamp"], url);
        Assert.Equal(Sha1(plain), (string)config["signature"]);
        Assert.Equal(AppId, (string)config["appId"]);
        Assert.Contains("chooseWXPay", config["jsApiList"].ToString());
    }

    /// <summary>
    /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving 40
    /// characters.
    /// </summary>
    static string Sha1(string text)
    {
        var sb = new StringBuilder();
        foreach (byte b in SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(text)))
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }

    [Fact]
    public void AnUnboundVisitorOrAMadeUpCodeIsNotBound()
    {
        Site.Sql("delete from w_user where open_id='oWxNobody'");
        Assert.Contains("绑定状态: 0 用户类型: 0", Site.SignIn("oWxNobody"));

        // A fresh random code cannot match any known code, so no openid is resolved and the page
        // shows an empty one.
        string html = Site.Text("Phone/Default.aspx?code=madeup" + Guid.NewGuid().ToString("N"));
        Assert.Contains("openid: </p>", html);
        Assert.Contains("绑定状态: 0", html);
        // The log file is named by today's date, and the error must be its last line.
        string log = File.ReadAllText(Path.Combine(Site.Root, "web", "log", DateTime.Now.ToString("yyyyMMdd") + ".txt"));
        Assert.EndsWith("微信strOpenID不能为空!", log.TrimEnd());
    }

    [Fact]
    public void Button1SendsTheArrearsTemplateMessageWithTheTemplateIdOfMubanId()
    {
        string form = Site.Text("Phone/Test.aspx");
        int sent = ((JArray)Site.StandIn()["messages"]).Count;
        // Sending back the form's __VIEWSTATE and __EVENTVALIDATION lets the Button1 click be
        // handled as a postback.
        var response = Site.Post("Phone/Test.aspx",
            "__VIEWSTATE", Site.Find(form, "id=\"__VIEWSTATE\" value=\"([^\"]*)\""),
            "__EVENTVALIDATION", Site.Find(form, "id=\"__EVENTVALIDATION\" value=\"([^\"]*)\""),
            "Button1", "x");
        Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);

        JObject state = Site.StandIn();
        var messages = (JArray)state["messages"];
        Assert.Equal(sent + 1, messages.Count);
        JToken message = messages[messages.Count - 1];
        Assert.Equal(state["templates"][Site.Setting("MubanId")], message["template_id"]);
        Assert.Equal("-300元", (string)message["data"]["keyword3"]["value"]);
        // The data keys must appear in exactly this order.
        Assert.Equal(new[] { "first", "keyword1", "keyword2", "keyword3", "remark" },
            ((JObject)message["data"]).Properties().Select(p => p.Name));
    }

    [Theory]
    [InlineData("2", "a_callBackUrl")]
    [InlineData("3", "d_callBackUrl")]
    public void WithoutAnOpenidTheVisitorGoesToTheSignInOfItsSysTypeAndBack(string sysType, string callBack)
    {
        Site.Bind("oSignIn" + sysType, 1, "S-SI", "褚三");
        using (Site.Change("SysType", sysType))
        {
            string signIn = Site.Setting("DomainUrl") + Site.Setting(callBack);
            Assert.Equal(signIn, Site.RedirectOf("Phone/Default.aspx"));
            Assert.Equal(signIn, Site.RedirectOf("Phone/Bind/UserBind.aspx"));
            // Requesting the sign-in URL with an openid should redirect back to Default.aspx
            // carrying that openid.
            string back = Site.RedirectOf(signIn + "?openid=oSignIn" + sysType);
            Assert.Equal(Site.Url + "Phone/Default.aspx?openid=oSignIn" + sysType, back);
            Assert.Contains("绑定状态: 1 用户类型: 1 系统类型: " + sysType, Site.Text(back));
        }
        // Once the using block restores SysType, the bind page is expected to redirect to
        // Default.aspx instead of the sign-in page.
        Assert.Equal(Site.Url + "Phone/Default.aspx", Site.RedirectOf("Phone/Bind/UserBind.aspx"));
    }
}
